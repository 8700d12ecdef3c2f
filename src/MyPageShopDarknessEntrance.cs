/*
 * Entrance banner and Spine effect for the dark shop, active only when a banner URL is given. Init
 * registers the effect bundle for the chosen number. OnLoadAsset downloads the banner and builds
 * the looping effect, and a tap opens the shop.
 */
using UnityEngine;

public class MyPageShopDarknessEntrance : MonoBehaviour
{
	[SerializeField]
	private UITexture banner;

	[SerializeField]
	private SpineUtility effectSpine;

	private AssetBundleLoader loader;

	private ImageLoader imgLoader;

	private string bannerUrl;

	private int spineNo;

	private bool _inited;

	public bool inited => _inited;

	public void Init(AssetBundleLoader loader, ImageLoader imgLoader, string bannerUrl, int spineNo)
	{
		// Starts hidden, so an empty URL leaves the entrance off and inited false.
		base.gameObject.SetActive(false);
		this.loader = loader;
		this.imgLoader = imgLoader;
		this.bannerUrl = bannerUrl;
		this.spineNo = spineNo;
		if (!string.IsNullOrEmpty(bannerUrl))
		{
			loader.Add($"home_bg/shop_dr_ef/{spineNo}");
			base.gameObject.SetActive(true);
			_inited = true;
		}
	}

	public void OnLoadAsset()
	{
		// Same guard as Init, so the effect bundle is only read when Init added it.
		if (!string.IsNullOrEmpty(bannerUrl))
		{
			imgLoader.LoadTexture(banner, bannerUrl, true);
			SpineUtility.SpineAssetDirect request = new SpineUtility.SpineAssetDirect($"home_bg/shop_dr_ef/{spineNo}", "motion");
			effectSpine.Create(SpineUtility.Load(request, loader), string.Empty, null, -1);
			effectSpine.SetAnimation("yamishop", true);
		}
	}

	public void OnClickGotoShop()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShopDarkness, null);
	}
}
