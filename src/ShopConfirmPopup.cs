/*
 * Drives a shop confirmation dialog. IconInitPopup fills it from one lineup item and the player's
 * currency, and the Yes, No and Cancel handlers forward to callbacks that the owning shop sets
 * beforehand. In exchange shops whose layout has a count table, a plus/minus spinner picks a
 * quantity. The button-down handlers set a direction, Update ramps the rate of change along a
 * curve while a button is held, and SetCount clamps the count between zero and maxItem. The chosen
 * count is written into the lineup item itself, so the accept callback receives it.
 */
using UnityEngine;
using ShopData;

public class ShopConfirmPopup : MonoBehaviour
{
	public delegate void OnAcceptCallback(ShopData.LineupItem lineupItem);

	public delegate void OnClickCallback();

	[System.Serializable]
	public class LayoutInfo
	{
		public UITable table;
		public GameObject spiner;
		public UISprite bgSprite;
		public UILabel countLabel;
		public UILabel remainLabel;
		public UIWidget bottom;
		
		public Commons.LongTap yesButton;
		public float duration = 4f;
		public float maxspeed = 100f;
		public AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	}

	/// <summary>
	/// Vertical margin added below the bottom widget when sizing the background, and subtracted
	/// again when placing the table.
	/// </summary>
	private static int TABLEOFFSET = 80;

	public ShopConfirmPopup.OnAcceptCallback onClickYes;

	public ShopConfirmPopup.OnClickCallback onClickNo;

	public ShopConfirmPopup.OnClickCallback onClickCancel;

	[SerializeField]
	protected UILabel confirmTitle;

	[SerializeField]
	protected UITexture priceIconTexture;

	[SerializeField]
	protected UILabel confirmMessage;

	[SerializeField]
	protected UITable messageAdjust;

	[SerializeField]
	protected MultiTypeIcon icon;

	[SerializeField]
	protected ShopCurrency beforeOwn;

	[SerializeField]
	protected ShopCurrency afterOwn;

	[SerializeField]
	protected UILabel afterLabel;

	[SerializeField]
	private ShopConfirmPopup.LayoutInfo layout;

	private long mid;

	protected ShopData.LineupItem _lineupItem;

	protected int itemCount;

	protected int direction;

	protected float startTime;

	protected int currency;

	protected int maxItem;

	/// <summary>
	/// Fractional running count whose truncated value is itemCount, so small per-frame steps build
	/// up until they cross a whole number.
	/// </summary>
	protected float number;

	protected bool exchange;

	public ShopData.LineupItem lineupItem
	{
		get
		{
			return this._lineupItem;
		}
	}

	public void OnClickCancel()
	{
		if (this.onClickCancel != null)
		{
			this.onClickCancel();
		}
	}

	public virtual void OnClickYes()
	{
		if (this.onClickYes != null)
		{
			this.onClickYes(this._lineupItem);
		}
	}

	public void OnClickNo()
	{
		if (this.onClickNo != null)
		{
			this.onClickNo();
		}
	}

	public void IconInitPopup(BonusData.Loaders loaders, ImageLoader imageLoader, ShopData.SHOPTYPE shopType, ShopData.LineupItem data, int cur)
	{
		this._lineupItem = data;
		this.currency = cur;
		this._lineupItem.itemCount = 0;
		this.itemCount = 0;
		this.direction = 0;
		this.number = 0f;
		// Affordable count capped by the remaining limit. Currency 1000 at price 300 gives 3; with
		// limit 5 and tradeCount 4 only 1 remains, so maxItem becomes 1. A price of zero or less
		// gives 0.
		this.maxItem = ((this._lineupItem.tradePrice <= 0) ? 0 : (this.currency / this._lineupItem.tradePrice));
		if (this._lineupItem.limit > 0)
		{
			int num = this._lineupItem.limit - this._lineupItem.tradeCount;
			if (num < this.maxItem)
			{
				this.maxItem = num;
			}
		}
		string empty = string.Empty;
		this.exchange = !ShopData.Utility.isPurchaseType(shopType);
		if (this.exchange)
		{
			empty = "SHOP_EXCHANGE_CONFIRM_FORMAT";
			this.confirmTitle.text = Localization.Get("SHOP_EXCHANGE_TITLE");
			this.afterLabel.text = Localization.Get("SHOP_EXCHANGED_HAVE_COUNT");
		}
		else
		{
			empty = "SHOP_BUY_CONFIRM_FORMAT";
			this.confirmTitle.text = Localization.Get("SHOP_BUY_TITLE");
			this.afterLabel.text = Localization.Get("SHOP_BOUGHT_HAVE_COUNT");
		}
		this.confirmMessage.text = Localization.Format(empty, new object[]
		{
			data.priceName,
			data.tradePrice,
			System.Environment.NewLine,
			data.name
		});
		imageLoader.LoadTexture(this.priceIconTexture, data.priceIconUrl, false);
		this.beforeOwn.SetIcon(imageLoader, data.priceIconUrl);
		this.afterOwn.SetIcon(imageLoader, data.priceIconUrl);
		this.SetContentsLabel();
        
		icon.Init(loaders, _lineupItem.iconData, false);
		// The spinner starts at one item, or at zero when none is affordable, which also disables
		// Yes. Without it itemCount stays 0 and the after-balance shows the cost of a single item.
		if (this.layout.table != null && this.exchange)
		{
			this.layout.spiner.SetActive(true);
			this.SetCount(1f);
		}
		else
		{
			if (this.layout.spiner != null)
			{
				this.layout.spiner.SetActive(false);
			}
			this.beforeOwn.num = this.currency;
			this.afterOwn.num = this.currency - this._lineupItem.tradePrice;
		}
	}

	protected virtual void SetContentsLabel()
	{
	}

	public void adjustMessagePos()
	{
		this.messageAdjust.Reposition();
		if (this.layout.table != null)
		{
			this.layout.table.Reposition();
			// The background reaches down to the bottom edge of the bottom widget plus the margin.
			// A bottom widget at y -300 with height 40 gives 340 + 80 = 420, and the table is then
			// placed at 420/2 - 80 = 130.
			int num = -(int)(this.layout.bottom.transform.localPosition.y - (float)this.layout.bottom.height) + ShopConfirmPopup.TABLEOFFSET;
			this.layout.bgSprite.height = num;
			this.layout.table.transform.localPosition = new Vector3(0f, (float)((int)((float)this.layout.bgSprite.height * 0.5f) - ShopConfirmPopup.TABLEOFFSET), 0f);
		}
	}

	/// <summary>
	/// Clamps to maxItem only when increasing and to 0 only when decreasing. It then refreshes the
	/// count label, both balances and the remaining-limit text, and enables Yes only for a count
	/// above zero.
	/// </summary>
	private void SetCount(float num)
	{
		if (num > 0f)
		{
			this.number += num;
			if (this.number > (float)this.maxItem)
			{
				this.number = (float)this.maxItem;
			}
		}
		else if (num < 0f)
		{
			this.number += num;
			if (this.number < 0f)
			{
				this.number = 0f;
			}
		}
		this.itemCount = (int)this.number;
		this._lineupItem.itemCount = this.itemCount;
		this.layout.countLabel.text = this.itemCount.ToString();
		this.beforeOwn.num = this.currency;
		this.afterOwn.num = this.currency - this.itemCount * this._lineupItem.tradePrice;
		if (this._lineupItem.limit > 0)
		{
			this.layout.remainLabel.text = Localization.Format("SHOP_REST_FRACTION2_FORMAT", new object[]
			{
				this._lineupItem.limit - (this._lineupItem.tradeCount + this.itemCount),
				this._lineupItem.limit
			});
		}
		else
		{
			this.layout.remainLabel.text = string.Empty;
		}
		bool flag = this.itemCount > 0;
		if (this.layout.yesButton.isEnabled != flag)
		{
			this.layout.yesButton.isEnabled = flag;
		}
	}

	private void Update()
	{
		if (this.direction != 0)
		{
			// With the default curve, duration 4 and maxspeed 100, holding for 2 s gives t = 0.5
			// and a rate of 50 items per second, about 0.83 per frame at 60 fps.
			float t = Mathf.Clamp01((Time.time - this.startTime) / this.layout.duration);
			float num = Mathf.Lerp(0f, this.layout.maxspeed, this.layout.curve.Evaluate(t));
			this.SetCount(num * Time.deltaTime * (float)this.direction);
		}
	}

	public void OnDownPlus()
	{
		this.startTime = Time.time;
		this.number = this.itemCount;
		this.direction = 1;
		this.SetCount(1f);
	}

	public void OnUpPlus()
	{
		this.direction = 0;
	}

	public void OnDownMinus()
	{
		this.startTime = Time.time;
		this.number = this.itemCount;
		this.direction = -1;
		// A tiny negative step removes a whole item at once: 3 becomes 2.999, which truncates to
		// 2.
		this.SetCount(-0.001f);
	}

	public void OnUpMinus()
	{
		this.direction = 0;
	}
}
