using System.Collections.Generic;

namespace QuestData
{
	/// <summary>
	/// Event items won in a quest: the drops with the points each character added, the bonus points,
	/// and how many of the item are held now.
	/// </summary>
	public class EventBonusData
	{
		public class EventDrop
		{
			public BonusData.Item bonus;
			public List<UnitPointData> unitPointList = new List<UnitPointData>();
		}

		public List<EventDrop> eventDropList = new List<EventDrop>();
		public List<UnitPointData> unitPointList = new List<UnitPointData>();
		public int getBonusNum;
		public int ownBonusNum;
	}
}
