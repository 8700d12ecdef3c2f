/*
 * Confirmation popup for changing the rarity of a card or an accessory, chosen by
 * ChangeRarity.godMode. Init must run first, since it stores the view callback and builds the icon
 * asset holders that share one loader. Show sends a detail request; the response handler parses
 * the detail data, queues the base, result and material icons, and hooks the load-complete
 * handler. That handler fills the popup, reports ACTIVATE, shows the popup and ends the loading
 * screen. The parsed detail data is kept so OnTapExecute can report COMPLETE with the base card's
 * cid or the accessory's eid.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeRarityConfirm : PopupParentInterface
{
	[SerializeField]
	private AssetBundleLoader		loader;
	[SerializeField]
	private CharacterIconBase		baseIcon;
	[SerializeField]
	private AccessoryIconBase		accsIcon;
	[SerializeField]
	private UILabel					baseLevel;
	[SerializeField]
	private UILabel					baseName;
	[SerializeField]
	private UITable					materialTable;
	[SerializeField]
	private GameObject				previewObject;
	[SerializeField]
	private GameObject				charView;
	[SerializeField]
	private GameObject				accsView;

	[SerializeField]
	private CardInfo				baseCard;
	[SerializeField]
	private CardInfo				aftrCard;
	[SerializeField]
	private AccsInfo				baseAccs;
	[SerializeField]
	private AccsInfo				aftrAccs;
	[SerializeField]
	private List<ChangeRarityMaterial>	 materials = new List<ChangeRarityMaterial>();
	[SerializeField]
	private UILabel					msgLabel;
	[SerializeField]
	private Commons.LongTap			execButton;
	[SerializeField]
	private UISprite				disableButton;

	[System.Serializable]
	public class CardInfo
	{
		public CharacterIconBase	icon;
		public UILabel				level;
		public UILabel				name;

		/// <summary>
		/// Fills the icon, level and name for one side of the preview, e.g. level 30 of max 50
		/// shows "LV.30/50".
		/// </summary>
		public void Init(ChangeRarityData.Card data, CharacterIconAsset charAsset)
		{
			icon.Init(data, charAsset, null);
			icon.LockMark(false);
			 level.text = string.Format("LV.{0}/{1}", data.level, data.maxlevel);
			name.text = data.master.name;
		}
	}

	[System.Serializable]
	public class AccsInfo
	{
		public AccessoryIconBase	icon;
		public UILabel				level;
		public UILabel				name;

		public void Init(ChangeRarityData.AccsIcon data, AccessoryIconAsset charAsset)
		{
			icon.Init(data, charAsset, null);
			icon.LockMark(false);
			level.text = string.Format("LV.{0}/{1}", data.level, data.maxlevel);
			name.text = data.master.name;
		}
	}

	private ChangeRarity.OnViewEventCallback eventCallback;
	private CharacterIconAsset charAsset;
	private AccessoryIconAsset accsAsset;
	private ItemIconAsset itemAsset;

	private ChangeRarityData.Detail detailData;
	private ChangeRarityData.AccsDetail accsDetailData;

	//! アクティブ状態
	public bool isActive	{ get { return gameObject.activeSelf; }}

	//! 初期化
	public void Awake()
	{}

	//! 初期化
	public void Init(ChangeRarity.OnViewEventCallback callback)
	{
		// The base icon's long tap is turned off, and the popup stays hidden until the detail data
		// and icons have loaded.
		baseIcon.gameObject.GetComponent<Commons.LongTap>().disableLongTap = true;
		gameObject.SetActive(false);
		eventCallback = callback;
		// All three asset holders use the same loader, so clearing it in a response handler
		// affects every holder's pending load.
		charAsset  = new CharacterIconAsset(loader);
		accsAsset  = new AccessoryIconAsset(loader);
		itemAsset  = new ItemIconAsset(loader);
	}
	//! 非表示
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	//! 表示
	public void Show(string id)
	{
		// The mode is read here and read again in OnTapExecute, so it must not change while the
		// popup is open.
		if(ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY)
		{
			charView.SetActive(false);
			accsView.SetActive(true);
		}
		else
		{
			charView.SetActive(true);
			accsView.SetActive(false);
		}

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		if(ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY)
		{
			service.url = "equipment/godup/detail/";
			service.request.param.Add("eid", id);
			service.onRecieveResponse += OnReceiveAccsResponse;
		}
		else
		{
			service.url = "card/cardgodup/detail/";
			service.request.param.Add("cid", id);
			service.onRecieveResponse += OnReceiveResponse;
		}

		// The service's own loading display is off; this method shows the connect loading screen
		// instead, and the load-complete handler hides it.
		service.isLoading = false;
		ProtocolManager.Request(service);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
	}

	//! APIレスポンス受信時
	private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		detailData = new ChangeRarityData.Detail(service.responseObject.param);

		// The shared loader is cleared before this popup's base, result and material icons are
		// queued.
		loader.Clear();
		charAsset.AddLoadMasterId(detailData.baseCard.mid);
		charAsset.AddLoadMasterId(detailData.aftrCard.mid);

		if(detailData.baseCard.godUpInfo != null)
		{
			foreach(var item in detailData.baseCard.godUpInfo.materials)
			{
				// The integer category is cast to the item category enum for the icon lookup.
				itemAsset.AddLoadMasterId((BonusData.ITEMCATEGORY)item.category, 0, item.mid);
			}
		}
		// EventDelegate.Set replaces any handler already on onLoad, so only the card handler runs
		// when this load finishes.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	//! アセットロード完了時
	public void OnLoadAsset()
	{
		// ベースアイコン初期化
		baseIcon.onClickCallback = OnTapBaseIcon;
		baseIcon.Init(detailData.baseCard, charAsset, null);
		baseIcon.LockMark(false);
		// ベースカードの名前/LV
		baseName.text = detailData.baseCard.master.name;
		baseLevel.text = string.Format("LV.{0}/{1}", detailData.baseCard.level, detailData.baseCard.maxlevel);
		if(detailData.baseCard.godUpInfo!=null)
		{
			ChangeRarityData.GodUpInfo godInfo = detailData.baseCard.godUpInfo;

			// One box is shown per material and the spare boxes are hidden; with 5 boxes and 3
			// materials, boxes 0 to 2 are filled and boxes 3 and 4 are hidden.
			for(int i=0; i<materials.Count; i++) {
				var box = materials[i];
				if(i<godInfo.materials.Count) {
					box.gameObject.SetActive(true);
					box.Init(itemAsset, godInfo.materials[i]);
					// Only category 1 materials get a tap handler, which opens the item detail;
					// other materials get none.
					if(godInfo.materials[i].category == 1) {
						box.onTap = OnTapMaterial;
					} else {
						box.onTap = null;
					}
				}
				else {
					box.gameObject.SetActive(false);
				}
			}
			previewObject.SetActive(true);
			baseCard.Init(detailData.baseCard, charAsset);
			aftrCard.Init(detailData.aftrCard, charAsset);
			msgLabel.text = detailData.message;
			// The available flag picks which button shows: the active execute button or the
			// disabled sprite.
			execButton.gameObject.SetActive(godInfo.available);
			disableButton.gameObject.SetActive(!godInfo.available);
		}
		else
		{
			// Without godUpInfo, all materials and the preview are hidden and only the disabled
			// button shows.
			foreach(var box in materials) {
				box.gameObject.SetActive(false);
			}
			previewObject.SetActive(false);
			execButton.gameObject.SetActive(false);
			disableButton.gameObject.SetActive(true);
		}
		// 選択状態を解除する
		if(eventCallback != null)
		{
			eventCallback(ChangeRarity.VIEWEVENT.ACTIVATE, null);
		}

		// ポップアップ表示
		gameObject.SetActive(true);
		// Reposition runs after the popup is activated, so the table lays out the boxes whose
		// active state changed above.
		materialTable.Reposition();

		// ローディング解除
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
	}

	//! レスポンス受信時
	private void OnReceiveAccsResponse(ProtocolService.ProtocolServiceBase service)
	{
		accsDetailData = new ChangeRarityData.AccsDetail(service.responseObject.param);

		loader.Clear();
		accsAsset.AddLoadMasterId(accsDetailData.baseAccs.mid);
		accsAsset.AddLoadMasterId(accsDetailData.aftrAccs.mid);

		if(accsDetailData.baseAccs.godUpInfo != null)
		{
			foreach(var item in accsDetailData.baseAccs.godUpInfo.materials)
			{
				itemAsset.AddLoadMasterId((BonusData.ITEMCATEGORY)item.category, 0, item.mid);
			}
		}
		// Set replaces the card handler, so an accessory load runs only the accessory handler.
		EventDelegate.Set(loader.onLoad, OnLoadAccsAsset);
		loader.Load(true);
	}

	//! アセットロード完了時
	public void OnLoadAccsAsset()
	{
		// ベースアイコン初期化
		accsIcon.onClickCallback = OnTapBaseAccs;
		accsIcon.Init(accsDetailData.baseAccs, accsAsset, null);
		accsIcon.LockMark(false);
		// ベースアクセサリーの名前/LV
		baseName.text = accsDetailData.baseAccs.name;
		baseLevel.text = string.Format("LV.{0}/{1}", accsDetailData.baseAccs.level, accsDetailData.baseAccs.maxlevel);
		if(accsDetailData.baseAccs.godUpInfo!=null)
		{
			ChangeRarityData.GodUpInfo godInfo = accsDetailData.baseAccs.godUpInfo;

			// Same box filling as the card path, using the accessory's material list.
			for(int i=0; i<materials.Count; i++) {
				var box = materials[i];
				if(i<godInfo.materials.Count) {
					box.gameObject.SetActive(true);
					box.Init(itemAsset, godInfo.materials[i]);
					if(godInfo.materials[i].category == 1) {
						box.onTap = OnTapMaterial;
					} else {
						box.onTap = null;
					}
				}
				else {
					box.gameObject.SetActive(false);
				}
			}
			previewObject.SetActive(true);
			baseAccs.Init(accsDetailData.baseAccs, accsAsset);
			aftrAccs.Init(accsDetailData.aftrAccs, accsAsset);
			msgLabel.text = accsDetailData.message;
			execButton.gameObject.SetActive(godInfo.available);
			disableButton.gameObject.SetActive(!godInfo.available);
		}
		else
		{
			foreach(var box in materials) {
				box.gameObject.SetActive(false);
			}
			previewObject.SetActive(false);
			execButton.gameObject.SetActive(false);
			disableButton.gameObject.SetActive(true);
		}
		// 選択状態を解除する
		if(eventCallback != null)
		{
			eventCallback(ChangeRarity.VIEWEVENT.ACTIVATE, null);
		}

		// ポップアップ表示
		gameObject.SetActive(true);
		materialTable.Reposition();

		// ローディング解除
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
	}

	//! 実行ボタンタップ時
	public void OnTapExecute()
	{
		// With no callback, a tap does nothing.
		if(eventCallback == null)
			return;

		if(ChangeRarity.godMode == ChangeRarity.MODE.ACCESSORY)
		{
			// The accessory eid or the card cid is sent with COMPLETE, and nothing is sent if the
			// base entry is null.
			if(accsDetailData.baseAccs != null)
				eventCallback(ChangeRarity.VIEWEVENT.COMPLETE, accsDetailData.baseAccs.eid);
		}
		else
		{
			if(detailData.baseCard != null)
				eventCallback(ChangeRarity.VIEWEVENT.COMPLETE, detailData.baseCard.cid);
		}
	}

	// ベースカードアイコンタップ時
	private void OnTapBaseIcon(CharacterIconBase icon)
	{
		var param = new CharacterDetailData.BootParam();
		// The character detail scene opens for the tapped icon's cid.
		param.cid = icon.data.cid;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
	}

	// ベースアクセサリーアイコンタップ時
	private void OnTapBaseAccs(AccessoryIconBase icon)
	{
		var param = new AcceDetail.BootParam();
		// The accessory detail scene gets this popup as its parent, along with the tapped
		// accessory's eid.
		param.parent = this;
		param.eid = icon.data.eid;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
	}

	// カンスト素材タップ時
	private void OnTapMaterial(ChangeRarityMaterial material)
	{
		// The item detail scene opens for the material's mid, with false as the second parameter.
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam(material.data.mid, false));
	}
}
