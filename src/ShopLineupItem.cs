/*
 * Renders one single-price shop row and keeps its trade count and price label current. Init stores
 * the lineup item, loader and shop type, then fills the icon, labels, price display, owned-count
 * visibility, sold-out mask and badge. onClick passes the row itself. plusBuyedCount later updates
 * the remaining count and sold-out state, and setTicketLeftDay swaps the buy button for a
 * days-left label. Update keeps copying tradePrice into the price label until it turns positive.
 */
using UnityEngine;
using System;
using Commons;
using ShopData;

/// <summary>
/// ショップ商品アイテム
/// </summary>
public class ShopLineupItem : MonoBehaviour
{
	[SerializeField] private UILabel productNameLabel;
	[SerializeField] private UILabel productDescLabel;
	[SerializeField] private UILabel _price;
	[SerializeField] private UISprite saleTypeSprite;
	[SerializeField] private UILabel remainLabel;
	[SerializeField] private UILabel userOwnNumLabel;
	[SerializeField] private UILabel endTimeLabel;
	[SerializeField] private GameObject soldOutMask;
	[SerializeField] private GameObject descButtonMask;
	[SerializeField] private UITexture unitIcon;
	[SerializeField] private UILabel _priceLabel;
	[SerializeField] private GameObject buyButtonRoot;
	[SerializeField] private UISprite buyButton;
	[SerializeField] private UILabel buyButtonLabel;
	[SerializeField] private GameObject descButton;
	[SerializeField] private UILabel descButtonLabel;
	[SerializeField] private UILabel ticketLabel;
	[SerializeField] private MultiTypeIcon icon;

	/// <summary>
	/// Receives the row rather than its data, so the handler can reach the row's update methods.
	/// </summary>
	internal System.Action<ShopLineupItem> onClick;

	#region UI Info
	/// <summary>
	/// 設定されたデータ情報一時保管
	/// </summary>
	internal ShopData.LineupItem _data;
	/// <summary>
	/// 画像ローダ一時保管
	/// </summary>
	private ImageLoader _imageLoader;
	/// <summary>
	/// タブの種類
	/// </summary>
	private ShopData.SHOPTYPE _shopType;
	/// <summary>
	/// 金額が遷移中は反映待ちフラグ
	/// </summary>
	private bool isFinishToRealPrice = false;
	#endregion

	/// <summary>
	/// UI初期化処理
	/// </summary>
	public void Init(BonusData.Loaders loaders, ImageLoader imageLoader, ShopData.LineupItem data, ShopData.SHOPTYPE shopType, string descLabel)
	{
		_data = data;
		_imageLoader = imageLoader;
		_shopType = shopType;

		icon.Init(loaders, data.iconData, false);														// 報酬情報
		icon.AddOnTapToShowDetail(!data.iconData.announce_flg && (data.setflg != 0));					// 詳細

		// ショップ情報
		productNameLabel.text = data.name;																// 半額ガチャ/ラスボストラッキング演出A
		productDescLabel.text = data.info;																// 詳細
		endTimeLabel.text = data.endtime;																// 終了

		// 詳細ボタン
		descButton.SetActive(data.iconData.announce_flg);
		descButtonLabel.text = Localization.Get(shopType == ShopData.SHOPTYPE.PACK ? "SHOP_DESCEIPTION_PACK_ITEM" : "SHOP_DESCEIPTION_OTHER_ITEM");	// 詳細

		// 購入機能
		_price.text = data.tradePrice.ToString();														// 価値
		// COIN shops show the text price label; other shops show a currency icon loaded from
		// priceIconUrl.
		if(shopType == ShopData.SHOPTYPE.COIN)
		{
			_priceLabel.gameObject.SetActive(true);
			unitIcon.gameObject.SetActive(false);

		}else{
			_priceLabel.gameObject.SetActive(false);
			unitIcon.gameObject.SetActive(true);
			if(_imageLoader != null)
			{
				// 問答無用で画像の再取得？
				imageLoader.LoadTexture(unitIcon, _data.priceIconUrl, false);
			}
			// Copying the bottom colour to the top gives the price label one flat colour outside
			// COIN shops.
			_price.gradientTop = _price.gradientBottom;
		}

		bool isPurchaseType = ShopData.Utility.isPurchaseType(shopType);
		buyButtonLabel.text = Localization.Get(isPurchaseType ? "SHOP_BUY" : "SHOP_EXCHANGE");			// 購入/交換

		// 交換枚数
		remainLabel.gameObject.SetActive( data.limit > 0 );												// 交換枚数の有無
		remainLabel.text = string.Format("{0}/{1}", (data.limit - data.tradeCount), data.limit);		// 交換枚数

		// 所持枚数
		if((data.setflg == 0) && (data.itemList.Count == 1) && (shopType != ShopData.SHOPTYPE.PACK))	// セット物は→行われない
		{
			userOwnNumLabel.text = Localization.Format("SHOP_HAVE_COUNT_FORMAT", data.itemList[0].own);	// 12020枚

			switch(data.itemList[0].category)
			{
			case BonusData.ITEMCATEGORY.ITEM:
			case BonusData.ITEMCATEGORY.SKILL:
				{
					// ミッションバトル用スキル
					userOwnNumLabel.gameObject.SetActive(true);													// 枚表示をする
				}
				break;
			case BonusData.ITEMCATEGORY.CARD:
				{
					MasterData.Character chara = MonoSingleton<DataManager>.instance.GetCharacter(data.itemList[0].mid);
					// Cards show the count only for a character found with type SKILL.
					userOwnNumLabel.gameObject.SetActive(chara != null ? (chara.type == MasterData.Character.TYPE.SKILL) : false);	// 侵食者の場合
				}
				break;
			default:
				userOwnNumLabel.gameObject.SetActive(false);												// 枚表示をしない
				break;
			}

		}else{
			userOwnNumLabel.gameObject.SetActive(false);													// 枚表示をしない
		}

		// ガチャ以外
		if(data.isSoldOut)
		{
			// 売り切れ
			soldOutMask.SetActive(true);
			// The description mask follows whether the description button is visible.
			descButtonMask.SetActive(descButton.activeSelf);
			saleTypeSprite.gameObject.SetActive(false);
			buyButton.spriteName = "common_btn_type01_gray";
		}else{
			// 売り切れで無い
			soldOutMask.SetActive(false);
			descButtonMask.SetActive(false);
			saleTypeSprite.gameObject.SetActive(data.isSale || data.isNew);
			if(data.isSale)
			{
				saleTypeSprite.spriteName = "shop_icon_sale";				// SALE
			}else if(data.isNew)
			{
				saleTypeSprite.spriteName = "shop_icon_new";				// NEW
			}
			buyButton.spriteName = string.Format("common_btn_type01_{0}", isPurchaseType ? "red" : "green");											// ボタンの色
		}
	}

	/// <summary>
	/// 購入ボタンを押した場合
	/// </summary>
	public void OnTapBuyButton()
	{
		// Taps on a sold-out item are ignored.
		if( !_data.isSoldOut ) {
			if( onClick != null ) {
				onClick.Invoke( this );
			}
		}
	}

	/// <summary>
	/// 所持日数の反映
	/// </summary>
	/// <param name="a_Days">日数</param>
	public void setTicketLeftDay( int a_Days )
	{
		// Only exactly 0 counts as expired: the buy button then shows and the days label hides.
		// Any other value, negative included, shows the days label and hides the buy button.
		bool isExpired = ( 0 == a_Days ); // 目算0日以下は処理しない

		// 期限切れ
		buyButtonRoot.SetActive( isExpired );
		ticketLabel.gameObject.SetActive( !isExpired );

		if( isExpired )
		{
			return;
		}

		ticketLabel.text = string.Format( Localization.Get("CMN_REMAIN2_DAYS_FORMAT"), a_Days );
	}
	
	/// <summary>
	/// 購入回数を一つ増やした場合
	/// </summary>
	public void plusBuyedCount()
	{
		_data.tradeCount++;
		// A limit of 0 means unlimited and never sells out; otherwise the item is sold out once
		// tradeCount reaches limit, e.g. limit 3 after the third trade.
		_data.isSoldOut = (_data.limit != 0) && !(_data.limit > _data.tradeCount);
		remainLabel.text = string.Format("{0}/{1}", (_data.limit - _data.tradeCount), _data.limit);	// 交換枚数
		
		// The else branch only hides the mask; the badge and button sprite stay as they were.
		if(_data.isSoldOut)
		{
			// 売り切れ
			soldOutMask.SetActive(true);
			saleTypeSprite.gameObject.SetActive(false);
			buyButton.spriteName = "common_btn_type01_gray";
		}else{
			// 売り切れで無い
			soldOutMask.SetActive(false);
		}
	}

	/// <summary>
	/// 情報の反映
	/// </summary>
	void Update()
	{
		// Once the flag latches, Update no longer copies later tradePrice changes.
		if(isFinishToRealPrice)
		{
			return;
		}
		_price.text = _data.tradePrice.ToString();														// 価値
		// The price is formatted and parsed back; the first value above 0 stops the polling, while
		// 0 or less keeps it running every frame.
		if(int.Parse(_price.text) > 0)	// 0以上ならチェンジだと判断する
		{
			isFinishToRealPrice = true;
		}
	}

	/// <summary>
	/// 詳細ボタンを押した場合
	/// </summary>
	public void OnClickDeskButton( )
	{
		// Opens the item detail scene for the icon's mid and announcement flag.
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam((int)_data.iconData.mid, _data.iconData.announce_flg));
	}
}
