/*
 * Renders one shop row priced in several event currencies and reports taps on it. Init copies the
 * lineup item into labels, the icon and the per-slot cost views. It then uses the item's flags to
 * choose the owned-count visibility, sold-out mask, sale/new badge and button sprite.
 * OnTapExchangeButton passes the stored data to onTapExchangeButton, and OnTapDescButton opens the
 * item detail scene; both do nothing while the item is sold out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Commons;
using ShopData;

namespace Shop
{

	/// <summary>
	/// ショップ 多種多様な消費アイテムの 商品
	/// </summary>
	internal class ShopMultiCostLineupItem : MonoBehaviour
	{
		[SerializeField] private UILabel productNameLabel;
		[SerializeField] private MultiTypeIcon productIcon;
		[SerializeField] private UILabel productDescLabel;
		[SerializeField] private UILabel exchangeEndTimeLabel;
		[SerializeField] private UISprite saleTypeSprite;
		[SerializeField] private UILabel remainLabel;
		[SerializeField] private UILabel userOwnNumLabel;
		[SerializeField] private UISprite exchangeButton;
		[SerializeField] private UILabel exchangeButtonLabel;
		[SerializeField] private GameObject descButton;
		[SerializeField] private UILabel descButtonLabel;
		[SerializeField] private GameObject descButtonMask;
		[SerializeField] private GameObject soldOutMask;
		
		/// <summary>
		/// Fixed set of cost slots; a cost in data.costs beyond this count is not shown.
		/// </summary>
		[SerializeField] private List<Cost> costs = new List<Cost>();

		internal Action<ShopData.LineupItem> onTapExchangeButton;

		internal ShopData.LineupItem data;

		internal void Init( BonusData.Loaders loaders, ImageLoader imageLoader, ShopData.LineupItem data, ShopData.SHOPTYPE shopType, List<ShopData.ShopEventData.EventCurrency> currency = null)
		{
			this.data = data;


			productIcon.Init( loaders, data.iconData, false );
			// Tap-to-detail on the icon is added only for set items without an announcement;
			// announced items get the description button instead.
			productIcon.AddOnTapToShowDetail( !data.iconData.announce_flg && ( data.setflg != 0 ) );

			// ショップ情報
			productNameLabel.text = data.name;
			productDescLabel.text = data.info;
			exchangeEndTimeLabel.text = data.endtime;

			descButton.SetActive(data.iconData.announce_flg);
			descButtonLabel.text = Localization.Get( shopType == ShopData.SHOPTYPE.PACK ? "SHOP_DESCEIPTION_PACK_ITEM" : "SHOP_DESCEIPTION_OTHER_ITEM" );	// 詳細

			for( int i = 0; i < costs.Count; i++ )
			{
				// Slot i gets the i-th cost, or null to hide the slot when the item has fewer
				// costs.
				costs[i].Init( imageLoader, data.costs.Count > i ? data.costs[i] : null , currency);
			}

			bool isPurchaseType = Utility.isPurchaseType(shopType);
			exchangeButtonLabel.text = Localization.Get( isPurchaseType ? "SHOP_BUY" : "SHOP_EXCHANGE" );

			// 交換枚数
			remainLabel.gameObject.SetActive( data.limit > 0 );												// 交換枚数の有無
			// The text is set even while hidden; e.g. limit 10 with tradeCount 4 shows 6/10.
			remainLabel.text = string.Format("{0}/{1}", (data.limit - data.tradeCount), data.limit);		// 交換枚数

			// The owned count applies only to a single, non-set item.
			if( data.setflg == 0 && data.itemList.Count == 1 )	// セット物は→行われない
			{
				userOwnNumLabel.text = Localization.Format("SHOP_HAVE_COUNT_FORMAT", data.itemList[0].own);	// 12020枚

				switch(data.itemList[0].category)
				{
					case BonusData.ITEMCATEGORY.ITEM:
					case BonusData.ITEMCATEGORY.SKILL:
					// ミッションバトル用スキル
					userOwnNumLabel.gameObject.SetActive(true);													// 枚表示をする
					break;

					case BonusData.ITEMCATEGORY.CARD:
					MasterData.Character chara = MonoSingleton<DataManager>.instance.GetCharacter(data.itemList[0].mid);
					// Cards show the owned count only when the character exists in master data
					// with type SKILL.
					userOwnNumLabel.gameObject.SetActive(chara != null ? (chara.type == MasterData.Character.TYPE.SKILL) : false);	// 侵食者の場合
					break;

					default:
					userOwnNumLabel.gameObject.SetActive(false);												// 枚表示をしない
					break;
				}

			}
			else
			{
				userOwnNumLabel.gameObject.SetActive(false);													// 枚表示をしない
			}
			
			// ガチャ以外
			if( data.isSoldOut )
			{
				// 売り切れ
				soldOutMask.SetActive(true);
				// The description mask follows whether the description button is visible.
				descButtonMask.SetActive(descButton.activeSelf);
				saleTypeSprite.gameObject.SetActive(false);
				exchangeButton.spriteName = "common_btn_type01_gray";
			}
			else
			{
				// 売り切れで無い
				soldOutMask.SetActive(false);
				descButtonMask.SetActive(false);
				// SALE takes priority over NEW when both are set.
				saleTypeSprite.gameObject.SetActive( data.isSale || data.isNew );
				if( data.isSale )
				{
					saleTypeSprite.spriteName = "shop_icon_sale";				// SALE
				}
				else if( data.isNew )
				{
					saleTypeSprite.spriteName = "shop_icon_new";				// NEW
				}
				// Purchase shops get a red button, exchange shops a green one.
				exchangeButton.spriteName = string.Format("common_btn_type01_{0}", isPurchaseType ? "red" : "green");											// ボタンの色
			}
		}

		public void OnTapExchangeButton()
		{
			if( data.isSoldOut )
			{
				return;
			}

			if( onTapExchangeButton != null )
			{
				onTapExchangeButton( data );
			}
		}

		public void OnTapDescButton()
		{
			if( data.isSoldOut )
			{
				return;
			}

			MonoSingleton<SceneManager>.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam((int)data.iconData.mid, data.iconData.announce_flg));
		}


		[Serializable]
		private class Cost
		{
			[SerializeField] private GameObject baseObject;
			[SerializeField] private UITexture unitTexture;
			[SerializeField] private UILabel priceLabel;

			internal void Init( ImageLoader imageLoader, ShopData.LineupItem.TradeCost data, List<ShopData.ShopEventData.EventCurrency> currency )
			{
				baseObject.SetActive( data != null );

				if( !baseObject.activeSelf )
				{
					return;
				}

				priceLabel.text = data.num.ToString();

				if( imageLoader != null && currency != null )
				{
					// The currency icon is looked up by mid; with no loader, no currency list or
					// no match, the texture is left as it was.
					var c = currency.FirstOrDefault( c1 => c1.mid == data.mid );
					if( c != null )
					{
						imageLoader.LoadTexture( unitTexture, c.url, false );
					}
				}
			}
		}
	}
}
