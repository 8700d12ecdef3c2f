/*
 * Holds one shop lineup entry parsed from a server dictionary, with its bundled items and trade
 * costs. Every key is optional; numbers are parsed from their text, and absent keys leave
 * defaults. Sold-out state, sale and new flags, a localized end time and a default price name for
 * the shop type are derived in the constructor, while ResetIconUrl fills a missing price icon
 * later. itemCount is never parsed; the confirm popup writes the chosen quantity into it.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ShopData
{
	public class LineupItem
	{
		/// <summary>
		/// Trade costs in ascending sort order.
		/// </summary>
		internal List<ShopData.LineupItem.TradeCost> costs = new List<ShopData.LineupItem.TradeCost>();
		public string shopId;

		public int setflg;

		public BonusData.ITEMCATEGORY tradeType;

		public int tradePrice;

		public int tradeId;

		public string name;

		public string info;

		/// <summary>
		/// A limit of 0 or less means no purchase cap, both here for isSoldOut and in the confirm
		/// popup.
		/// </summary>
		public int limit;

		public int tradeCount;

		public List<ShopData.LineupItem.ItemInfo> itemList;

		public BonusData.Item iconData;

		public bool isSale;

		public bool isNew;

		public bool isSoldOut;

		public string endtime = string.Empty;

		public string priceName = string.Empty;

		public string priceIconUrl = string.Empty;

		public int evid;

		public int itemCount;

		public LineupItem()
		{
			this.itemList = new List<ShopData.LineupItem.ItemInfo>();
		}

		public LineupItem(BonusData.Loaders loaders, IDictionary<string, object> data, SHOPTYPE shopType)
		{
			this.itemList = new List<ShopData.LineupItem.ItemInfo>();
			object obj;
			if (data.TryGetValue("shop_id", out obj))
			{
				this.shopId = obj.ToString();
			}
			if (data.TryGetValue("icondata", out obj))
			{
				this.iconData = new BonusData.Item(loaders, obj as IDictionary<string, object>);
				// Item-category icons also queue their illustration bundle, named item_illust/
				// plus the item's mid.
				if (this.iconData.category == BonusData.ITEMCATEGORY.ITEM)
				{
					loaders.loader.Add(string.Format("item_illust/{0}", this.iconData.mid));
				}
			}
			if (data.TryGetValue("setflg", out obj))
			{
				this.setflg = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("trade_type", out obj))
			{
				this.tradeType = (BonusData.ITEMCATEGORY)int.Parse(obj.ToString());
			}
			if (data.TryGetValue("trade_price", out obj))
			{
				this.tradePrice = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("trade_id", out obj))
			{
				this.tradeId = int.Parse(obj.ToString());
			}
			this.costs.Clear();
			if (data.TryGetValue("costs", out obj))
			{
				// OrderBy keeps the server order among costs with equal sort values.
				this.costs.AddRange((from c in (obj as object[])
				                     select new ShopData.LineupItem.TradeCost(c as IDictionary<string, object>)).OrderBy((ShopData.LineupItem.TradeCost c) => c.sort));
			}
			if (data.TryGetValue("name", out obj))
			{
				this.name = obj.ToString();
			}
			if (data.TryGetValue("info", out obj))
			{
				this.info = obj.ToString();
			}
			if (data.TryGetValue("limit", out obj))
			{
				this.limit = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("endtime", out obj))
			{
				// An empty endtime stays empty; any other text is wrapped in the localized
				// CMN_UNTIL_FORMAT.
				this.endtime = ((obj.ToString().Length <= 0) ? string.Empty : Localization.Format("CMN_UNTIL_FORMAT", new object[]
				{
					obj.ToString()
				}));
			}
			if (data.TryGetValue("saleicon", out obj))
			{
				this.isSale = (this.isNew = false);
				// 1 marks a sale, 2 marks new, and any other value marks neither.
				int saleIcon = int.Parse(obj.ToString());
				this.isSale = (saleIcon == 1);
				this.isNew = (saleIcon == 2);
			}
			if (data.TryGetValue("trade_count", out obj))
			{
				this.tradeCount = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("event_price_name", out obj))
			{
				this.priceName = obj.ToString();
			}
			if (data.TryGetValue("event_price_icon", out obj))
			{
				this.priceIconUrl = obj.ToString();
			}
			if (data.TryGetValue("evid", out obj))
			{
				this.evid = int.Parse(obj.ToString());
			}
			// Limit 3 with tradeCount 3 is sold out; a limit of 0 never is.
			this.isSoldOut = (this.limit > 0 && this.limit <= this.tradeCount);
			object itemListValue;
			if (data.TryGetValue("itemlist", out itemListValue))
			{
				object[] itemArray = itemListValue as object[];
				for (int i = 0; i < itemArray.Length; i++)
				{
					IDictionary<string, object> itemData = (IDictionary<string, object>)itemArray[i];
					this.itemList.Add(new ShopData.LineupItem.ItemInfo(loaders, itemData));
				}
			}
			// A price name from event_price_name wins; otherwise it comes from the shop type, and
			// types not listed leave it empty.
			if (string.IsNullOrEmpty(this.priceName))
			{
				switch (shopType)
				{
				case SHOPTYPE.ITEM:
				case SHOPTYPE.PACK:
	            case SHOPTYPE.DARKNESS:
	                priceName = Localization.Get("CMN_COIN");
	                break;
	            case SHOPTYPE.GEM:
					this.priceName = Localization.Get("CMN_DRAGON_SOUL");
					break;
				case SHOPTYPE.MAGIC_ORE:
					this.priceName = Localization.Get("CMN_MAGIC_RAW_STONE");
					break;
				case SHOPTYPE.MEDAL:
					this.priceName = Localization.Get("CMN_MEDAL");
					break;
				case SHOPTYPE.PIECE:
					this.priceName = Localization.Get("CMN_PIECE");
					break;
				}
			}
		}

		/// <summary>
		/// Does nothing when an icon URL is already set. Otherwise the format gets the tradeId, or
		/// coin or gran for those trade types: format icons/{0}.png with tradeId 12 gives
		/// icons/12.png.
		/// </summary>
		public void ResetIconUrl(string format)
		{
			if (! string.IsNullOrEmpty(this.priceIconUrl) )
			{
	            return;
			}
			string iconName = this.tradeId.ToString();
			if (this.tradeType == BonusData.ITEMCATEGORY.COIN)
			{
				iconName = "coin";
			}
			else if (this.tradeType == BonusData.ITEMCATEGORY.GRAN)
			{
				iconName = "gran";
			}
			this.priceIconUrl = string.Format(format, iconName);
		}
		/// <summary>
		/// Keys are cost mids and values are counts, both as text; two costs with the same mid
		/// would make Add throw.
		/// </summary>
		internal Dictionary<string,string> GetCostDictToRequestProtocol()
		{
			var dict = new Dictionary<string, string>();

			foreach(var item in this.costs) {
				dict.Add(item.mid.ToString(), item.num.ToString());
			}
			return dict;
		}

		public class ItemInfo : BonusData.Item
		{
			public int own;

			/// <summary>
			/// Adds the owned count, read from own, on top of the base item fields.
			/// </summary>
			public ItemInfo(BonusData.Loaders loaders, IDictionary<string, object> data) : base(loaders, data)
			{
				object obj;
				if (data.TryGetValue("own", out obj))
				{
					this.own = int.Parse(obj.ToString());
				}
			}
		}

		internal class TradeCost
		{
			internal BonusData.ITEMCATEGORY category;

			internal long mid;

			internal int num;

			internal int sort;

			internal TradeCost(IDictionary<string, object> data)
			{
				object obj;
				if (data.TryGetValue("category", out obj))
				{
					this.category = (BonusData.ITEMCATEGORY)int.Parse(obj.ToString());
				}
				if (data.TryGetValue("mid", out obj))
				{
					this.mid = long.Parse(obj.ToString());
				}
				if (data.TryGetValue("num", out obj))
				{
					this.num = int.Parse(obj.ToString());
				}
				if (data.TryGetValue("sort", out obj))
				{
					this.sort = int.Parse(obj.ToString());
				}
			}
		}
	}
}
