using System.Collections.Generic;

namespace CompositionData
{
	/// <summary>
	/// An owned skill book: the book card of one skill, how many copies are owned (num), and the
	/// experience one copy gives as a fusion material. select counts the copies chosen.
	/// </summary>
	public class SkillBook : CharacterIcon.Data
	{
		public int num;					// copies owned
		public int matrexp;				// experience one copy gives as a material
		public BOOKTYPE type;			// ability book or skill book
		public MasterData.Skill skill;
		public bool skillEvoFlag;		// can evolve a skill of the base
		public bool pskillEvoFlag;		// can evolve an ability of the base

		/// <summary>
		/// The skill master gives the book's card (mid), attribute, rarity and type. With null data
		/// only the field defaults remain; a present value that is not a number throws.
		/// </summary>
		public SkillBook(IDictionary<string, object> data)
		{
			if (data == null) return;

			object obj;
			if (data.TryGetValue("skillid", out obj))
			{
				skillid = int.Parse(obj.ToString());
				skill = MonoSingleton<DataManager>.instance.GetSkill(skillid);
				if (skill != null)
				{
					attr = skill.attr;
					rare = skill.rare;
					type = skill.type == (int)MasterData.Skill.TYPE.ABILITY ? BOOKTYPE.ABILITY : BOOKTYPE.ACTION;
					MasterData.Character card = MonoSingleton<DataManager>.instance.ConvertFromSkillToCard(skill);
					if (card != null)
					{
						mid = card.id;
					}
				}
			}
			if (data.TryGetValue("num", out obj))
				num = int.Parse(obj.ToString());
			if (data.TryGetValue("flock", out obj))
				flock = int.Parse(obj.ToString());
			if (data.TryGetValue("price", out obj))
				price = int.Parse(obj.ToString());
			if (data.TryGetValue("matrexp", out obj))
				matrexp = int.Parse(obj.ToString());
		}

		/// <summary>
		/// Copies the book, including the chosen count, so the copy can carry its own cid.
		/// </summary>
		public SkillBook(SkillBook src) : base(src)
		{
			num = src.num;
			matrexp = src.matrexp;
			type = src.type;
			skill = src.skill;
			skillEvoFlag = src.skillEvoFlag;
			pskillEvoFlag = src.pskillEvoFlag;
		}

		/// <summary>
		/// A book is sent to the fusion requests by its skill id.
		/// </summary>
		public override string ID
		{
			get { return skillid.ToString(); }
		}

		/// <summary>
		/// Second line of the icon: the skill name when sorted by name, else the owned count.
		/// </summary>
		public string getSecondName(SortMenu.TYPE sortType)
		{
			if (sortType == SortMenu.TYPE.NAME && skill != null)
			{
				return skill.name;
			}
			return Localization.Format("CMN_ITEM_UNIT_FORMAT", num);
		}
	}
}
