/*
 * Parses one trade history entry from a server dictionary on top of the base Item parse. Each key
 * is read only when present, and setflg and price go through int.Parse, so a non-numeric value
 * throws. Costs are built as TradeCost entries and sorted by their sort field.
 */
using System.Collections.Generic;
using System.Linq;
using BonusData;

namespace ShopData
{
	///////////////////////////////////////////
	//履歴情報
	///////////////////////////////////////////
	public class HistoryItem : Item
	{
		//入手アイテム数
		internal int index;

		//アイテム情報\数量
		internal string info;

		//消費欠片数（キャラ欠片交換限定）
		internal int price;

		//セット出現フラグ（キャラ欠片交換限定）
		internal int setflg;

		//入手日時
		internal string date;

		//最後尾フラグ（ワールドショップ限定）
		internal bool last;

		//消費コスト
		internal List<LineupItem.TradeCost> costs = new List<LineupItem.TradeCost>();

		//欠片アイコン表示
		internal string priceIconUrlFormat;

		public HistoryItem(int idx, Loaders loaders, IDictionary<string, object> history, string format)
			: base(loaders, history)
		{
			//入手アイテム数
			this.index = idx;	
			//データ解析
			object ret;
			//アイテム情報\数量
			if (history.TryGetValue("info", out ret))
			{
				this.info = ret.ToString();
			}
			//入手日時
			if (history.TryGetValue("tradetime", out ret))
			{
				this.date = ret.ToString();
			}
			if (history.TryGetValue("setflg", out ret))
			{
				this.setflg = int.Parse(ret.ToString());
			}
			if (history.TryGetValue("price", out ret))
			{
				this.price = int.Parse(ret.ToString());
			}
			this.priceIconUrlFormat = format;
			//消費コストの解析
			this.costs.Clear();
			{
				if (history.TryGetValue("costs", out ret))
				{
					// The list is ordered by sort, e.g. costs with sort 2 and 1 are stored as 1
					// then 2; a missing costs key leaves the list empty.
					this.costs.AddRange(from c in ret as object[] select new LineupItem.TradeCost(c as IDictionary<string, object>) into c orderby c.sort select c);
				}
			}
		}
	}
}
