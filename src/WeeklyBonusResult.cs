/*
 * Shows the weekly bonus prize: the item icon, a localized name-and-count label, a looping
 * back-light animation, a texture and an optional sound effect. The calls come in order: AddAssets
 * queues the bundles on a loader, OnLoadAssets builds the visuals once loading is done, Show
 * activates the object and plays them, and OnPressClose hides it and runs the finish callback.
 */
using UnityEngine;

public class WeeklyBonusResult : MonoBehaviour
{
	// =============================
	[SerializeField] private MultiTypeIcon icon;
	[SerializeField] private UILabel bonusNameLabel;
	[SerializeField] private SpineUtility spineBackLight;
	[SerializeField] private UITexture texture;
	private OnFinishedCallback onFinished;
	private BonusData.Loaders loaders;
	private AudioClip seClip = null;
	private WeeklyBonus.ResultData result;

	// ==============================
	/// <summary>
	/// リソースの読み込み
	/// </summary>
	public void AddAssets(AssetBundleLoader loader, WeeklyBonus.ResultData data)
	{
		// The loaders wrapper is created once and reused on later calls.
		if(this.loaders == null)
		{
			this.loaders = new BonusData.Loaders(loader);
		}

		this.result = data;
		// Queues the bonus item's own assets and the back-light animation bundle.
		this.result.bonus.AddAssets(this.loaders);
		loader.Add("common/alchemy");

		if(!string.IsNullOrEmpty(this.result.seid))
		{
			// The seid value forms the bundle path "se/{seid}", and OnLoadAssets uses it again as
			// the asset name.
			loader.Add("se/" + this.result.seid);
		}
	}
	
	/// <summary>
	/// 読み込んだリソースの初期化
	/// </summary>
	public void OnLoadAssets(AssetBundleLoader loader)
	{
		this.icon.Init(this.loaders, this.result.bonus, false);
		// The label is the item's name and count formatted with the CMN_GET_ITEMS_UNIT_FORMAT key.
		this.bonusNameLabel.text = Localization.Format("CMN_GET_ITEMS_UNIT_FORMAT", new object[]{this.result.bonus.name, this.result.bonus.num});

		var asset = new SpineUtility.SpineAssetDirect("common/alchemy", "motion");
		var spine = SpineUtility.Load(asset, loader);
		this.spineBackLight.Create(spine, string.Empty, null, -1);
		// Sorting order 1 decides how the back-light is layered against the other rendered parts.
		this.spineBackLight.sortingOrder = 1;

		if(!string.IsNullOrEmpty(this.result.seid))
		{
			// If the loaded object is not an AudioClip, seClip stays null and Show plays no sound.
			this.seClip = loader.LoadObject("se/" + this.result.seid, this.result.seid) as AudioClip;
		}
	}

	/// <summary>
	/// 結果の表示
	/// </summary>
	public void Show(OnFinishedCallback callback)
	{
		this.onFinished = callback;
		base.gameObject.SetActive(true);

		// result.tex is null unless it was assigned elsewhere.
		this.texture.mainTexture = this.result.tex;
		this.texture.MakePixelPerfect();

		this.spineBackLight.SetAnimation("bookalresult_1star", true);

		if(this.seClip != null)
		{
			MonoSingleton<SoundManager>.instance.PlaySE(this.seClip);
		}
	}
	
	/// <summary>
	/// 閉じるボタン押下
	/// </summary>
	public void OnPressClose()
	{
		// The object is hidden before the callback runs. A null callback only hides it.
		base.gameObject.SetActive(false);
		if(this.onFinished != null)
		{
			this.onFinished();
		}
	}

	// ==============================
	public delegate void OnFinishedCallback();
}
