using System.Collections.Generic;

namespace CharacterDetailData
{
	/// <summary>
	/// A card's latent skill: locked until released, and in use or not once released.
	/// </summary>
	public class LatentSkill
	{
		public int skid;
		public bool is_lock;
		public bool use_flg;
		public MasterData.Skill master;

		public LatentSkill(IDictionary<string, object> data)
		{
			object val;
			if (data.TryGetValue("skid", out val)) {
				this.skid = int.Parse(val.ToString());
			}
			if (data.TryGetValue("is_lock", out val)) {
				this.is_lock = int.Parse(val.ToString()) == 1;
			}
			if (data.TryGetValue("use_flg", out val)) {
				this.use_flg = int.Parse(val.ToString()) == 1;
			}
			this.master = DataManager.instance.GetSkill(this.skid);
		}
	}
}
