/*
 * Fills a result popup for a shop purchase or exchange in two steps. SetProduct runs first: it
 * stores the item name, cost name, a verb template and nav text, and keeps the lineup item only
 * for exchange shops. SetResult then reads the server response's status and shows the matching
 * message, adding the icon, nav text and title only for SUCCESS. A coin shortage hands off to the
 * application's go-to-shop popup instead. Both close buttons call onClose and, after a shop-closed
 * status, change to MyPage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Commons;
using ShopData;

public class ShopResultPopup : MonoBehaviour
{

	/// <summary>
	/// Matched against the numeric status from the server; MASTER_DATA_ERROR is fixed at 999 and
	/// the rest count up from 0.
	/// </summary>
	public enum RESULT_STATUS {
		UNKNOWN,					// 不明
		SUCCESS,					// 購入成功
		MISSING_ITEM,				// 指定したアイテムidが存在しない
		MISSING_TRADE_ITEM,			// 交換アイテムが無い
		NOT_ENOUGH_COIN,			// コイン残高不足
		NOT_ENOUGH_TRADE_ITEM,		// 交換アイテムの残高不足
		ITEMTYPE_ERROR,				// 指定したアイテムtypeが無い
		SHOPTYPE_ERROR,				// 指定した購入タイプが無い
		PRICE_NOT_MATCH,			// クライアントとサーバーで交換価格が不一致
		LIMIT_OVER,					// 指定したアイテムは上限を超えてる
		ENDTIME_OVER,				// 指定したアイテムは期限切れ
		ENDTIME_SHOP,				// 最後の強制ログインボーナスを受け取った後にショップにいる状態ばれた場合
		CONFLICT_TITLE,				// 既に所持の称号のため交換をブロック
		CONFLICT_CHATSTAMP,			// 既に所持のチャットスタンプのため交換をブロック
		MASTER_DATA_ERROR = 999		// マスターデータ異常
	}

	public delegate void OnCloseCallback();
	/// <summary>
	/// Starts as a no-op delegate, so the close handlers can invoke it without a null check.
	/// </summary>
	public ShopResultPopup.OnCloseCallback onClose = new ShopResultPopup.OnCloseCallback(NullCallback);
	public ShopCharge.ReloadStone onReloadStone;

	#region UI
	[SerializeField] private UILabel title;
	[SerializeField] private UILabel msgLabel;
	[SerializeField] private UILabel naviLabel;
	[SerializeField] private MultiTypeIcon icon;
	#endregion

	#region Private
	private string itemName;			// 購入、交換アイテム名
	private string costItemName;		// 交換にかかるアイテム名
	private ShopData.SHOPTYPE shopType;		// タブの種類
	private string template;			// 表示のテンプレート
	/// <summary>
	/// Set only when the server reports the shop closed with an end_desc; nothing in this class
	/// sets it back, so every later close also goes to MyPage.
	/// </summary>
	private bool ForceClosed = false;
	private ShopData.LineupItem itemData;								// 情報を一時保存用としてもつ
	#endregion
	
	/// <summary>
	/// 引数から内容の書き換え
	/// </summary>
	/// <param name="loaders">ローダ.</param>
	/// <param name="shopType">タブの種類.</param>
	/// <param name="data">商品情報.</param>
	public void SetProduct(BonusData.Loaders loaders, ShopData.SHOPTYPE shopType, ShopData.LineupItem data )
	{
		itemName = data.name;																// 購入ボタンの文字列 限定ガチャチケット
		this.shopType = shopType;															// ボタンの文字色変更用にタブの種類を判断	0:コイン 1:特別 2:パック 3:実績
		costItemName = data.priceName;														// 交換材料の名前
		// Cleared here so that only exchange results later get the unit count in the template.
		itemData = null;
		
		if(Utility.isPurchaseType(shopType))	// 購入
		{
			template = Localization.Get("SHOP_BUY");										// 購入
			if(shopType == ShopData.SHOPTYPE.PACK)
			{
				naviLabel.text = Localization.Get("SHOP_BUY_PRESENT_BOX_PACK_NOTE");		// 至急の上「プレゼントボックス」よびガチャから獲得できます。
			}else{
				naviLabel.text = Localization.Get("SHOP_BUY_PRESENT_BOX_NOTE");				// 至急の上「プレゼントボックス」から獲得できます。
			}
			
		}else{							// 交換
			template = Localization.Get("SHOP_EXCHANGE");									// 交換
			naviLabel.text = Localization.Get("SHOP_EXCHANGE_PRESENT_BOX_NOTE");			// 交換の上「プレゼントボックス」から獲得できます。
			// 交換の場合は、交換個数を取得
			itemData = data;
		}

		// 報酬情報
		if(data.setflg == 0)	// セット物でない場合
		{
			// Set items and items with no entries keep whatever icon was shown before.
			if(data.itemList.Count > 0)
			{
				icon.Init(loaders, (BonusData.Item)data.itemList [ 0 ], false);							// 報酬ボタン
			}
		}
	}

	/// <summary>
	/// 結果のセット
	/// </summary>
	/// <param name="service">Service.</param>
	public void SetResult(ProtocolService.ProtocolServiceBase service )
	{
		// 交換の場合は交換枚数も表示
		if(itemData != null)
		{
			// Example: itemCount 3 uses the count format, while 0 or 1 keeps the plain exchange
			// verb.
			if( itemData.itemCount > 1 )	// 交換個数が2以上の場合
			{
				template = Localization.Format("SHOP_EXCHANGE_COUNT_FORMAT", itemData.itemCount );	// 交換×X
			}
			else{
				template = Localization.Get("SHOP_EXCHANGE");										// 交換
			}
		}

		IDictionary<string,object> dic = service.responseObject.param;
		// 通信結果
		object statusObj;
		// Without a status key, nothing on the popup changes.
		if( dic.TryGetValue( "status" , out statusObj ) )
		{
			// The value is parsed from its string form; statuses without a case below, such as
			// UNKNOWN, PRICE_NOT_MATCH or MASTER_DATA_ERROR, and unnamed numbers reach the default
			// failure message.
			RESULT_STATUS status = (RESULT_STATUS)int.Parse(statusObj.ToString());
			// Nav text, icon and title start hidden; only SUCCESS shows them again.
			naviLabel.gameObject.SetActive(false);
			icon.gameObject.SetActive( false );
			title.gameObject.SetActive(false);

			switch(status)
			{
			case RESULT_STATUS.SUCCESS:		// 成功時は結果ポップアップ
				msgLabel.text = Localization.Format("SHOP_RESULT_MSG_FORMAT", itemName, template);		// 半額ガチャ/ラスボストラッキング演出Aを購入しました。
				icon.gameObject.SetActive( true );
				naviLabel.gameObject.SetActive(true);
				title.gameObject.SetActive(true);
				title.text = Localization.Format("SHOP_RESULT_TITLE_FORMAT", template );				// 購入完了
				break;
			case RESULT_STATUS.MISSING_TRADE_ITEM:															// 交換アイテムが無い
			case RESULT_STATUS.NOT_ENOUGH_TRADE_ITEM:
				msgLabel.text = Localization.Format("SHOP_NOT_ENOUGH_ITEM_FORMAT", costItemName);		// ガチャチケットが足りません。
				break;
			case RESULT_STATUS.NOT_ENOUGH_COIN:
				// Closing the go-to-shop popup runs OnClickCancel, so this popup's onClose still
				// fires; this popup is hidden with its message left unchanged.
				MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show(string.Empty);
				MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onFinish = OnClickCancel;
				MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onReloadStone = onReloadStone;
				gameObject.SetActive(false);
				break;
			case RESULT_STATUS.LIMIT_OVER:																	// 指定アイテムは購入限界
				msgLabel.text = Localization.Format("SHOP_LIMIT_OVER_FORMAT", template );				// 交換数が限界です
				break;
			case RESULT_STATUS.ENDTIME_OVER:																// 購入、交換：指定したアイテム期間切れ
				msgLabel.text = Localization.Format("SHOP_PERIOD_OVER_FORMAT", template );				// 購入期間が終了しています。
				break;
			case RESULT_STATUS.ENDTIME_SHOP:																// 購入、交換：ショップ閉店
				// Without end_desc the message stays as before and closing does not switch scenes.
				if( dic.TryGetValue( "end_desc", out statusObj ) )
				{
					msgLabel.text = statusObj.ToString();												// サーバーから送られてくる文字列を
					ForceClosed	= true;																	// クローズ時にゲーム開始
				}
				break;
			case RESULT_STATUS.CONFLICT_TITLE:
				msgLabel.text = Localization.Get("SHOP_CONFLICT_TITLE");
				break;
			case RESULT_STATUS.CONFLICT_CHATSTAMP:
				msgLabel.text = Localization.Get("SHOP_CONFLICT_CHAT_STAMP");
				break;
			default:																						// 失敗
				msgLabel.text = Localization.Format("SHOP_ERROR_FORMAT", template);						// 購入に失敗しました
				break;
			}
		}
	}

	/// <summary>
	/// キャンセルボタンを押した場合の処理
	/// </summary>
	public void OnClickCancel()
	{
		// Both buttons behave the same: onClose first, then MyPage if the shop was reported
		// closed.
		onClose();

		// 閉店後の処理
		if(ForceClosed)
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
		}
	}

	/// <summary>
	/// OKボタンを押した場合の処理
	/// </summary>
	public void OnClickOK()
	{
		onClose();
		
		// 閉店後の処理
		if(ForceClosed)
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
		}
	}

	/// <summary>
	/// 引数無しのNull関数を喰わせる用...
	/// </summary>
	private static void NullCallback()
	{
	}
}
