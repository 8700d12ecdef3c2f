/*
 * Drives a confirm popup for a lineup item paid with one or more event currencies. IconInitPopup
 * must run first: it resets the spinner and binds each cost in data.costs to a free CostViewer
 * slot when a currency with the same mid exists. It then works out how many units the player can
 * afford and still trade, and fills the title and message. In exchange mode with a table, a
 * plus/minus spinner edits data.itemCount: press handlers set a direction, Update adds up a float
 * count along the layout curve, and SetCount clamps it and refreshes the cost slots, the remaining
 * label and the yes button. OnClickYes hands the same data object, with its itemCount, to
 * onClickYes.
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
	/// ショップ 多種多様な消費アイテム購入、交換 確認ポップアップ
	/// </summary>
	internal class ShopMultiCostConfirmPopup : MonoBehaviour
	{
		/// <summary>
		/// Margin in pixels that adjustMessagePos adds below the bottom widget and subtracts again
		/// when centring the table.
		/// </summary>
		private const int TABLEOFFSET = 80;

		[SerializeField] private UILabel confirmTitle;
		[SerializeField] private UILabel confirmMessage;
		[SerializeField] private MultiTypeIcon icon;

		[SerializeField] private LayoutInfo layout;
		/// <summary>
		/// Fixed pool of cost slots; a cost beyond the pool size gets no slot but still limits the
		/// affordable count.
		/// </summary>
		[SerializeField] private List<CostViewer> costList = new List<CostViewer>();

		[SerializeField] private UITable costTable;

		internal Action<ShopData.LineupItem> onClickYes;
		internal Action onClickNo;
		internal Action onClickCancel;

		private List<ShopData.ShopEventData.EventCurrency> currency;
		/// <summary>
		/// Upper bound for the spinner: the smaller of the affordable count and the remaining trade
		/// limit.
		/// </summary>
		private int exchangeLimitNum;
		private bool isExchangeShopType;

		protected ShopData.LineupItem data;
		private int direction;
		private float startTime;
		/// <summary>
		/// Float accumulator behind the spinner; data.itemCount holds its truncated integer part.
		/// </summary>
		private float number;

		public void OnClickCancel()
		{
			if( onClickCancel != null )
			{
				onClickCancel();
			}
		}

		public void OnClickYes()
		{
			if( onClickYes != null )
			{
				onClickYes( data );
			}
		}

		public void OnClickNo()
		{
			if( onClickNo != null )
			{
				onClickNo();
			}
		}

		internal void IconInitPopup( BonusData.Loaders loaders, ImageLoader imageLoader, SHOPTYPE shopType, ShopData.LineupItem data, List<ShopData.ShopEventData.EventCurrency> currency )
		{
			InitSpiner();

			this.data = data;
			this.currency = currency;
			this.data.itemCount = 0;

			// Slots are reset before binding so the FirstOrDefault search below finds only slots
			// that are free for this item.
			costList.ForEach( c => 
			{
				c.Reset();
			});

			isExchangeShopType = !Utility.isPurchaseType( shopType );

			int maxNum = int.MaxValue;
			foreach( var cost in data.costs )
			{
				foreach( var eventCurrency in currency )
				{
					if( eventCurrency.mid == cost.mid )
					{
						var c = costList.FirstOrDefault( c1 => !c1.isInited );
						if( c != null )
						{
							c.Init( imageLoader, cost, eventCurrency, isExchangeShopType );
						}

						// Integer division gives the whole units this currency can pay for, e.g.
						// 25 held at 10 each gives 2; the smallest value over all matched costs
						// wins, and if no cost matches, maxNum stays int.MaxValue.
						int maxItemCount = eventCurrency.num / cost.num;
						maxNum = maxNum > maxItemCount ? maxItemCount : maxNum;
						break;
					}
				}
			}
			exchangeLimitNum = maxNum;

			// Each unused slot is initialised with nulls, which hides it.
			foreach( var c in costList.Where( c => !c.isInited ) )
			{
				c.Init( null, null, null, false );
			}

			// A limit of 0 or less means no trade limit; e.g. limit 5 with tradeCount 3 leaves 2,
			// which replaces exchangeLimitNum if it is lower.
			if( this.data.limit > 0 )
			{
				var reminNum = this.data.limit - this.data.tradeCount;
				if( reminNum < exchangeLimitNum )
				{
					exchangeLimitNum = reminNum;
				}
			}

			if( isExchangeShopType )
			{
				confirmMessage.text = Localization.Format( "SHOP_EXCHANGE_MULTI_COST_CONFIRM_FORMAT", data.name );	// 「強制ログイン演出セットB」をガシャチケット20枚と交換しますか？
				confirmTitle.text = Localization.Get( "SHOP_EXCHANGE_TITLE" );
			}
			else 
			{
				confirmMessage.text = Localization.Format( "SHOP_BUY_MULTI_COST_CONFIRM_FORMAT", data.name );			// 「強制ログイン演出セットB」をガシャチケット20枚と購入しますか？
				confirmTitle.text = Localization.Get( "SHOP_BUY_TITLE" );
			}

			SetContentsLabel();

			icon.Init( loaders, this.data.iconData, false );

			// The spinner appears only for exchange shops whose layout has a table. SetCount(0)
			// leaves number at 0, disables the yes button and shows zero units. On the other path
			// the slots keep the one-unit figure from CostViewer.Init.
			if( layout.table != null && isExchangeShopType )
			{
				layout.spiner.SetActive( true );
				SetCount( 0 );
				costList.ForEach( c => 
				{
					c.Reload( data.itemCount );	
				});
			}
			else if( layout.spiner != null )
			{
				layout.spiner.SetActive( false );
			}
			
		}

		protected virtual void SetContentsLabel(){}

		/// <summary>
		/// Repositions the table, stretches the background down to the bottom widget and recentres
		/// the table; e.g. bottom at y -200 with height 40 gives bgSize 240 + 80 = 320 and table y
		/// 160 - 80 = 80.
		/// </summary>
		internal void adjustMessagePos()
		{
			if( layout.table != null )
			{
				// リポジション
				layout.table.Reposition();
				
				// リポジションした位置にbgをあわせる
				int bgSize = -(int)( layout.bottom.transform.localPosition.y - layout.bottom.height ) + TABLEOFFSET;
				layout.bgSprite.height = bgSize;
				
				// 弾のいちをbgの中心にする
				layout.table.transform.localPosition = new Vector3( 0, layout.bgSprite.height / 2 - TABLEOFFSET, 0 );
			}
		}


		// これ以下は、スピナー関係の内容

		private void SetCount( float num )
		{
			// Positive steps clamp at exchangeLimitNum and negative steps at 0; a zero step only
			// refreshes the display.
			if( num > 0 )
			{
				number += num;
				if( number > exchangeLimitNum )
				{
					number = exchangeLimitNum;
				}
			}
			else if( num < 0 )
			{
				number += num;
				if( number < 0 )
				{
					number = 0;
				}
			}

			data.itemCount = (int)number;

			costList.ForEach( c => 
			{
				c.Reload( data.itemCount );	
			});

			layout.countLabel.text = data.itemCount.ToString();


			if( data.limit > 0 )
			{
				// Shows what stays after this trade, e.g. limit 10, tradeCount 3, itemCount 2
				// gives 5 of 10.
				layout.remainLabel.text = Localization.Format( "SHOP_REST_FRACTION2_FORMAT", data.limit - ( data.tradeCount + data.itemCount ), data.limit );
			}
			else
			{
				layout.remainLabel.text = string.Empty;
			}

			bool nextEnabled = data.itemCount > 0;
			if( layout.yesButton.isEnabled != nextEnabled )
			{
				layout.yesButton.isEnabled = nextEnabled;
			}
		}

		void OnEnable()
		{
			ResetPosition();
		}

		protected virtual void ResetPosition()
		{
			costTable.Reposition();
		}

		private void InitSpiner()
		{
			direction = 0;
			number = 0;
		}

		void Update()
		{
			if( direction != 0 )
			{
				// Speed ramps along layout.curve over layout.duration seconds up to maxspeed units
				// per second; with the defaults, 2 s into a hold gives 50 per second, about 0.83
				// per frame at 60 fps.
				float ratio = Mathf.Clamp01( ( Time.time - startTime ) / layout.duration );
				float diff = Mathf.Lerp( 0, layout.maxspeed, layout.curve.Evaluate( ratio ) );
				SetCount( diff * Time.deltaTime * direction );
			}
		}

		public void OnDownPlus()
		{
			startTime = Time.time;

			// UpDownが検知できず、number修正できないため...
			number = data.itemCount;
			direction = 1;
			// An immediate +1 makes a single tap raise the count by exactly one.
			SetCount( 1 );
		}

		public void OnDownMinus()
		{
			startTime = Time.time;

			// UpDownが検知できず、number修正できないため...
			number = data.itemCount;
			direction = -1;
			// Subtracting a tiny amount from a whole number makes the truncating cast drop it by
			// one: 5 becomes 4.999 and shows 4, while 0 clamps back to 0.
			SetCount( -0.001f );
		}

		public void OnUpPlus()
		{
			direction = 0;
		}

		public void OnUpMinus()
		{
			direction = 0;
		}


		[Serializable]
		private class LayoutInfo
		{
			[SerializeField] internal UITable table;

			[SerializeField] internal GameObject spiner;
			[SerializeField] internal UISprite bgSprite;
			[SerializeField] internal UILabel countLabel;
			[SerializeField] internal UILabel remainLabel;
			[SerializeField] internal UIWidget bottom;
			[SerializeField] internal float duration = 4;
			[SerializeField] internal float maxspeed = 100;
			[SerializeField] internal AnimationCurve curve = AnimationCurve.EaseInOut( 0, 0, 1, 1 );
			[SerializeField] internal Commons.LongTap yesButton;
		}


		/// <summary>
		/// Shows one currency's holdings before and after the trade; the after value is held minus
		/// itemCount times unit cost, e.g. 25 held, 10 each, 2 units gives 5.
		/// </summary>
		[Serializable]
		private class CostViewer
		{
			[SerializeField] private GameObject baseObject;
			[SerializeField] private ShopCurrency beforeOwn;
			[SerializeField] private ShopCurrency afterOwn;
			[SerializeField] private UILabel afterLabel;

			private bool _isInited;
			internal bool isInited { get{ return _isInited; } }

			private ShopData.LineupItem.TradeCost cost;
			private ShopData.ShopEventData.EventCurrency currency;

			internal void Reset()
			{
				cost = null;
				currency = null;
				_isInited = false;
			}

			internal void Init( ImageLoader imageLoader, ShopData.LineupItem.TradeCost cost, ShopData.ShopEventData.EventCurrency currency, bool isExchangeShopType )
			{
				// Marked inited even for null arguments, so IconInitPopup's slot search skips the
				// slot.
				_isInited = true;

				this.cost = cost;
				this.currency = currency;

				baseObject.SetActive( cost != null && currency != null );
				if( !baseObject.activeSelf )
				{
					return;
				}
				
				beforeOwn.SetIcon( imageLoader, currency.url );
				afterOwn.SetIcon( imageLoader, currency.url );

				if( isExchangeShopType )
				{
					afterLabel.text = Localization.Get( "SHOP_EXCHANGED_HAVE_COUNT" );
				}
				else
				{
					afterLabel.text = Localization.Get( "SHOP_BOUGHT_HAVE_COUNT" );
				}

				beforeOwn.num = currency.num;

				// Shows the after value for one unit until the spinner sets a count.
				Reload( 1 );
			}

			internal void Reload( int itemCount )
			{
				if( cost != null && currency != null )
				{
					afterOwn.num = currency.num - ( itemCount * cost.num );
				}
			}
		}
	}
}
