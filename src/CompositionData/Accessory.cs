using System.Collections.Generic;

namespace CompositionData
{
	/// <summary>
	/// An accessory in the fusion replies (base, materials, result), with its stats, experience and
	/// the experience it gives as a material.
	/// </summary>
	public class Accessory : AccessoryIcon.Data
	{
		public long id;
		public int level;
		public int maxlevel;
		public int hp;
		public int offense;
		public int defense;
		public int agility;
		public int created;
		public long exp;				// current experience
		public int matrexp;				// experience it gives as a material
		public string name = string.Empty;
		public MasterData.Skill skill;

		/// <summary>
		/// Missing keys keep their defaults; a present value that is not a number throws. The name
		/// comes from the equipment master and stays empty when mid has none.
		/// </summary>
		public Accessory(IDictionary<string, object> data) : base(data)
		{
			object obj;
			if (data.TryGetValue("id", out obj))
				id = long.Parse(obj.ToString());
			if (data.TryGetValue("level", out obj))
				level = int.Parse(obj.ToString());
			if (data.TryGetValue("maxlevel", out obj))
				maxlevel = int.Parse(obj.ToString());
			if (data.TryGetValue("hp", out obj))
				hp = int.Parse(obj.ToString());
			if (data.TryGetValue("offense", out obj))
				offense = int.Parse(obj.ToString());
			if (data.TryGetValue("defense", out obj))
				defense = int.Parse(obj.ToString());
			if (data.TryGetValue("agility", out obj))
				agility = int.Parse(obj.ToString());
			if (data.TryGetValue("created", out obj))
				created = int.Parse(obj.ToString());
			if (data.TryGetValue("price", out obj))
				price = int.Parse(obj.ToString());
			if (data.TryGetValue("exp", out obj))
				exp = long.Parse(obj.ToString());
			if (data.TryGetValue("matrexp", out obj))
				matrexp = int.Parse(obj.ToString());
			// skill stays null when skillid is absent.
			if (data.TryGetValue("skillid", out obj))
				skill = MonoSingleton<DataManager>.instance.GetSkill(int.Parse(obj.ToString()));

			if (master != null)
				name = master.name;

			UpdateState();
		}

		/// <summary>
		/// Second line of the icon: the stat the list is sorted by, else "Lv 5/10".
		/// </summary>
		public string getSecondName(SortMenu.TYPE sortType)
		{
			string str = null;
			switch (sortType)
			{
			case SortMenu.TYPE.OFFENSE:
				str = Localization.Get("CMN_ATK") + " " + offense.ToString();
				break;
			case SortMenu.TYPE.DEFENSE:
				str = Localization.Get("CMN_DEF") + " " + defense.ToString();
				break;
			case SortMenu.TYPE.HP:
				str = Localization.Get("CMN_HP") + " " + hp.ToString();
				break;
			case SortMenu.TYPE.AGILITY:
				str = Localization.Get("CMN_AGI") + " " + agility.ToString();
				break;
			case SortMenu.TYPE.NAME:
				str = name;
				break;
			default:
				str = "Lv " + level.ToString() + "/" + maxlevel.ToString();
				break;
			}
			return str;
		}
	}
}
