/*
 * Extends the generic lineup item for store-bought stone packs, reading product id, purchase
 * limit, end date, sale or new marker, bought count and ticket flag, then deriving sold-out state.
 * SetProduct later links it to a purchasable store product with the same store-specific id and
 * takes the price from that product.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using BonusData;

namespace ShopData
{
	///////////////////////////////////////////
	//魔法石カテゴリの1つの情報
	///////////////////////////////////////////
	public class StoneLineupItem : LineupItem
	{
		//プロダクトID
		public string product_id;

		//プロダクト
		public Product product;

		//購入トークン
		public bool is_ticket;

		//コンストラクタ
		public StoneLineupItem( Loaders loaders, IDictionary<string, object> data) : base(loaders, data, SHOPTYPE.COIN)
		{
			//データ解析 
			object ret;
			//商品ID
			if (data.TryGetValue("product_id", out ret))
			{
				this.product_id = ret.ToString();
			}
			//購入可能回数
			if (data.TryGetValue("limited_number", out ret))
			{
				this.limit = int.Parse(ret.ToString());
			}
			//購入終了時間
			if (data.TryGetValue("end_date", out ret))
			{
				// An empty end_date clears endtime; otherwise the date is wrapped in the
				// CMN_UNTIL_FORMAT text.
				this.endtime = (ret.ToString().Length > 0) ? Localization.Format("CMN_UNTIL_FORMAT", ret.ToString()) : string.Empty;
			}
			//sale_icon
			if (data.TryGetValue("sale_icon", out ret))
			{
				// sale_icon 1 marks a sale, 2 marks new, and any other value neither.
				this.isSale = this.isNew = false;
				int ret2 = int.Parse(ret.ToString());
				this.isSale = (ret2 == 1);
				this.isNew = (ret2 == 2);
			}
			//購入済み回数
			if (data.TryGetValue("num", out ret))
			{
				// tradeCount feeds the sold-out check below: with limit 3, a count of 3 or more is
				// sold out, and a limit of 0 never sells out.
				this.tradeCount = int.Parse(ret.ToString());
			}
			//購入トークン
			if (data.TryGetValue("is_ticket", out ret))
			{
				this.is_ticket = !(0 == int.Parse(ret.ToString()));
			}
			//売切か示す値をセット
			this.isSoldOut = (this.limit > 0 && !(this.limit > this.tradeCount)) ? true : false;
		}

		//ストアに商品が存在するかチェックして情報を更新する
		public void SetProduct()
		{
			//ストアのプロダクトからプロダクトIDが一致する購入可能なものを検索
			product = MonoSingleton<IapManager>.instance.GetAllProducts().FirstOrDefault(i => i.availableToPurchase && i.definition.storeSpecificId == product_id);
            if (product != null)
			{
				// The localized price is cast to int, dropping any fraction, e.g. 120.99 becomes
				// 120; with no matching product tradePrice keeps its existing value.
				this.tradePrice = (int)product.metadata.localizedPrice;
			}
        }
	}
}
