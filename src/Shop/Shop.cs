/*
 * Builds the shop top screen. OnStartScene requests the top data. The response is kept in topData,
 * fixed background, item and premium bonus images are queued, the first guide is parsed, and a
 * campaign voice is prepared when no first guide is pending. After loading, textures are assigned,
 * main is shown, campaign text, banners and each shop button are set from topData, and either the
 * first guide or the campaign voice starts. Finally the card pack button is greyed and disabled if
 * the system setting locks the pack shop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Commons;

namespace Shop
{

public class Shop : MonoBehaviour
{
	private	const	string		premiumLoginBonusAssetName = "common/notice/premium_login_bonus";

	[SerializeField]
	private AssetBundleLoader loader;
	[SerializeField]
	private ImageLoader imageLoader;

	[SerializeField]
	private GameObject main;
	[SerializeField]
	private UITexture bgTexture;

	[SerializeField]
	private UILabel chargeCampaignLabel;

	[SerializeField]
	private UITexture packBanner;
	[SerializeField]
	private GameObject packNew;
	[SerializeField]
	private GameObject packSale;
	[SerializeField]
	private GameObject packButton;
	[SerializeField]
	private GameObject packLock;

	[SerializeField]
	private GameObject eventPanel;
	[SerializeField]
	private UILabel eventTimeLabel;
	[SerializeField]
	private UITexture eventBanner;

	[SerializeField]
	private GameObject remainPremium;
	public UILabel remainLabel;

	[SerializeField]
	private GameObject premiumLoginBonusDescPopup;
	[SerializeField]
	private UITexture premiumLoginBonusTexture;

	[SerializeField]
	private UITexture gemTexture, gemMask, magicOreTexture, medalTexture, pieceTexture;

	[SerializeField]
	private TutorialGuide tutorialGuide;

	private ShopData.ShopTopData topData;
	private CampaignVoice campaignVoice;

	[SerializeField]
	private List<GotoShopButton> gotoButtons = new List<GotoShopButton>();

	void Awake()
	{
		// Main stays hidden until OnLoadAsset has filled it.
		main.gameObject.SetActive(false);
	}

	public void OnStartScene(object param)
	{
		var service = new ProtocolService.DefaultService();
		service.url = "shop/top/";
		service.onRecieveResponse += this.OnReceiveShopTop;
		service.isLoading = false;
		ProtocolManager.Request(service);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveShopTop(ProtocolService.ProtocolServiceBase service)
	{
		var param = service.responseObject.param;
		this.topData = new ShopData.ShopTopData(param);

		//ロード
		this.loader.Clear();
		this.loader.Add("common_bg/common_bg_14");
		this.loader.Add("item_illust/300101");
		this.loader.Add("item_illust/300103");
		this.loader.Add("item_illust/300102");
		this.loader.Add("item_illust/300302");
		this.loader.Add(premiumLoginBonusAssetName);

		// 初回ガイドを読み込みます
		this.tutorialGuide.ParseFirstGuide(this.loader, param);

		// 初回ガイドじゃない場合のみキャンペーンボイスが再生されるので、次と排他処理です
		object campaignParam;
		// A campaign voice is built only with no first guide and a cpvoice entry present.
		// OnLoadAsset checks the guide first, so the guide and the campaign voice never both
		// start.
		if (!this.tutorialGuide.isFirstGuide && param.TryGetValue("cpvoice", out campaignParam))
			this.campaignVoice = new CampaignVoice(Footer.TYPE.SHOP, campaignParam as IDictionary<string, object>, this.loader);

		EventDelegate.Set(this.loader.onLoad, this.OnLoadAsset);
		this.loader.Load(true);
	}

	public void OnLoadAsset()
	{
		//ロード結果を代入
		bgTexture.mainTexture = this.loader.LoadObject("common_bg/common_bg_14", "bg.png") as Texture2D;
		gemTexture.mainTexture = this.loader.LoadObject("item_illust/300101", "N.png") as Texture2D;
		// The gem mask reuses the same image as the gem texture.
		gemMask.mainTexture = this.loader.LoadObject("item_illust/300101", "N.png") as Texture2D;
		magicOreTexture.mainTexture = this.loader.LoadObject("item_illust/300103", "N.png") as Texture2D;
		medalTexture.mainTexture = this.loader.LoadObject("item_illust/300102", "N.png") as Texture2D;
		pieceTexture.mainTexture = this.loader.LoadObject("item_illust/300302", "N.png") as Texture2D;
		this.premiumLoginBonusTexture.mainTexture = this.loader.LoadObject(premiumLoginBonusAssetName, "premium_login_bonus.png") as Texture;

		// 初回ガイドを再生します。
		tutorialGuide.OnLoadFirstGuide(loader);

		//表示
		this.main.gameObject.SetActive(true);

		//帳チャージキャンペーン
		chargeCampaignLabel.gameObject.SetActive(!string.IsNullOrEmpty(this.topData.chargeCpText));
		// The label is hidden when the campaign text is null or empty.
		chargeCampaignLabel.text = this.topData.chargeCpText;

		//パックバナー
		if(!string.IsNullOrEmpty(this.topData.packBannerUrl))
		{
			// The pack banner is fetched only when a URL is present.
			this.imageLoader.LoadTexture(this.packBanner, this.topData.packBannerUrl);
		}

		//イベントバナー
		if(!string.IsNullOrEmpty(this.topData.eventRemainTxt))
		{
			// Only the remaining-time text decides whether the event panel shows; the banner URL
			// is used without its own check.
			this.eventPanel.SetActive(true);
			this.eventTimeLabel.text = this.topData.eventRemainTxt;
			this.imageLoader.LoadTexture(this.eventBanner, this.topData.eventBannerUrl);
		}
		else
		{
			this.eventPanel.SetActive(false);
		}

		//ボタンの状態
		foreach(var gotoButton in this.gotoButtons)
		{
			// Each button gets its status and announcement URL by its own shop type. Only the GEM
			// button can be locked, which happens when isUnlockGemShop is false.
			gotoButton.Init(this.topData.GetStatusOf(gotoButton.ShopType),
				gotoButton.ShopType == ShopData.SHOPTYPE.GEM ? !this.topData.isUnlockGemShop : false,
				this.topData.GetAnnounceUrlOf(gotoButton.ShopType));
		}

		//残プレミアムパス
		this.remainPremium.SetActive(false);
		if(this.topData.isRemainPremium)
		{
			this.remainLabel.text = Localization.Format("SHOP_YEN_FORMAT", this.topData.remainPrice);
		}

		// 初回ガイドが呼ばれていたら最後に実行します。
		if (tutorialGuide.isFirstGuide) tutorialGuide.StartFirstGuide();
		else if (campaignVoice != null) campaignVoice.OnLoadAsset(this.loader);

		//※カードパックのみクリック開始時の判定のためCPの状態チェックは入れない
		//ロックを表示するかどうか
		bool isPackLock = MonoSingleton<SystemSetting>.instance.m_bPackShopLock;
		// The pack lock comes from the system setting, not from topData.
		this.packBanner.gameObject.SetActive(!isPackLock);
		this.packLock.SetActive(isPackLock);
		if(isPackLock)
		{
			this.packNew.SetActive(false);
			this.packSale.SetActive(false);

			// Disabling the tap, animation and navigation components stops the locked pack button
			// from reacting, and the sprite is tinted grey to match.
			this.packButton.GetComponent<LongTap>().enabled = false;
			this.packButton.GetComponent<AnimationButton>().enabled = false;
			this.packButton.GetComponent<GotoShopButton>().enabled = false;

			this.packButton.GetComponent<UISprite>().color = Color.gray;
		}

		// The loading indicator is hidden only after all the setup above.
		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	public void OnClickExpand()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.ShopExpandLimit);
	}

	public void OnClickHelp()
	{
		this.premiumLoginBonusDescPopup.SetActive(true);
	}

	public void OnClickClose()
	{
		this.premiumLoginBonusDescPopup.SetActive(false);
	}

	public void OnBackKey()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
	}
}

}
