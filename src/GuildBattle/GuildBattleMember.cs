using UnityEngine;

namespace GuildBattle
{
	/// <summary>
	/// The guild members' popup of the battle screen: one MemberItem row for each member of the
	/// owner's entry, their characters' icons loaded first. It closes through Hide.
	/// </summary>
	public class GuildBattleMember : UIPopup
	{
		[SerializeField]
		private GuildBattle owner;

		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private UIGrid grid;

		/// <summary>
		/// Row prefab: a MemberItem.
		/// </summary>
		[SerializeField]
		private GameObject itemPrefab;

		public void Show()
		{
			base.Show(null);
			CharacterIconAsset asset = new CharacterIconAsset(loader);
			loader.Clear();
			foreach (MemberInfo member in owner.entryData.member)
			{
				foreach (CharacterIconBase.Data chara in member.chara)
				{
					asset.AddLoadMasterId(chara.mid);
				}
			}
			EventDelegate.Set(loader.onLoad, delegate
			{
				NGUITools.DestroyChildren(grid.transform);
				foreach (MemberInfo member in owner.entryData.member)
				{
					MemberItem item = NGUITools.AddChild(grid.gameObject, itemPrefab).GetComponent<MemberItem>();
					item.asset = asset;
					item.data = member;
				}
				grid.Reposition();
			});
			loader.Load(true);
		}
	}
}
