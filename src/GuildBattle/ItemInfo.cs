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
	}
}
