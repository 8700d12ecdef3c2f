using System.Collections.Generic;

namespace QuestData
{
	/// <summary>
	/// What the quest detail popup shows: the quest, its banner, the area bonus, the bosses and
	/// monsters met and the items it drops.
	/// </summary>
	public class DetailData
	{
		public Quest questData;
		public int chapter_id;
		public int area_id;
		public string banner_url = string.Empty;
		public string announce_url = string.Empty;
		public Campaign areaBonus;
		public List<Boss> boss = new List<Boss>();
		public List<Monster> monsters = new List<Monster>();
		public List<BonusData.Item> drops = new List<BonusData.Item>();
		public bool isShowableRewards;
	}
}
