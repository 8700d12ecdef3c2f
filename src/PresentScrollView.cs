/*
 * Lists presents in a scrolling panel and handles receiving and selling them, with panelMode
 * choosing receive, history or another mode. Every request made here answers into OnResponseIndex.
 * It rebuilds itemsOrg from the receiveName array, reads limit-over entries, counts and options,
 * and then calls executeSort, which sorts and filters itemsOrg into the visible items list.
 * RendererItemPanel then creates row objects bound to items. The sort settings, the sell mode and
 * the selection counters sellCount and sellTotalGran are shared state: sell mode hides items
 * without a price, and the items picked in it go back through RequestSell.
 */
using System.Collections.Generic;
using System.Linq;
using ProtocolService;
using UnityEngine;

public class PresentScrollView : MonoBehaviour
{
	[SerializeField] UIScrollView view;
	[SerializeField] UIScrollContent viewContent;
	[SerializeField] UIScrollBar scrollBar;
	[SerializeField] UILabel totalLabel;
	[SerializeField] GameObject itemPrefab;
	[SerializeField] Present processRoot;
	[SerializeField] string protocolUrl;
	[SerializeField] string receiveName;
	[SerializeField] PresentItem.MODE panelMode;
	[SerializeField] GameObject commonPanel;
	[SerializeField] UILabel labelSortFilter;
	[SerializeField] NoticeNumPrefab selfNum;
	[SerializeField] NoticeNumPrefab otherNum;
	[SerializeField]
	int numCacheItem = 12;

	public delegate void OnClickPackOpen (PresentData.Item item);
	public OnClickPackOpen onClickPackOpen;

	/// <summary>
	/// Rows index into items, which is the sorted and filtered view of itemsOrg, while itemsOrg
	/// holds every entry from the last response along with its selected flag.
	/// </summary>
	List<PresentData.Item> items = new List<PresentData.Item>();
	List<PresentData.Item> itemsOrg = new List<PresentData.Item>();
	List<PresentData.ItemLimitOver> limitOverItems = new List<PresentData.ItemLimitOver>();
	PresentData.ItemFilter itemFilter = new PresentData.ItemFilter();

	/// <summary>
	/// Scroll bar value saved before a request so RendererItemPanel can restore it once the list is
	/// rebuilt; 0 means call ResetPosition instead.
	/// </summary>
	float currentPosition;

	BonusData.Loaders _loaders;
	/// <summary>
	/// Fetched from processRoot on first use and cached after that.
	/// </summary>
	BonusData.Loaders loaders
	{
		get
		{
			if (_loaders == null)
			{
				_loaders = processRoot.GetLoaders();
			}
			return _loaders;
		}
	}

	[SerializeField] PresentSortMenu _sortMenu;
	[SerializeField] PresentSortMenu.TYPE _sortType;
	[SerializeField] PresentOrderType.ORDER _sortOrder;
	[SerializeField] PresentFilterType.FILTER _sortFilter;

	public PresentSortMenu.TYPE SortType
	{
		get { return _sortType; }
		private set { _sortType = value;}
	}

	public PresentOrderType.ORDER SortOrder
	{
		get { return _sortOrder; }
		private set { _sortOrder = value;}
	}

	public PresentFilterType.FILTER SortFilter
	{
		get { return _sortFilter; }
		private set { _sortFilter = value;}
	}

	[SerializeField]
	PresentScrollView.ChangeSellModeButtonUI changeSellModeButtonUI;
	[System.Serializable]
	public class ChangeSellModeButtonUI
	{
		public UISprite sprite;
		public UILabel label;
	}

	[SerializeField]
	GameObject recvFooter;
	[SerializeField]
	GameObject sellFooter;
	[SerializeField]
	UILabel selCountLabel;
	[SerializeField]
	UILabel totalGranLabel;
	[SerializeField]
	PresentSellPopup sellPopup;
	[SerializeField]
	UITable naviTable;
	[SerializeField]
	UILabel sellNaviLabel;

	bool isSellMode;
	int sellTotalGran;
	int sellCount;

	public int ItemCount { get { return items.Count; } }

	void OnEnable()
	{
	}

	/// <summary>
	/// Rows read items as it stands, so any sorting and filtering must happen before this call.
	/// </summary>
	public void RendererItemPanel()
	{
		processRoot.SetActive(this);
		// History mode hides commonPanel and uses a taller clip region and scroll bar: 740 and 700
		// instead of 620 and 580.
		commonPanel.gameObject.SetActive(panelMode != PresentItem.MODE.HISTORY);

		view.restrictWithinPanel = true;
		view.disableDragIfFits = true;

		if(panelMode == PresentItem.MODE.HISTORY)
		{
			view.GetComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 520f, 740f);
			scrollBar.GetComponent<UISprite>().height = 700;
		}
		else
		{
			view.GetComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 520f, 620f);
			scrollBar.GetComponent<UISprite>().height = 580;
			// Outside history mode the selection resets on every render, so the selected flags in
			// itemsOrg are cleared to match the zeroed counters.
			if(0 < sellCount)
			{
				foreach(var item in itemsOrg)
				{
					item.selected = false;
				}
			}
			sellTotalGran = 0;
			sellCount = 0;
			UpdateSellSelectStatus();
		}

		viewContent.ResetAll();

		viewContent.onInitializeItem = OnInitializeItem;

		viewContent.minIndex = 0;
		// With no items maxIndex becomes -1 and the loop below creates no rows.
		viewContent.maxIndex = items.Count - 1;

		var numInit = System.Math.Min(items.Count, numCacheItem);

		for (int i = 0; i < numInit; ++i)
		{
			var go = NGUITools.AddChild(view.gameObject, itemPrefab);
			// Each initial row is bound to items[i]; OnInitializeItem does not read the wrap index
			// argument.
			OnInitializeItem(go, 0, i);
		}

		if (totalLabel)
		{
			totalLabel.text = Localization.Format("PRESENT_UNRECEIVE_COUNT_FORMAT", items.Count.ToString());
		}

		viewContent.SortBasedOnScrollMovement();

		// A saved position is applied once and then cleared; if the scroll bar's collider is
		// disabled, the saved value is replaced by 0 before it is applied.
		if (currentPosition != 0.0f)
		{
			if (!scrollBar.isColliderEnabled)
			{
				currentPosition = 0.0f;
			}
			scrollBar.value = currentPosition;
			view.UpdatePosition();
			currentPosition = 0.0f;
		}
		else
		{
			view.ResetPosition();
		}
	}

	public void ClearContent()
	{
		viewContent.ResetAll();
		items.Clear();
		itemsOrg.Clear();
	}

	/// <summary>
	/// Only receive mode gets a tap handler, and the handler depends on the sell mode at binding
	/// time, so switching modes needs a re-render to rebind the rows.
	/// </summary>
	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		var scrollItem = obj.GetComponent<PresentItem>();
		if(panelMode == PresentItem.MODE.RECEIVE)
		{
			if(isSellMode)
			{
				scrollItem.onClick = OnClickSellItem;
			}
			else
			{
				scrollItem.onClick = OnClickPresent;
			}
		}
		else
		{
			scrollItem.onClick = null;
		}
		scrollItem.Init(loaders, panelMode, items[realIdx], isSellMode);
	}

	/// <summary>
	/// Without force_reset, a receive tab that already holds items re-renders from memory and skips
	/// the server; in every other case it requests the list from protocolUrl.
	/// </summary>
	public void RequestIndex(bool force_reset = false)
	{
		if(!force_reset)
		{
			if(ItemCount > 0 && panelMode == PresentItem.MODE.RECEIVE)
			{
				SetSortAndFilterName();
				RendererItemPanel();
				SetSellMode(isSellMode, true);
				return;
			}
		}

		var service = new DefaultService();
		service.url = protocolUrl;
		service.onRecieveResponse += OnResponseIndex;
		processRoot.requestProtocol(service);
	}

	public void OnResponseIndex(ProtocolService.ProtocolServiceBase service)
	{
		// ClearContent empties both lists, so a response without receiveName leaves the panel
		// empty.
		ClearContent();
		var dict = service.responseObject.param;
		object value;
		if (dict.TryGetValue(receiveName, out value))
		{
			foreach (var d in value as object[])
			{
				items.Add(new PresentData.Item(loaders, d as IDictionary<string, object>));
			}
			if(selfNum != null)
			{
				selfNum.Init(items.Count);
			}
		}
		// itemsOrg keeps this list as the full unfiltered set; executeSort below builds items as a
		// separate list when SortType is TIMELIMIT or RARE.
		itemsOrg = items;
		limitOverItems.Clear();
		if (dict.TryGetValue("disables", out value))
		{
			foreach (var d in value as object[])
			{
				limitOverItems.Add(new PresentData.ItemLimitOver(d as IDictionary<string, object>));
			}
		}
		int disablecnt = 0;
		if (dict.TryGetValue("disablecnt", out value))
		{
			disablecnt = int.Parse(value.ToString());
		}
		if (dict.TryGetValue("other_num", out value))
		{
			if(otherNum != null)
			{
				otherNum.Init(int.Parse(value.ToString()));
			}
		}

		bool is_pack_in = false;
		if (dict.TryGetValue("is_pack_in", out value))
		{
			// Only the value 1 counts as true; a value that int.Parse cannot read throws.
			is_pack_in = int.Parse(value.ToString()) == 1;
		}
		if (dict.TryGetValue("itemfilter", out value))
		{
			itemFilter.Load(value as IDictionary<string, object>);
		}
		if(_sortMenu != null)
		{
			_sortMenu.SetItemLabelText(itemFilter);
		}

		// Forcing SetSellMode reapplies the footers and the button for the current mode even when
		// the mode has not changed.
		SetSellMode(isSellMode, true);
		executeSort();
		// Each limit-over entry adds one formatted line with its name and count, and the combined
		// text goes to the filled popup along with disablecnt and is_pack_in.
		if(limitOverItems.Count() > 0)
		{
			string displayText = string.Empty;
			foreach (PresentData.ItemLimitOver item in limitOverItems)
			{
				displayText += Localization.Format("CMN_ITEMS_APPEND_FORMAT", item.name, item.num, System.Environment.NewLine);
			}
			processRoot.OpenFilledPopup(displayText, disablecnt, is_pack_in);
		}

		if (dict.TryGetValue("options", out value))
		{
			OptionSettings(value as IDictionary<string, object>);
		}
	}

	/// <summary>
	/// Default cap on selected items in sell mode; a sellmax option in any response replaces it.
	/// </summary>
	int sellCountMax = 25;

	void OptionSettings(IDictionary<string, object> data)
	{
		object value;
		if (data.TryGetValue("sellmax", out value))
		{
			sellCountMax = int.Parse(value.ToString());
		}
		if (data.TryGetValue("sellnavi", out value))
		{
			sellNaviLabel.text = value.ToString();
		}
	}

	void OnClickSellItem(PresentItem item)
	{
		// At the cap, an unselected item can't be added but a selected one can still be removed:
		// with 25 of 25 chosen, tapping a new item does nothing.
		if(!item.data.selected && sellCountMax <= sellCount)
		{
			return;
		}
		item.data.selected = !item.data.selected;
		item.UpdateSelectStatus();

		if(item.data.selected)
		{
			// The total and count change with each toggle and are not recomputed, so adding and
			// then removing a price of 300 returns the total to its earlier value.
			sellTotalGran += item.data.price;
			++sellCount;
		}
		else
		{
			sellTotalGran -= item.data.price;
			--sellCount;
		}
		UpdateSellSelectStatus();
	}

	void UpdateSellSelectStatus()
	{
		selCountLabel.text = string.Format("{0}/{1}", sellCount, sellCountMax);
		// The "#,0" format groups thousands with the current culture's separator, so 12345 shows
		// as 12,345.
		totalGranLabel.text = sellTotalGran.ToString("#,0");
	}

	public void ClearSellSelectStatus()
	{
		foreach(var item in itemsOrg)
		{
			item.selected = false;
		}
		// Only row objects that already exist under the view are refreshed here.
		foreach(var t in view.gameObject.transform)
		{
			var obj = (t as Transform).gameObject;
			var scrollItem = obj.GetComponent<PresentItem>();
			if(scrollItem == null)
			{
				continue;
			}
			scrollItem.UpdateSelectStatus();
		}
		sellTotalGran = 0;
		sellCount = 0;
		UpdateSellSelectStatus();
	}

	void OnClickPresent(PresentItem item)
	{
		if (panelMode == PresentItem.MODE.HISTORY)
		{
			return;
		}

		// Items of type 91 are not received here; they go to onClickPackOpen, and the tap is
		// dropped if no handler is set.
		if (item.data.type == 91)
		{
			if (onClickPackOpen != null)
			{
				onClickPackOpen(item.data);
			}
			return;
		}

		var service = new DefaultService();
		service.url = protocolUrl;
		// The receive parameter is sent as a list even for a single id, the same shape
		// RequestGetItems and RequestSell send.
		var id = new List<int> { item.data.id };
		service.request.param.Add("receive", id);
		service.onRecieveResponse += OnResponseIndex;

		currentPosition = scrollBar.value;
		processRoot.requestProtocol(service);
	}

	public void RequestGetAll()
	{
		if (panelMode == PresentItem.MODE.HISTORY)
		{
			return;
		}

		var service = new DefaultService();
		service.url = protocolUrl;
		service.request.param.Add("rcvmode", "1");
		service.onRecieveResponse += OnResponseIndex;

		currentPosition = scrollBar.value;
		processRoot.requestProtocol(service);
	}

	static int MAXITEMCOUNT = 100;

	public void RequestGetItems()
	{
		// Ids are taken in the current sorted and filtered order, so with 150 visible items only
		// the first 100 are sent, and items hidden by the filter are never included.
		var ids = items.Select(i => i.id).Take(MAXITEMCOUNT).ToList();

		if (ids.Count <= 0)
		{
			return;
		}

		var service = new DefaultService();
		service.url = protocolUrl;
		service.request.param.Add("receive", ids);
		service.onRecieveResponse += OnResponseIndex;

		currentPosition = scrollBar.value;
		processRoot.requestProtocol(service);
	}

	public void RequestSell(List<int> ids)
	{
		if(ids.Count <= 0)
		{
			return;
		}

		var service = new DefaultService();
		service.url = protocolUrl;
		service.request.param.Add("rcvmode", "100");
		service.request.param.Add("receive", ids);
		// The price is the running sellTotalGran kept by OnClickSellItem, not a sum computed over
		// ids.
		service.request.param.Add("price", sellTotalGran);
		service.onRecieveResponse += OnResponseIndex;

		currentPosition = scrollBar.value;
		processRoot.requestProtocol(service);
	}

	public void OnClickSetSort()
	{
		processRoot.OpenSortPopup();
	}

	public void SetSortSettings(PresentSortMenu.TYPE type, PresentOrderType.ORDER order,PresentFilterType.FILTER filter)
	{
		this.SortType = type;
		this.SortOrder = order;
		this.SortFilter = filter;

		// Changing the sort drops the saved position, so the rebuilt list starts at ResetPosition.
		currentPosition = 0f;

		executeSort();
		SetSortAndFilterName();
		RendererItemPanel();
	}


	public void executeSort()
	{
		IEnumerable<PresentData.Item> query = itemsOrg;
		IEnumerable<PresentData.Item> query2 = null;

		// Ascending TIMELIMIT puts the earliest date first, and ascending RARE puts the highest
		// rare and skill_rare first. Descending reverses the date key but keeps id descending, and
		// it reverses both rarity keys. Any other SortType returns before filtering and leaves
		// items unchanged.
		if (SortOrder == PresentOrderType.ORDER.ASCENDING)
		{
			switch (SortType)
			{
				case PresentSortMenu.TYPE.TIMELIMIT:
					query2 = query.OrderBy(p => p.date).ThenByDescending(p => p.id);
					break;
				case PresentSortMenu.TYPE.RARE:
					query2 = query.OrderByDescending(p => p.rare).ThenByDescending(p => p.skill_rare);
					break;
				default:
					return;
			}
		}
		else
		{
			switch (SortType)
			{
				case PresentSortMenu.TYPE.TIMELIMIT:
					query2 = query.OrderByDescending(p => p.date).ThenByDescending(p => p.id);
					break;
				case PresentSortMenu.TYPE.RARE:
					query2 = query.OrderBy(p => p.rare).ThenBy(p => p.skill_rare);
					break;
				default:
					return;
			}
		}

		// CARD entries split on type 1, with BOOK keeping type 1 and CHARACTER keeping the rest.
		// ITEM and BATTLETICKET split ITEM entries on itemFilter.mid, and OTHER keeps categories
		// outside CARD, EQUIPMENT and ITEM. ALL keeps everything.
		if (SortFilter == PresentFilterType.FILTER.CHARACTER)
		{
			query2 = query2.Where(p => p.category == BonusData.ITEMCATEGORY.CARD && p.type != 1);
		}
		else if (SortFilter == PresentFilterType.FILTER.BOOK)
		{
			query2 = query2.Where(p => p.category == BonusData.ITEMCATEGORY.CARD && p.type == 1);
		}
		else if (SortFilter == PresentFilterType.FILTER.ACCESSORY)
		{
			query2 = query2.Where(p => p.category == BonusData.ITEMCATEGORY.EQUIPMENT);
		}
		else if (SortFilter == PresentFilterType.FILTER.ITEM)
		{
			query2 = query2.Where(p => p.category == BonusData.ITEMCATEGORY.ITEM && p.mid != itemFilter.mid);
		}
		else if (SortFilter == PresentFilterType.FILTER.BATTLETICKET)
		{
			query2 = query2.Where(p => p.category == BonusData.ITEMCATEGORY.ITEM && p.mid == itemFilter.mid);
		}
		else if (SortFilter == PresentFilterType.FILTER.OTHER)
		{
			query2 = query2.Where(p => System.Array.IndexOf(new[] { BonusData.ITEMCATEGORY.CARD, BonusData.ITEMCATEGORY.EQUIPMENT, BonusData.ITEMCATEGORY.ITEM },
									   				p.category) == -1);
		}

		// Sell mode hides entries without a positive price, so they can't be selected for sale.
		if (isSellMode)
		{
			query2 = query2.Where(p => p.price > 0);
		}

		items = query2.ToList();
	}

	public void SetSortAndFilterName()
	{
		if (panelMode == PresentItem.MODE.HISTORY)
		{
			return;
		}

		string filterName = string.Empty;
		switch (SortFilter)
		{
			case PresentFilterType.FILTER.ALL:
				filterName = Localization.Get("PRESENT_DISP_ALL");
				break;
			case PresentFilterType.FILTER.CHARACTER:
				filterName = Localization.Get("PRESENT_DISP_CHARA");
				break;
			case PresentFilterType.FILTER.BOOK:
				filterName = Localization.Get("PRESENT_DISP_BOOK");
				break;
			case PresentFilterType.FILTER.ACCESSORY:
				filterName = Localization.Get("PRESENT_DISP_ACCE");
				break;
			case PresentFilterType.FILTER.ITEM:
				filterName = Localization.Get("PRESENT_DISP_ITEM");
				break;
			case PresentFilterType.FILTER.BATTLETICKET:
				filterName = Localization.Format("PRESENT_DISP_ONLY_FORMAT",
												itemFilter.name);
				break;
			case PresentFilterType.FILTER.OTHER:
				filterName = Localization.Get("PRESENT_DISP_OTHER");
				break;
			default:
				filterName = string.Empty;
				break;
		}
		// The order suffix is appended to the filter name; other sort types add none.
		switch (SortType)
		{
			case PresentSortMenu.TYPE.TIMELIMIT:
				filterName += Localization.Get("PRESENT_ORDER_ADD");
				break;
			case PresentSortMenu.TYPE.RARE:
				filterName += Localization.Get("PRESENT_ORDER_RARE");
				break;
		}

		labelSortFilter.text = filterName;
	}

	/// <summary>
	/// Re-rendering after the toggle rebinds rows to the new tap handler and hides or restores
	/// unpriced items.
	/// </summary>
	public void ChangeSellMode()
	{
		SetSellMode(!isSellMode);
		currentPosition = 0f;
		executeSort();
		RendererItemPanel();
	}

	void SetSellMode(bool isSell, bool force = false)
	{
		// Only receive mode has sell controls, so other modes ignore the call and isSellMode stays
		// false.
		if(panelMode != PresentItem.MODE.RECEIVE)
		{
			return;
		}

		if(isSellMode != isSell || force)
		{
			isSellMode = isSell;

			if(isSellMode)
			{
				changeSellModeButtonUI.sprite.spriteName = "common_btn_type01_red";
				changeSellModeButtonUI.label.text = Localization.Get ("PRESENT_RECEIVE");
				recvFooter.SetActive(false);
				sellFooter.SetActive(true);
				sellNaviLabel.gameObject.SetActive(true);
				naviTable.Reposition();
			}
			else
			{
				changeSellModeButtonUI.sprite.spriteName = "common_btn_type01_blue";
				changeSellModeButtonUI.label.text = Localization.Get ("PRESENT_SALE");
				recvFooter.SetActive(true);
				sellFooter.SetActive(false);
				sellNaviLabel.gameObject.SetActive(false);
				naviTable.Reposition();
			}
		}
	}

	public void ShowSellPopup()
	{
		var list = items.Where(p => p.selected).ToList();
		sellPopup.Show(panelMode, list, _loaders, RequestSell);
	}
}
