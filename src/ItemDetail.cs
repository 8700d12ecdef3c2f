using UnityEngine;

/// <summary>
/// Item detail screen (SceneId.ItemDetail). Callers open it with the item's master id; it shows the
/// item's picture, name and description from the master, as the quest point recovery shows an item.
/// </summary>
public class ItemDetail : MonoBehaviour
{
	public class BootParam
	{
		public int mid;
		// The reward's announce flag (BonusData.Item.announce_flg).
		public bool announce;

		public BootParam(int mid, bool announce = false)
		{
			this.mid = mid;
			this.announce = announce;
		}

		/// <summary>For an id that arrives as text (an EventDelegate parameter).</summary>
		public BootParam(string mid, bool announce = false) : this(int.Parse(mid), announce)
		{
		}
	}

	[SerializeField]
	private AssetBundleLoader loader;
	[SerializeField]
	private QuestResultItemPopup itemPopup;

	private BootParam bootParam;

	public void OnStartScene(object param)
	{
		this.bootParam = param as BootParam;
		this.loader.Add("item_illust/" + this.bootParam.mid);
		EventDelegate.Set(this.loader.onLoad, this.OnLoadAsset);
		this.loader.Load();
	}

	public void OnLoadAsset()
	{
		// An announced reward set (the copsmelled event's set_id) has no item master: only its picture shows.
		this.itemPopup.Show(this.loader, this.bootParam.mid);
	}

	public void OnClickClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.ItemDetail);
	}
}
