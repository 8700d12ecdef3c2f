/*
 * Runs the bulk accessory sale screen, where the player picks up to MAX_SELECT accessories to
 * sell. Show asks the server for the sell list the first time it runs. The response is built into
 * listData, and once the asset bundles finish loading, OnLoadAsset fills the scroll view through
 * OnSelectedSort. A sale goes through SellAccessoryList and returns through the same handlers,
 * which reload the list. Selection state is kept in each accessory's select field: 0 means not
 * selected, and a positive value is the accessory's 1-based number. GetSelected, ResetNumber and
 * OnUpdateMultiSelected all read that field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;

/// <summary>
/// アクセサリ売却
/// </summary>
public class AccessoryDisposal : PopupParentInterface
{
	[SerializeField] PopupParentInterface parent = null;
	[SerializeField] AssetBundleLoader loader = null;
	[SerializeField] CharacterDisposalConfirmPopup confirmPopup = null;
	[SerializeField] UIScrollAccessoryIcon scrollIcon = null;
	[SerializeField] UILabel	sortButtonLabel = null;
	/// <summary>
	/// Animated total of the prices of the selected accessories. OnUpdateMultiSelected sets it, and
	/// OnLoadAsset sets it to zero first.
	/// </summary>
	[SerializeField] TweenProgressText gran = null;
	[SerializeField] UILabel selectedCount = null;
	[SerializeField] UILabel accsCount = null;
	SortMenu.Result sortStatus = null;
	/// <summary>
	/// SellAccessoryList sets this to true and GetAccessoryList sets it to false, so OnLoadAsset
	/// shows the sale result only after a sell response, then clears it.
	/// </summary>
	bool resultMessage = false;
	/// <summary>
	/// Becomes true after the first list is built. While it is true, Show reuses the existing list
	/// instead of asking the server again.
	/// </summary>
	bool isLoadedAlready = false;
	int getGran;
	CompositionData.AccessoryList listData;
	AccessoryIconAsset iconAsset;
	/// <summary>
	/// Last sort type and order that were applied. OnSelectedSort falls back to these when the sort
	/// menu returns TYPE.NONE.
	/// </summary>
	SortMenu.TYPE beforeSortType = SortMenu.TYPE.RARE;
	SortMenu.ORDER_TYPE beforeOrderType = SortMenu.ORDER_TYPE.DESC;
	/// <summary>
	/// Upper limit on selected accessories, used by both manual selection in OnSelect and the
	/// rarity filter in OnPressSelectFilter.
	/// </summary>
	int MAX_SELECT = 25;
	int numCacheItem = 12;
	List<CompositionData.Accessory> selectedItems = new List<CompositionData.Accessory>();
	/// <summary>
	/// Maps a filter toggle's GameObject name to a rare value. Only toggles whose names are keys
	/// here are shown or counted.
	/// </summary>
	static Dictionary<string, int> selectRare=new Dictionary<string, int> {
		{"R",30},
	};
	[SerializeField]
	List<UIToggle> selectFilter = new List<UIToggle>();
	[SerializeField]
	UIGrid selectFilterGrid;

	/// <summary>
	/// Both PlayerPrefs keys begin with the id of the enclosing SceneRoot, so each scene keeps its
	/// own sort setting. A SceneRoot must exist among the parents.
	/// </summary>
	string sortKey{ get { return GetComponentInParent<SceneRoot>().sceneId.ToString() + ":AccessorySort"; } }
	string orderKey{ get { return GetComponentInParent<SceneRoot>().sceneId.ToString() + ":AccessoryOrder"; } }
	
	/// <summary>
	/// 簡単選択用フィルタの表示制御
	/// </summary>
	void ClearSelectFilter()
	{
		// Hides each toggle whose name has no rarity entry and unchecks every toggle. instantTween
		// is switched on around the change so the toggle snaps to its new state without animating.
		foreach(var v in selectFilter)
		{
			v.gameObject.SetActive(selectRare.ContainsKey(v.name));
			v.instantTween=true;
			v.value=false;
			v.instantTween=false;
		}
	}

	/// <summary>
	/// 簡単選択用ボタンのクリック
	/// </summary>
	public void OnPressSelectFilter(GameObject go)
	{
		// Gathers the rare values of toggles that are both visible and checked.
		var rareArray = new HashSet<int>();
		foreach(var v in selectFilter)
		{
			int r;
			if(v.gameObject.activeSelf && v.value && selectRare.TryGetValue(v.name,out r))
			{
				rareArray.Add(r);
			}
		}

		// Clears all selections first, so the filter replaces manual picks instead of adding to
		// them.
		foreach(CompositionData.Accessory c in listData.acceList)
		{
			c.select = 0;
		}
		var possibleAcceList=listData.acceList.Where(c=>!c.disable).ToList();
		// Orders the selectable accessories by rare ascending, then level ascending, then id
		// descending. For example, with equal rare and level, id 9 comes before id 5.
		possibleAcceList.Sort((a,b) => {
				return ( a.rare == b.rare ? ( a.level == b.level ? Math.Sign(b.id - a.id) : a.level - b.level) : a.rare - b.rare );
 		});
		// Matching accessories receive select values 1, 2, 3 and so on in sorted order. With 30
		// matches, only the first 25 are selected.
		int l=0;

		foreach(var v in possibleAcceList)
		{
			if(rareArray.Contains(v.rare))
			{
				v.select=l+1;
				l++;
				if(l>=MAX_SELECT)
				{
					break;
				}
			}
		}
		// Only icons that currently exist under the scroll view are refreshed.
		foreach(AccessoryIcon icon in scrollIcon.GetComponentsInChildren<AccessoryIcon>()){
			if(icon.data!=null){
				icon.ReSelect();
			}
		}
		OnUpdateMultiSelected();
	}

	/// <summary>
	/// Must run before Show, because iconAsset is needed when the list is built and sorted.
	/// </summary>
	public void Init()
	{
		iconAsset = new AccessoryIconAsset(loader);
		this.gameObject.SetActive(false);
	}

	public void Show()
	{
		this.gameObject.SetActive(true);
		// 初回表示時にロードする
		if (!isLoadedAlready) {
			GetAccessoryList();
		}
	}

	public void Hide()
	{
		this.gameObject.SetActive(false);
	}


	// アクセサリリストを問い合わせる.
	void GetAccessoryList()
	{
		LoadSortParam();

		resultMessage = false;
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "equipment/selllist/";
		service.onRecieveResponse += OnReceiveAccessoryDisposal;
		// The loading screen is shown here directly. OnLoadAsset hides it once the list and its
		// assets are ready.
		service.isLoading = false;
		ProtocolManager.Request( service );
		SceneManager.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0.0f );
	}

	// 一括売却を実行依頼
	public void SellAccessoryList(List<IDictionary<string,object>> eids  ,int price )
	{
		// The eids entries and price go to equipment/sell/. The response reuses
		// OnReceiveAccessoryDisposal, so the list is rebuilt, and because resultMessage is true
		// the result is reported.
		resultMessage = true;
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "equipment/sell/";
		service.onRecieveResponse += OnReceiveAccessoryDisposal;
		service.request.param.Add( "eid_list", eids );
		service.request.param.Add( "price", price );
		service.isLoading = false;
		ProtocolManager.Request( service );
		SceneManager.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0.0f );
	}

	// PlayerPrefsに保存したソート情報を拾う.
	public void LoadSortParam()
	{
		// Creates the sort status lazily. When no preference is stored, sort type and order both
		// default to 1.
		if (sortStatus == null)
			sortStatus = new SortMenu.Result( SortMenu.MODE.EQUIPMENT );
		sortStatus.sortType = (SortMenu.TYPE)UnityEngine.PlayerPrefs.GetInt( sortKey, 1 );
		sortStatus.orderType = (SortMenu.ORDER_TYPE)UnityEngine.PlayerPrefs.GetInt( orderKey, 1 );
	}

	// PlayerPrefsにソート情報を保存する.
	public void SaveSortParam()
	{
		// Does nothing until LoadSortParam has created sortStatus.
		if (sortStatus != null)
		{
			UnityEngine.PlayerPrefs.SetInt( sortKey, (int)sortStatus.sortType );
			UnityEngine.PlayerPrefs.SetInt( orderKey, (int)sortStatus.orderType );
		}
	}

	// アクセサリリストの取得完了
	public void OnReceiveAccessoryDisposal(ProtocolService.ProtocolServiceBase service)
	{
		// ロード対象のアセットバンドルを全て削除する.
		loader.Clear();

		// アクセサリリストを追加する.
		listData = new CompositionData.AccessoryList( service.responseObject.param, iconAsset );

		// アセットバンドルの更新が完了してから一覧を作る.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load();
	}

	// アセットバンドルの更新完了
	public void OnLoadAsset()
	{
		gran.value = 0;
		// Shows the number of accessories owned against maxAccs.
		accsCount.text = Localization.Format("CMN_ITEM_HAVE_FRACTION_FORMAT", listData.acceList.Count, listData.maxAccs);

		if (resultMessage )
		{
			resultMessage = false;
			// Runs only after a sale response, handing the finished sale back to the confirm
			// popup.
			confirmPopup.OnClickResult(false,false);
		}

		// Rebuilds the scroll view with the saved sort. This also removes the SortMenu scene,
		// which has no effect if it is not open.
		OnSelectedSort( sortStatus );

		OnUpdateMultiSelected();
		ClearSelectFilter();
		selectFilterGrid.Reposition();

		isLoadedAlready = true;
		SceneManager.instance.HideLoading( 0.0f );
	}

	// アクセサリのアイコンを押した.
	void OnSelect( IconInterface item )
	{
		// Disabled icons cannot be selected.
		if( item.IsDisable() )
			return;

		if (item.IsSelected())
		{
			item.DeselectMark();
			// After a deselect, the remaining selections are numbered again without gaps.
			ResetNumber();
		}
		else
		{
			// The new number is the current selected count plus one. For example, with 25 already
			// selected num becomes 26, which exceeds MAX_SELECT, so the tap is ignored.
			int num = 1;
			foreach (CompositionData.Accessory a in listData.acceList)
			{
				if (0 < a.select)
					num++;
			}
			if (num > MAX_SELECT)
				return;

			item.SelectMark(num);
		}
		OnUpdateMultiSelected();
	}

	// アクセサリのアイコンを長押し
	void OnSelectLong( IconInterface item )
	{
		// A long press opens the detail scene only when the icon carries a nonzero mid and a
		// non-empty eid. This object is passed as the parent.
		long mid = 0;
		string eid = null;

		AccessoryIcon accessoryIcon = item.GetComponent<AccessoryIcon>();
		if (accessoryIcon != null) {
			mid = accessoryIcon.data.mid;
			eid = accessoryIcon.data.eid;
		}
		if (mid != 0 && eid!=null && eid!="")
		{
			SceneManager.instance.AddScene( SceneId.AcceDetail, new AcceDetail.BootParam()
				{
					eid = accessoryIcon.data.eid,
					parent = this,
				}
			);
		}
	}
	
	/// <summary>
	/// Renumbers selected accessories in list order, not in the order they were picked. For
	/// example, A with select 3 followed by B with select 1 become A=1 and B=2. Visible icons then
	/// show their new numbers.
	/// </summary>
	public void ResetNumber()
	{
		int num = 1;
		foreach (CompositionData.Accessory a in listData.acceList)
		{
			if (0 < a.select)
				a.select = num++;
		}
		foreach(AccessoryIcon icon in scrollIcon.GetComponentsInChildren<AccessoryIcon>()){
			if(icon.data!=null && icon.data.select>0){
				icon.Renumber(icon.data.select);
			}
		}
	}

	/// <summary>
	/// Returns accessories with a positive select value, in list order.
	/// </summary>
	List<CompositionData.Accessory> GetSelected()
	{
		List<CompositionData.Accessory> list = listData.acceList;
		return list.Select(ac=>ac).Where( ac => 0 < ac.select ).ToList();
	}
	
	// ゴールドなどの表示
	void OnUpdateMultiSelected()
	{
		List<CompositionData.Accessory> selectedList = GetSelected();
		// Shows the selected count against MAX_SELECT, then sums the prices of the selected
		// accessories into getGran.
		selectedCount.text = Localization.Format( "ACCE_DISPO_LUMP_RELEASE_FORMAT", selectedList.Count, MAX_SELECT);
		getGran = 0;
		foreach (CompositionData.Accessory acc in selectedList)
		{
			getGran += acc.price;
		}
		gran.value = getGran;
	}

	public void OnClickResetButton()
	{
		// Clears every selection, updates the visible icons, recomputes totals and unchecks the
		// filters.
		foreach (CompositionData.Accessory a in listData.acceList)
			a.select = 0;

		foreach(AccessoryIcon icon in scrollIcon.GetComponentsInChildren<AccessoryIcon>()){
			if(icon.data!=null){
				icon.DeselectMark();
			}
		}
		OnUpdateMultiSelected();
		ClearSelectFilter();
	}

	public void OnClickSell()
	{
		List<CompositionData.Accessory> selectedList = GetSelected();
		// Only opens the confirmation popup with the current selection. The sale request itself
		// goes through SellAccessoryList.
		confirmPopup.Show(selectedList, iconAsset);
	}

	// ソートをおした
	public void OnClickSortMenu()
	{
		SortMenu.BootParam bootParam = new SortMenu.BootParam();
		bootParam.onSelected = OnSelectedSort;
		bootParam.initStatus = sortStatus;
		SceneManager.instance.AddScene( SceneId.SortMenu, bootParam );
	}

	// ソートが決定した
	public void OnSelectedSort(SortMenu.Result result)
	{
		// A null result only closes the sort menu.
		if( result != null )
		{
			if( result.sortType == SortMenu.TYPE.NONE )
			{
				result.sortType = beforeSortType;
				result.orderType = beforeOrderType;
			}

			// Sorts, empties the scroll view and adds every accessory back. Each accessory's state
			// is refreshed first, and it is disabled when its status is above 0 or it is locked.
			listData.Sort(result);
			scrollIcon.ClearAll();
			foreach (CompositionData.Accessory acc in listData.acceList )
			{
				acc.sortDispParam = acc.getSecondName(result.sortType);
				acc.UpdateState();
				acc.disable = ((int)acc.status > 0 || acc.flock > 0);
				acc.sortDispParam = acc.getSecondName(result.sortType);

				scrollIcon.AddIconData( acc );
			}
			scrollIcon.scrollContent.ResetAll();
			scrollIcon.Setup( numCacheItem, iconAsset );
			scrollIcon.onSelect = OnSelect; // こいつAddIconDataの直後にすると、icon表示済みのものに対してContentPullIcon.Init()が呼ばれて二重CreateIcon()しちゃってた。。。
			scrollIcon.onSelectLong = OnSelectLong; // こいつAddIconDataの直後にすると、icon表示済みのものに対してContentPullIcon.Init()が呼ばれて二重CreateIcon()しちゃってた。。。
			scrollIcon.ResetPosition();

			// Remembers the applied sort as the fallback for NONE and saves it to PlayerPrefs.
			sortStatus = result;
			beforeSortType = result.sortType;
			beforeOrderType = result.orderType;

			sortButtonLabel.text = SortMenu.Utility.getSortString( result );

			SaveSortParam();

			// Only icons that already exist get their second-line text. Icons with an empty value
			// are skipped.
			foreach(AccessoryIcon acc in scrollIcon.GetComponentsInChildren<AccessoryIcon>()){
				if(acc.data!=null && !string.IsNullOrEmpty(acc.data.sortDispParam)){
					acc.SetSecondName(acc.data.sortDispParam);
				}
			}
		}

		SceneManager.instance.RemoveScene( SceneId.SortMenu );
	}

	/// <summary>
	/// ロック状態の変更
	/// </summary>
	public override void OnChangeLockState(string cid, bool lockState)
	{
		// The cid is matched against eid. Changing the lock state also drops that accessory's
		// selection, and only the first match is updated.
		foreach (CompositionData.Accessory c in listData.acceList)
		{
			if (c.eid == cid)
			{
				c.flock = lockState ? 1 : 0;
				c.UpdateState();
				c.disable = ((int)c.status > 0 || c.flock > 0);
				c.select = 0;
				break;
			}
		}

		// Rebuilds the matching visible icon so it shows the new lock state.
		foreach(AccessoryIconBase acc in scrollIcon.GetComponentsInChildren<AccessoryIconBase>()){
			if(acc.data!=null && acc.data.eid == cid){
				acc.Init(acc.data,iconAsset);
				break;
			}
		}

		// The totals are recomputed first, then the remaining selections are renumbered to close
		// the gap.
		OnUpdateMultiSelected();
		ResetNumber();
	}
}
