using System.Collections.Generic;

namespace GuildBattle
{
	/// <summary>
	/// A usable item of the battle: its icon kind (category, type, mid), master, stock, and the
	/// button that shows it.
	/// </summary>
	public class ItemInfo
	{
		public BonusData.ITEMCATEGORY category;
		public int type;
		public int mid;
		public int num;
		public MasterData.Item master;
		public UseItem item;

		public ItemInfo(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("category", out obj))
			{
				category = (BonusData.ITEMCATEGORY)int.Parse(obj.ToString());
			}
			if (data.TryGetValue("type", out obj))
			{
				type = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("mid", out obj))
			{
				mid = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("num", out obj))
			{
				num = int.Parse(obj.ToString());
			}
			if (category == BonusData.ITEMCATEGORY.ITEM)
			{
				master = MonoSingleton<DataManager>.instance.getItemData(mid);
			}
		}
	}
}
