using System.Collections.Generic;

namespace CharacterDetailData
{
	/// <summary>
	/// A skill or ability of a card: its id and master data, and for abilities the slot and
	/// whether it is the one set.
	/// </summary>
	public class Skill
	{
		public int id;
		public int slot;
		public bool used;
		public MasterData.Skill master;

		public Skill(int skid)
		{
			this.id = skid;
			this.master = DataManager.instance.GetSkill(skid);
		}

		public Skill(IDictionary<string, object> data)
		{
			object val;
			if (data.TryGetValue("id", out val)) {
				this.id = int.Parse(val.ToString());
			}
			if (data.TryGetValue("slot", out val)) {
				this.slot = int.Parse(val.ToString());
			}
			if (data.TryGetValue("used", out val)) {
				this.used = int.Parse(val.ToString()) == 1;
			}
			this.master = DataManager.instance.GetSkill(this.id);
		}
	}
}
