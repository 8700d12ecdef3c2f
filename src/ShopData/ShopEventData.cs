/*
 * Holds the event shop's background id, banner list and currency list built from the shop
 * response, and queues every banner and currency icon url on the ImageLoader it is given as
 * entries are parsed. RenewCurrencyData rebuilds only the currency list and is reused after each
 * trade. It formats icon urls with icon_url_format, so the constructor reads that key before
 * parsing currencies.
 */
using System.Collections.Generic;

namespace ShopData
{
	public class ShopEventData
	{
        ///////////////////////////////////////////
        // Model
        ///////////////////////////////////////////
        //背景画像のid
        public string bgid;

        //通貨（交換素材）表示用データ
        public List<ShopEventData.EventCurrency> currency = new List<EventCurrency>();

        //ヘッダー画像用データ
        public List<ShopEventData.EventBanner> eventBanners = new List<EventBanner>();
        
        //画像ロード用
        private ImageLoader loader;

        /// <summary>
        /// Defaults to "{0}", so without icon_url_format a currency url is just its mid, e.g. mid
        /// 105 gives "105".
        /// </summary>
        private string format = "{0}";


        ///////////////////////////////////////////
        // Model (public)
        ///////////////////////////////////////////
        public ShopEventData(ImageLoader loader, IDictionary<string, object> data)
        {
            this.loader = loader;
            //背景用bgidの取得
            object ret;
			if (data.TryGetValue("bgid", out ret))
			{
				this.bgid = ret.ToString();
			}

			if (data.TryGetValue("icon_url_format", out ret))
			{
				this.format = ret.ToString();
			}

			//ヘッダー画像用
			this.eventBanners.Clear();
			{
				if (data.TryGetValue("banners", out ret))
				{
					foreach (object obj in (ret as object[]))
					{
						this.eventBanners.Add(new ShopEventData.EventBanner(loader, obj as IDictionary<string, object>));
					}
				}
			}

            //通貨のアイコンと所持数
			RenewCurrencyData(data);
        }

		public void RenewCurrencyData(IDictionary<string, object> data)
		{
			// The list is cleared first, so a response without currency leaves it empty rather
			// than holding old entries.
			this.currency.Clear();
			{
                object ret;
				if (data.TryGetValue("currency", out ret))
				{
					foreach (object obj in (ret as object[]))
					{
						this.currency.Add(new ShopEventData.EventCurrency(this.loader, this.format, obj as IDictionary<string, object>));
					}
				}
			}
		}


        ///////////////////////////////////////////
        // inner class (public)
        ///////////////////////////////////////////
        public class EventCurrency
        {
            public int mid;
            public int num;
            public string url;

            public EventCurrency(ImageLoader loader, string format, IDictionary<string, object> data)
            {
                object obj;
                if (data.TryGetValue("mid", out obj))
                {
                    this.mid = int.Parse(obj.ToString());
                    // The url is built and queued only when mid is present, e.g. format
                    // "icon/{0}.png" with mid 7 gives "icon/7.png".
                    this.url = string.Format(format, mid);
                    loader.Add(this.url);
                }

                if (data.TryGetValue("num", out obj))
                {
                    this.num = int.Parse(obj.ToString());
                }
            }
        }

        public class EventBanner
        {
			public string url; 
			public long endtime;
            public int evid;
		    
            public EventBanner(ImageLoader loader, IDictionary<string, object> data)
            {
                object obj;
			    if (data.TryGetValue("evid", out obj))
			    {
				    evid = int.Parse(obj.ToString());
			    }

			    if (data.TryGetValue("endtime", out obj))
			    {
				    // A Unix time read by ShopEventBannerPrefab; it stays 0 when absent, and the
				    // prefab then shows no remaining time.
				    endtime = long.Parse(obj.ToString());
			    }

				if (data.TryGetValue("url", out obj))
			    {
				    url = obj.ToString();
				    // Banner urls are queued during parsing so the image loader's later Load
				    // fetches them.
				    loader.Add(url);
			    }
            }
        }
    }
}
