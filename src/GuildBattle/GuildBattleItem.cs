using UnityEngine;

namespace GuildBattle
{
	/// <summary>
	/// The item popup of the battle screen: the owner's usable items on the container's buttons,
	/// their icons loaded first. It closes through Hide; the owner ends the battle on "exit".
	/// </summary>
	public class GuildBattleItem : UIPopup
	{
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private UseItemContainer container;

		public void Show(GuildBattle owner, Callback callback)
		{
			base.Show(callback);
			ItemIconAsset asset = new ItemIconAsset(loader);
			loader.Clear();
			foreach (ItemInfo item in owner.entryData.item)
			{
				asset.AddLoadMasterId(item.category, item.type, item.mid);
			}
			EventDelegate.Set(loader.onLoad, delegate
			{
				container.asset = asset;
				container.data = owner.entryData.item;
			});
			loader.Load(true);
		}
	}
}
