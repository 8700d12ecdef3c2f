/*
 * Builds and shows the accessory catalogue. OnStartScene restores the saved sort settings and
 * requests the book data from the server. OnReceiveResponse turns the reply into a list of every
 * master equipment entry that is not hidden, marking the ones the player does not own, and queues
 * their icons for loading. When the loader finishes, OnLoadAsset shows the screen, clears the
 * attribute toggles and calls OnSelectedSort, which sorts the list, rebuilds the scroll view and
 * saves the settings to PlayerPrefs. LoadSortParam must run before OnLoadAsset, because sortStatus
 * is read there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtocolService;
using UnityEngine;

public class AcceBook : PopupParentInterface {
	/// <summary>
	/// Passed to scrollIcon.Setup as the number of icon items the scroll view is built with.
	/// </summary>
	private int numCacheItem = 14;
	[SerializeField]
	private AssetBundleLoader	loader;
	[SerializeField]
	private GameObject			main;
	[SerializeField]
	private UIScrollAccessoryIcon	scrollIcon;
	[SerializeField]
	private UILabel				sortButtonLabel;
	[SerializeField]
	private UILabel				numCount;
	private AccessoryIconAsset	iconAsset;
	/// <summary>
	/// Built fresh on each server response; OnSelectedSort sorts it in place.
	/// </summary>
	private AcceListData.AccessoryList	listData;

	private PopupParentInterface popupParent;

	private SortMenu.Result sortStatus;

	/// <summary>
	/// Used when the sort menu returns INITIALIZE. OnSelectedSort updates beforeSortType after each
	/// applied sort; beforeOrderType keeps its DESC default.
	/// </summary>
	private SortMenu.TYPE				beforeSortType = SortMenu.TYPE.RARE;
	private SortMenu.ORDER_TYPE			beforeOrderType = SortMenu.ORDER_TYPE.DESC;

	private string sortKey
	{
		get
		{
			// Includes the id of the enclosing scene, so each scene that hosts this book keeps its
			// own saved sort type.
			return this.GetComponentInParent<SceneRoot>().sceneId.ToString()+":AcceBookSort";
		}
	}
	private string orderKey
	{
		get
		{
			return this.GetComponentInParent<SceneRoot>().sceneId.ToString()+":AcceBookOrder";
		}
	}

	private void Awake()
	{
		this.main.gameObject.SetActive(false);
		// Created once per component, so the loader it wraps is the same one that
		// OnReceiveResponse clears and refills.
		this.iconAsset = new AccessoryIconAsset(this.loader);
	}

	public void OnStartScene(object param)
	{
		// Null when the caller passes no PopupParentInterface; every later use checks for null.
		this.popupParent = param as PopupParentInterface;

		this.LoadSortParam();

		// Request
		DefaultService service = new DefaultService();
		service.url = "book/accessory/";
		service.onRecieveResponse += this.OnReceiveResponse;
		// Disables the service's own loading handling; the connect indicator is shown just below
		// and hidden in OnLoadAsset.
		service.isLoading = false;

		ProtocolManager.Request(service);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}
	
	private void OnReceiveResponse(ProtocolServiceBase service)
	{
		IDictionary<string, object> dic = service.responseObject.param;

		this.loader.Clear();

		Dictionary<long,int> ownIds = new Dictionary<long,int>();
		object val;
		if(dic.TryGetValue("own_ids", out val))
		{
			foreach(object id in val as object[])
			{
				// Dictionary.Add throws if the server sends the same owned id twice; the stored
				// value is unused, and only key presence is checked.
				ownIds.Add(long.Parse(id.ToString()), 1);
			}
		}

		List<long> hide_ids = new List<long>();
		if(dic.TryGetValue("hide_ids", out val))
		{
			foreach(object id in val as object[])
			{
				hide_ids.Add(long.Parse(id.ToString()));
			}
		}

		this.listData = new AcceListData.AccessoryList();
		var alleq = MonoSingleton<DataManager>.instance.AllEquipmentList();
		foreach(MasterData.Equipment eq in alleq)
		{
			// check Hideacs
			if(hide_ids.Where(m => m == eq.id).Count() > 0)
			{
				continue;
			}

			AcceListData.Accessory acc = new AcceListData.Accessory(eq);
			// Unowned entries stay in the list but are flagged, so the book shows every visible
			// accessory.
			acc.disable = !ownIds.ContainsKey(acc.mid);
			this.listData.acceList.Add(acc);
			this.iconAsset.AddLoadMasterId(acc.mid);
		}
		this.listData.maxAccessory = this.listData.acceList.Count;

		// The first number is the count of distinct owned ids received; the second is the count of
		// visible entries. For example, 5 owned and 20 shown gives "5/20".
		this.numCount.text = string.Format("{0}/{1}", ownIds.Count, this.listData.acceList.Count);

		// NGUI's Set replaces any existing onLoad handlers, so repeated responses do not stack
		// callbacks.
		EventDelegate.Set(this.loader.onLoad, this.OnLoadAsset);
		this.loader.Load();
	}

	public void OnLoadAsset()
	{
		// Main
		this.main.gameObject.SetActive(true);

		// Resets the attribute filter state on every load, so toggles never carry over from a
		// previous visit.
		this.filters.Clear();
		foreach(var toggle in this.toggles)
		{
			toggle.value = false;
		}

		// Performs the first sort and the scroll-view build with the restored settings.
		this.OnSelectedSort(this.sortStatus);

		MonoSingleton<SceneManager>.instance.HideLoading();

		if(this.popupParent != null)
		{
			this.popupParent.OnOpenPopup();
		}
	}

	public void LoadSortParam()
	{
		if(this.sortStatus == null)
		{
			this.sortStatus = new SortMenu.Result(SortMenu.MODE.EQUIPMENT);
		}

		// Falls back to RARE order, descending, when nothing has been saved under this scene's
		// keys. An existing sortStatus object is reused, with only these fields overwritten.
		this.sortStatus.sortType	= (SortMenu.TYPE)PlayerPrefs.GetInt(this.sortKey, (int)SortMenu.TYPE.RARE);
		this.sortStatus.orderType	= (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(this.orderKey, (int)SortMenu.ORDER_TYPE.DESC);
		this.sortStatus.isBookSort  = true;
	}

	public void SaveSortParam()
	{
		if(this.sortStatus != null)
		{
			PlayerPrefs.SetInt(this.sortKey, (int)this.sortStatus.sortType);
			PlayerPrefs.SetInt(this.orderKey, (int)this.sortStatus.orderType);
		}
	}

	/// <summary>
	/// Raises the select event.
	/// </summary>
	/// <param name="icon">Icon.</param>
	public void OnSelect(AccessoryIcon icon)
	{
		AcceDetail.BootParam param = new AcceDetail.BootParam();
		param.parent = this;
		param.mid = icon.data.mid;
		// Opens the detail scene from master data for the tapped icon's mid, with this book as its
		// parent.
		param.isMaster = true;
		
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
	}

	public override void OnOpenPopup(){}
	public override void OnClosePopup(){}

	public void OnClickCancel()
	{
		// Cancel and Return differ only in which parent callback they fire before removing this
		// scene. Both read the scene id from a SceneRoot on this same object.
		if(this.popupParent != null)
		{
			this.popupParent.OnCancelPopup();
		}

		SceneId id = this.GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(id);
	}

	public void OnClickReturn()
	{
		if(this.popupParent != null)
		{
			this.popupParent.OnClosePopup();
		}

		SceneId id = this.GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(id);
	}

	public void OnClickSortMenu()
	{
		SortMenu.BootParam param = new SortMenu.BootParam();
		param.onSelected = this.OnSelectedSort;
		// Passes the live sortStatus object, and the menu reports back through OnSelectedSort.
		param.initStatus = this.sortStatus;

		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, param);
	}

	[SerializeField]
	private List<UIToggle> toggles = new List<UIToggle>();
	private List<int> filters = new List<int>();
	public void OnValueChange()
	{
		bool refresh = false;
		foreach(var toggle in this.toggles)
		{
			// Each toggle's GameObject name must be an integer attribute id, or int.Parse throws.
			int attr	= int.Parse(toggle.name);
			if(toggle.value)
			{
				if(!this.filters.Contains(attr))
				{
					this.filters.Add(attr);
					refresh = true;
				}
			}
			else
			{
				if(this.filters.Contains(attr))
				{
					this.filters.Remove(attr);
					refresh = true;
				}
			}
		}
		// The list is re-sorted and rebuilt only when at least one toggle changed state since the
		// last call.
		if(refresh)
		{
			this.OnSelectedSort(this.sortStatus);
		}
	}

	public void OnSelectedSort(SortMenu.Result result)
	{
		if(result != null)
		{
			// INITIALIZE does not sort by itself; it is replaced by the previous type and the
			// stored order before sorting.
			if(result.sortType == SortMenu.TYPE.INITIALIZE)
			{
				result.sortType  = this.beforeSortType;
				result.orderType = this.beforeOrderType;
			}

			this.listData.Sort(result);

			// The scroll view is emptied and refilled in sorted order, then reset, set up and
			// scrolled back to its start.
			this.scrollIcon.ClearAll();

			List<int> filter = new List<int>();
			foreach(var toggle in this.toggles)
			{
				if(toggle.value)
				{	
					filter.Add(int.Parse(toggle.name));
				}
			}
			foreach(AcceListData.Accessory acc in this.listData.acceList)
			{
				// The text shown beside each icon depends on the chosen sort type.
				acc.sortDispParam = acc.getSecondName(result.sortType);
				this.scrollIcon.AddIconData(acc);
			}
			this.scrollIcon.scrollContent.ResetAll();
			
			this.scrollIcon.Setup(this.numCacheItem, this.iconAsset);
			this.scrollIcon.onSelect = this.OnSelect;
			this.scrollIcon.ResetPosition();
			
			this.sortStatus     = result;
			this.beforeSortType = result.sortType;
			this.sortButtonLabel.text =  SortMenu.Utility.getSortString(result);
			this.SaveSortParam();
		}
		// Runs even for a null result, so closing the sort menu without a choice still removes it;
		// this also runs when no menu is open, for example from OnLoadAsset.
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
	}
}
