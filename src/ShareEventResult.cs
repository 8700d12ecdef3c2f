/// <summary>
/// Reward result popup, driven in order. AddAssets queues the bonus item's assets, the back-light
/// spine bundle and an optional sound bundle. After the load, OnLoadAssets fills the icon and
/// labels, builds the spine and fetches the sound clip. Show activates the popup, loops the light
/// animation, plays the sound and reveals the buttons, after a delay if one is set. Pressing a
/// button reports that button's GameObject name to the callback.
/// </summary>
public class ShareEventResult : UnityEngine.MonoBehaviour
{
	public class Data
	{
		public BonusData.Item bonus;
		public float delayTime;
		public string seid;

		public Data (System.Collections.Generic.IDictionary<string, object> data)
		{
			object o;
			if (data.TryGetValue ("bonus", out o)) {
				// Built with null loaders; its assets are queued later in AddAssets.
				bonus = new BonusData.Item (null, o as System.Collections.Generic.IDictionary<string, object>);
			}
			if (data.TryGetValue ("delay", out o)) {
				delayTime = float.Parse (o.ToString ());
			}
			if (data.TryGetValue ("seid", out o)) {
				seid = o.ToString ();
			}
		}
	}

	[UnityEngine.SerializeField]
	private MultiTypeIcon icon;

	[UnityEngine.SerializeField]
	private UILabel numLabel;

	[UnityEngine.SerializeField]
	private UILabel bonusNameLabel;

	[UnityEngine.SerializeField]
	private UILabel commentLabel;

	[UnityEngine.SerializeField]
	private SpineUtility spineBackLight;

	[UnityEngine.SerializeField]
	private Commons.LongTap questButton;

	[UnityEngine.SerializeField]
	private UIGrid buttonGrid;

	[UnityEngine.SerializeField]
	private UILabel buttonLabel;
	
	public delegate void OnFinishedCallback(string key);
	
	private OnFinishedCallback onFinished;
	
	private BonusData.Loaders loaders;

	private UnityEngine.AudioClip seClip;
	
	public void AddAssets(AssetBundleLoader loader, Data data)
	{
		if (loaders == null) {
			// Kept from the first call, so OnLoadAssets and later calls share this wrapper of the
			// first loader passed.
			loaders = new BonusData.Loaders (loader);
		}
		data.bonus.AddAssets (loaders);
		loader.Add ("quest/result/first_bonus");
		if (!string.IsNullOrEmpty(data.seid)) {
			// The seid names both the bundle and the clip inside it, as OnLoadAssets reads it.
			loader.Add ("se/" + data.seid);
		}
	}

	public void OnLoadAssets(AssetBundleLoader loader, Data data)
	{
		icon.Init (this.loaders, data.bonus, false);
		numLabel.text = Localization.Format ("CMN_NO_NAME_COUNT_FORMAT", data.bonus.num);
		bonusNameLabel.text = Localization.Format ("CMN_ITEMS_FORMAT", data.bonus.name, data.bonus.num);
		commentLabel.text = data.bonus.comment;
		SpineUtility.SpineAssetDirect assetDirect = new SpineUtility.SpineAssetDirect ("quest/result/first_bonus", "radiation");
		// Loads from the first_bonus bundle that AddAssets queued.
		SpineUtility.SpineAsset asset = SpineUtility.Load (assetDirect, loader);
		spineBackLight.Create (asset, string.Empty);
		if (!string.IsNullOrEmpty (data.seid)) {
			seClip = loader.LoadObject ("se/" + data.seid, data.seid) as UnityEngine.AudioClip;
		}
	}

	private bool showQuest;
	
	public void Show(OnFinishedCallback callback, Data data, bool showQuest)
	{
		this.onFinished = callback;
		this.showQuest = showQuest;

		gameObject.SetActive (true);
		// The buttons stay hidden until ShowTouch runs.
		buttonGrid.gameObject.SetActive (false);

		spineBackLight.SetAnimation ("radiation", true);

		// For example, a delay of 1.5 shows the buttons after 1.5 seconds through Unity's Invoke
		// by method name, while zero or less shows them at once.
		if (0f < data.delayTime) {
			Invoke ("ShowTouch", data.delayTime);
		} else {
			ShowTouch ();
		}
		if (null != this.seClip) {
			SoundManager.instance.PlaySE (this.seClip);
		}
	}

	private void ShowTouch()
	{
		// showQuest picks the button text and decides whether the quest button appears.
		if (this.showQuest) {
			buttonLabel.text = Localization.Get ("CMN_EVENT_PAGE");
			questButton.gameObject.SetActive (true);
		} else {
			buttonLabel.text = Localization.Get ("CMN_RETURN");
			questButton.gameObject.SetActive (false);
		}
		buttonGrid.gameObject.SetActive (true);
		// Needed because the set of visible buttons may have just changed.
		buttonGrid.Reposition ();
	}

	public void OnPressButton(UnityEngine.GameObject go)
	{
		if(onFinished != null) {
			// The key is the pressed GameObject's name, so callers tell the buttons apart by their
			// object names.
			onFinished(go.name);
		}
	}
}
