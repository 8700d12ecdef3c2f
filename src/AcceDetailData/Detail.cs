using System.Collections.Generic;

namespace AcceDetailData
{
	/// <summary>
	/// What the accessory detail screen shows of one accessory: an owned one from
	/// "equipment/detail/", or a master entry built from its mid, which the caller completes from
	/// "equipment/howtoget/". Fields keep their defaults for missing keys.
	/// </summary>
	public class Detail : AccessoryIconBase.Data
	{
		public int level;
		public int maxlevel;
		public int hp;
		public int offense;
		public int defense;
		public int agility;

		// 覚醒素材（装備のマスターID）
		public List<long> evo_materials = new List<long>();

		public bool isMaster;
		public bool isOwned;
		public bool isEnableComposition;
		public bool isEnableAwake;

		/// <summary>A master entry: stats come from the master.</summary>
		public Detail(long mid) : base()
		{
			this.mid = mid;
			this.isMaster = true;
			this.master = DataManager.instance.GetEquipment(mid);
			if (this.master != null) {
				this.rare = this.master.rare;
				this.type = this.master.type;
				this.maxlevel = this.master.maxlv;
			}
		}

		public Detail(IDictionary<string, object> data) : base(data)
		{
			object val;
			if (data.TryGetValue("level", out val)) {
				this.level = int.Parse(val.ToString());
			}
			if (data.TryGetValue("maxlevel", out val)) {
				this.maxlevel = int.Parse(val.ToString());
			}
			if (data.TryGetValue("hp", out val)) {
				this.hp = int.Parse(val.ToString());
			}
			if (data.TryGetValue("offense", out val)) {
				this.offense = int.Parse(val.ToString());
			}
			if (data.TryGetValue("defense", out val)) {
				this.defense = int.Parse(val.ToString());
			}
			if (data.TryGetValue("agility", out val)) {
				this.agility = int.Parse(val.ToString());
			}
			if (data.TryGetValue("evo_materials", out val)) {
				foreach (object v in val as object[]) {
					this.evo_materials.Add(long.Parse(v.ToString()));
				}
			}
			if (data.TryGetValue("isowned", out val)) {
				this.isOwned = int.Parse(val.ToString()) == 1;
			}
			if (data.TryGetValue("is_enable_composition", out val)) {
				this.isEnableComposition = int.Parse(val.ToString()) == 1;
			}
			if (data.TryGetValue("is_enable_awake", out val)) {
				this.isEnableAwake = int.Parse(val.ToString()) == 1;
			}
		}
	}
}
