namespace QuestData
{
	/// <summary>
	/// The reward loaders plus the monster icons a quest shows, all queued on one bundle loader.
	/// </summary>
	public class Loaders : BonusData.Loaders
	{
		public MonsterIconAsset monsterIconAsset;

		public Loaders(AssetBundleLoader baseLoader) : base(baseLoader)
		{
			this.monsterIconAsset = new MonsterIconAsset(baseLoader);
		}
	}
}
