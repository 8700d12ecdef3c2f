/*
 * Turns the server's dictionary payloads for the gacha screens into plain objects. These cover the
 * top list of gachas with their pull tables, the detail lists of prizes grouped by rarity, the
 * rate table and bonus messages. Each constructor reads known keys by TryGetValue and converts
 * them through ToString and int.Parse. A field stays at its default when its key is absent, while
 * a present but non-numeric value throws FormatException. Nested objects are built from nested
 * dictionaries and object arrays, and children receive values from their parent, so the order in
 * which a parent reads its keys matters.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

#region Gacha data

namespace GachaData
{
	public class Announce
	{
		public string nid = string.Empty;
		public AnnounceData.TYPE type;
		public string url = string.Empty;
		
		/// <summary>
		/// A null dictionary leaves every field at its default.
		/// </summary>
		public Announce(IDictionary<string, object> dic)
		{
			if (dic == null)
				return;
			
			object obj;
			if (dic.TryGetValue("nid", out obj))
				nid = obj.ToString();
			if (dic.TryGetValue("type", out obj))
				type = (AnnounceData.TYPE)(int.Parse(obj.ToString()));
			if (dic.TryGetValue("url", out obj))
				url = obj.ToString();
		}
	}

	public class AddBonus
	{
		/// <summary>
		/// The localized defaults are fetched at construction and replaced only when msgmain or
		/// msgsub is present.
		/// </summary>
		public string msgMain = Localization.Get("GACHA_GET_BONUS");
		public string msgSub = Localization.Get("GACHA_GET_NOTE");
		
		public List<BonusData.Item> items = new List<BonusData.Item>();
		
		public AddBonus(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object obj;
			
			// items must be an object array whose entries are item dictionaries.
			if (data.TryGetValue("items", out obj))
			{
				foreach (var o in obj as object[])
				{
					items.Add(new BonusData.Item(loaders, o as IDictionary<string, object>));
				}
			}
			if (data.TryGetValue("msgmain", out obj))
				msgMain = obj.ToString();
			if (data.TryGetValue("msgsub", out obj))
				msgSub = obj.ToString();
		}
	}
	
	public class BonusGacha
	{
		public string imgUrl;
		public string topTxt;
		public int rank;
		public int next;
		public string nextText;
		public string midTxt;
		public int prev;
		public int aftr;
		public string btmTxt;

		/// <summary>
		/// Filled from the boardinfo entry of a gacha. Numeric fields stay 0 and texts stay null
		/// when their keys are absent.
		/// </summary>
		public BonusGacha(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("imgurl", out obj))
				imgUrl = obj.ToString();
			if (data.TryGetValue("toptxt", out obj))
				topTxt = obj.ToString();
			if (data.TryGetValue("rank", out obj))
				rank = int.Parse(obj.ToString());
			if (data.TryGetValue("next", out obj))
				next = int.Parse(obj.ToString());
			if (data.TryGetValue("nexttxt", out obj))
				nextText = obj.ToString();
			if (data.TryGetValue("midtxt", out obj))
				midTxt = obj.ToString();
			if (data.TryGetValue("prev", out obj))
				prev = int.Parse(obj.ToString());
			if (data.TryGetValue("aftr", out obj))
				aftr = int.Parse(obj.ToString());
			if (data.TryGetValue("btmtxt", out obj))
				btmTxt = obj.ToString();
		}
	}
	
	public class SelectGacha
	{
		public int mid;
		public BonusData.ITEMCATEGORY category;
		public Dictionary<string, object> rawData;
		
		public SelectGacha(Dictionary<string, object> data)
		{
			// The whole dictionary is kept by reference alongside the two parsed fields.
			rawData = data;
			object obj;
			if (data.TryGetValue("category", out obj))
				category = (BonusData.ITEMCATEGORY)(int.Parse(obj.ToString())); 
			
			if (data.TryGetValue("mid", out obj))
				mid = int.Parse(obj.ToString());
		}
	}
	
	public class Gacha
	{
		public int id;
		public int gid;
		public string gname;
		public string end_time;
		public string img_url;
		public Announce announce;
		public bool enableRateBtn = false;
		public int stampId = 0;
		public bool isPreConfirm;
		public BonusGacha bonusGacha;
		public SelectGacha selectGacha;
		public bool directBanner;
		public bool isWebviewRate;
		public List<GachaTable> tables = new List<GachaTable>();
		public string coin_url_format = string.Empty;
		
		/// <summary>
		/// id is the caller's position for the entry, not a server value. A null dictionary returns
		/// before id is set, leaving it at 0.
		/// </summary>
		public Gacha(int id, IDictionary<string, object> dic)
		{
			if (dic == null)
				return;
			
			this.id = id;
			
			object obj;
			if (dic.TryGetValue("gid", out obj))
				gid = int.Parse(obj.ToString());
			if (dic.TryGetValue("gname", out obj))
				gname = obj.ToString();
			if (dic.TryGetValue("end_time", out obj))
				end_time = obj.ToString();
			if (dic.TryGetValue("announce", out obj) && obj != null)
				announce = new Announce(obj as IDictionary<string, object>);
			if (dic.TryGetValue("img_url", out obj))
				img_url = obj.ToString();
			// ratebtn counts any nonzero value as true, while preconfirm, webrate and directbanner
			// below need exactly 1.
			if (dic.TryGetValue("ratebtn", out obj))
				enableRateBtn = (int.Parse(obj.ToString()) != 0);
			if (dic.TryGetValue("stamp", out obj))
				stampId = int.Parse(obj.ToString());
			if (dic.TryGetValue("coin_url_format", out obj))
				coin_url_format = obj.ToString();
			if (dic.TryGetValue("preconfirm", out obj))
				isPreConfirm = (int.Parse(obj.ToString()) == 1);
			if (dic.TryGetValue("webrate", out obj))
				isWebviewRate = (int.Parse(obj.ToString()) == 1);
			
			// Tables are built after gid, gname and coin_url_format are read, because each table
			// copies them. Reading table_list earlier would hand the tables 0, null and an empty
			// format.
			if (dic.TryGetValue("table_list", out obj))
			{
				foreach(var o in obj as object[])
					tables.Add(new GachaTable(o as IDictionary<string, object>, gid, gname, coin_url_format, this));
			}
			
			if (dic.TryGetValue("boardinfo", out obj))
				bonusGacha = new BonusGacha(obj as IDictionary<string, object>);
			
			if (dic.TryGetValue("selgacha", out obj))
				selectGacha = new SelectGacha(obj as Dictionary<string, object>);
			
			if (dic.TryGetValue("directbanner", out obj))
				directBanner = (int.Parse(obj.ToString()) == 1);
		}
	}
	
	public class GachaTable
	{
		public int gid;
		public string gname;
		public GACHATYPE gachaType;
		public Gacha gacha;
		public int tid;
		public int count;
		public int step;
		public PAYTYPE payType;
		public PAYSUBTYPE paySubType;
		public int payId;
		public string payName;
		public bool isTicket;
		public bool isRepeat;
		public int priceNow;
		public int retryFlg;
		public int limitNum;
		public int have_num;
		public int diff_price;
		public string info_text = string.Empty;
		public string popup_text = string.Empty;
		public string payFormat = string.Empty;

		
		/// <summary>
		/// Not read from the dictionary, so it stays 1 unless set elsewhere.
		/// </summary>
		public int repeat = 1;
		
		public string payItemUrl
		{
			get
			{
				// Fills the {0} slot of payFormat with the cost id for item costs, coin for coins,
				// and gran for every other pay type. Example: a format of {0}_icon with an item
				// cost id of 12 yields 12_icon; an empty format yields an empty string.
				return string.Format(payFormat, payType == PAYTYPE.ITEM ? payId.ToString() : payType == PAYTYPE.COIN ? "coin" : "gran");
			}
		}
		

		
		public GachaTable(IDictionary<string, object> dic, int gid, string gname, string payFormat, Gacha gacha)
		{
			this.gid = gid;
			this.gname = gname;
			this.payFormat = payFormat;
			// Back reference to the owning gacha, set before any key is read.
			this.gacha = gacha;
			object obj;
			if (dic.TryGetValue("gacha_type", out obj))
				gachaType = (GACHATYPE)(int.Parse(obj.ToString()));
			if (dic.TryGetValue("tid", out obj))
				tid = int.Parse(obj.ToString());
			// num becomes count, and cost_num below becomes priceNow.
			if (dic.TryGetValue("num", out obj))
				count = int.Parse(obj.ToString());
			if (dic.TryGetValue("step", out obj))
				step = int.Parse(obj.ToString());
			if (dic.TryGetValue("cost_category", out obj))
				payType = (PAYTYPE)(int.Parse(obj.ToString()));
			if (dic.TryGetValue("cost_sub_category", out obj))
				paySubType = (PAYSUBTYPE)(int.Parse(obj.ToString()));
			if (dic.TryGetValue("cost_id", out obj))
				payId = int.Parse(obj.ToString());
			if (dic.TryGetValue("cost_name", out obj))
				payName = obj.ToString();
			if (dic.TryGetValue("cost_num", out obj))
				priceNow = int.Parse(obj.ToString());
			if (dic.TryGetValue("retry_flg", out obj))
				retryFlg = int.Parse(obj.ToString());
			if (dic.TryGetValue("limit_num", out obj))
				limitNum = int.Parse(obj.ToString());
			if (dic.TryGetValue("info_text", out obj))
				info_text = obj.ToString();
			if (dic.TryGetValue("have_num", out obj))
				have_num = int.Parse(obj.ToString());
			if (dic.TryGetValue("diff_price", out obj))
				diff_price = int.Parse(obj.ToString());
			if (dic.TryGetValue("popup_text", out obj))
				popup_text = obj.ToString();
			if (dic.TryGetValue("is_ticket", out obj))
				isTicket = (int.Parse(obj.ToString()) == 1);
			if (dic.TryGetValue("is_repeat", out obj))
				isRepeat = (int.Parse(obj.ToString()) == 1);
		}
	}
}

#endregion

#region Gacha top

namespace GachaData
{
	internal class GachaTopData
	{
		internal List<Gacha> gachaList = new List<Gacha>();
		
		internal int bgTextureId = 13;
		
		internal int defaultId;

		internal int collaboId;
		
		internal GachaTopData(IDictionary<string, object> data)
		{
			object obj;
			
			if (data.TryGetValue("gacha_list", out obj))
			{
				// Gacha ids are 1-based positions in gacha_list, so the first entry gets 1.
				int index = 1;
				foreach (var o in obj as object[])
				{
					gachaList.Add(new Gacha(index, o as IDictionary<string, object>));
					
					++index;
				}
			}
			
			if (data.TryGetValue("collabo", out obj))
				collaboId = int.Parse(obj.ToString());
			
			// bgTextureId keeps its initial value when bgid is absent; defaultId is not set by
			// this constructor.
			if (data.TryGetValue("bgid", out obj))
				bgTextureId = int.Parse(obj.ToString());

		}
	}
}

#endregion

#region Gacha detail

namespace GachaData
{
	internal class GachaItemData : BonusData.Item
	{
		internal IconMark mark;
		
		internal bool isSelected;
		
		internal GachaItemData (BonusData.Loaders loaders, int rare, IDictionary<string, object> dic) : base(loaders, dic)
		{
			object obj;
			if (dic.TryGetValue("mark", out obj))
				mark = (IconMark)(int.Parse(obj.ToString()));
			// The rarity passed by the caller replaces whatever the base constructor set, so every
			// item takes its group's rarity.
			this.rarity = rare;
			
		}
	}
	
	internal class GachaDetailRare
	{
		internal int rare;
		internal List<GachaItemData> dataList = new List<GachaItemData>();
		
		/// <summary>
		/// One display row of items sharing a rarity; the items are converted and stored in
		/// dataList immediately.
		/// </summary>
		internal GachaDetailRare(BonusData.Loaders loaders, int rare, IEnumerable<object> items)
		{
			this.rare = rare;
			dataList.Clear();
			dataList.AddRange(items.Select(item => 
			                               {
				return new GachaItemData(loaders, rare, item as IDictionary<string, object>);
			}
			                               ));
		}

		/// <summary>
		/// Reads one rarity group: its rarity number and its cards. Without a cards key the result
		/// is empty. Otherwise, outside select mode, a row with no items carrying the rarity comes
		/// first, followed by the cards split into rows by Chunk(5). With the standard Chunk, 12
		/// cards give rows of 5, 5 and 2, so 4 rows in normal mode and 3 in select mode.
		/// </summary>
		internal static List<GachaDetailRare> GetChunkList(BonusData.Loaders loaders,
		                                                   IDictionary<string, object> dic, bool isSelect)
		{
			var chunkList = new List<GachaDetailRare>();

			var rarity = 0;
			
			object obj;
			if (dic.TryGetValue("rarity", out obj))
				rarity = int.Parse(obj.ToString());

            if (dic.TryGetValue("cards", out obj))
            {
                chunkList.Clear();
                if (!isSelect)
                    chunkList.Add(new GachaDetailRare(loaders, rarity, Enumerable.Empty<object>()));
                chunkList.AddRange((obj as object[]).Chunk(5).
                    Select(chunk =>
                           {
                               return new GachaDetailRare(loaders, rarity, chunk);
                           }));
            }

		    return chunkList;
		}
	}
}

#endregion

#region GachaRating

namespace GachaData
{
	public class RateData
	{
		public bool up;
		public string rate = string.Empty;
		
		public RateData(IDictionary<string, object> data)
		{
			object obj;
			// rate is kept as the server's text, not parsed as a number.
			if (data.TryGetValue("rate", out obj))
				rate = obj.ToString();
			if(data.TryGetValue("up", out obj))
				up = (int.Parse(obj.ToString()) == 1);
		}
	}

	public class GachaRatingData
	{
		public string msg;
		public string caution;
		public List<RateData> rates = new List<RateData>();
		
		public GachaRatingData(){}
		
		/// <summary>
		/// Appends to rates, so calling it twice keeps both sets.
		/// </summary>
		public void Init(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("msg", out obj))
				msg = obj.ToString();
			if (data.TryGetValue("caution", out obj))
				caution = obj.ToString();
			if(data.TryGetValue("rates", out obj))
			{
				foreach (var o in obj as object[])
					rates.Add(new RateData(o as IDictionary<string, object>));
			}
		}
	}
}

#endregion

#region Gacha Detail

namespace GachaData
{
	internal class GachaDetailData
	{
		internal int gid;

		internal QuestData.BannerData banner;

		internal DetailMode mode;

		internal GachaItemData selected;

		internal string caution;

		internal List<GachaDetailRare> rares = new List<GachaDetailRare>();

		internal bool directBanner;

		/// <summary>
		/// Created up front so rating is never null, even when rate_info is absent; Init only fills
		/// it.
		/// </summary>
		internal GachaRatingData rating = new GachaRatingData();
		
		internal GachaDetailData(BonusData.Loaders loaders, IDictionary<string, object> dic)
		{
			object obj;
			if (dic.TryGetValue("gid", out obj))
				gid = int.Parse(obj.ToString());
			// mode is read before card_list because the select flag passed to each group depends
			// on it.
			if (dic.TryGetValue("mode", out obj))
				mode = (DetailMode)(int.Parse(obj.ToString()));
			if (dic.TryGetValue("banner", out obj))
				banner = new QuestData.BannerData(obj as Dictionary<string, object>);
			if (dic.TryGetValue("card_list", out obj))
			{
			    // Each card_list entry is one rarity group. Their rows are concatenated lazily in
			    // server order and materialized once by ToList.
			    IEnumerable<GachaDetailRare> rarityCards = rares.AsEnumerable();
			    foreach (var o in obj as object[])
			    {
			        rarityCards = rarityCards.Concat(
			            GachaDetailRare.GetChunkList(loaders, o as IDictionary<string, object>, mode == DetailMode.Select));
			    }
                rares = rarityCards.ToList();
            }

		    if (dic.TryGetValue("directbanner", out obj))
				directBanner = (int.Parse(obj.ToString()) == 1);
			
			if(dic.TryGetValue("rate_info", out obj))
				rating.Init(obj as IDictionary<string, object>);
			
			if (dic.TryGetValue("selected", out obj))
			{
				// The selected item is built with a fixed rarity argument, which overrides any
				// rarity in its dictionary.
				selected = new GachaItemData(loaders, 60, obj as IDictionary<string, object>);
			}
			
			if (dic.TryGetValue("caution", out obj))
				caution = obj.ToString();
		}
	}
}
#endregion

#region Gacaha base

namespace GachaData
{
	internal class BootParam
	{
		internal int defaultId;
		
		/// <summary>
		/// defaultId is 0 when no id is given.
		/// </summary>
		internal BootParam(int id = 0){ defaultId = id;}
	}
	
}

#endregion
