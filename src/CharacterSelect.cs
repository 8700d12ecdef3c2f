/*
 * Popup list for choosing a character, whose result CharacterProfile receives through
 * OnCharacterSelected. OnStartScene restores the sort settings from PlayerPrefs and requests
 * card/select/. The response builds listData and loads the icons. OnLoadAsset then shows the
 * panel, unchecks the attribute filters and runs OnSelectedSort. OnSelectedSort is the one place
 * the scroll list is rebuilt: it sorts, filters by the checked attribute toggles and saves the
 * sort. Selecting or cancelling removes the scene and broadcasts OnCharacterSelected with the cid
 * or an empty string.
 */
using System.Collections.Generic;
using CharacterListData;
using UnityEngine;

public class CharacterSelect : PopupParentInterface
{
	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private GameObject main;

	public UIScrollCharacterIcon scrollIcon;

	public UILabel charCount;

	public List<UIToggle> toggles = new List<UIToggle>();

	public UILabel sortButtonLabel;

	/// <summary>
	/// Icon cache size passed to scrollIcon.Setup.
	/// </summary>
	private int numCacheItem = 14;

	private int userMaxCards;

	private CharacterIconAsset iconAsset;

	private CharacterListData.CharList listData;

	private SortMenu.Result sortStatus;

	/// <summary>
	/// Last applied sort, put back when SortMenu returns CANCEL.
	/// </summary>
	private SortMenu.TYPE beforeSortType = SortMenu.TYPE.RARE;

	private SortMenu.ORDER_TYPE beforeOrderType = SortMenu.ORDER_TYPE.DESC;

	private List<int> filters = new List<int>();

	/// <summary>
	/// Keys are per scene, so each scene that hosts this list keeps its own sort in PlayerPrefs.
	/// </summary>
	private string sortKey => GetComponentInParent<SceneRoot>().sceneId.ToString() + ":CharacterSort";

	private string orderKey => GetComponentInParent<SceneRoot>().sceneId.ToString() + ":CharacterOrder";

	private void Awake()
	{
		main.gameObject.SetActive(value: false);
		iconAsset = new CharacterIconAsset(loader);
	}

	public void OnStartScene(object param)
	{
		LoadSortParam();
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "card/select/";
		defaultService.onRecieveResponse += OnReceiveCharList;
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveCharList(ProtocolService.ProtocolServiceBase service)
	{
		loader.Clear();
		IDictionary<string, object> param = service.responseObject.param;
		listData = new CharacterListData.CharList(param, iconAsset);
		if (param.TryGetValue("maxcards", out object value))
		{
			userMaxCards = int.Parse(value.ToString());
		}
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load();
	}

	public void OnLoadAsset()
	{
		main.gameObject.SetActive(value: true);
		filters.Clear();
		foreach (UIToggle toggle in toggles)
		{
			toggle.value = false;
		}
		OnSelectedSort(sortStatus);
		charCount.text = $"{listData.charList.Count}/{userMaxCards}";
		MonoSingleton<SceneManager>.instance.HideLoading();
	}

	public void LoadSortParam()
	{
		if (sortStatus == null)
		{
			sortStatus = new SortMenu.Result(SortMenu.MODE.CHAR);
		}
		// Stored as ints, with 1 as the default when nothing is saved.
		sortStatus.sortType = (SortMenu.TYPE)PlayerPrefs.GetInt(sortKey, 1);
		sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(orderKey, 1);
	}

	public void SaveSortParam()
	{
		if (sortStatus != null)
		{
			PlayerPrefs.SetInt(sortKey, (int)sortStatus.sortType);
			PlayerPrefs.SetInt(orderKey, (int)sortStatus.orderType);
		}
	}

	public void OnSelect(CharacterIcon icon)
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CharacterSelect);
		// The cid is broadcast to every scene; CharacterProfile turns it into a favorite request.
		MonoSingleton<SceneManager>.instance.SendMessageAll("OnCharacterSelected", icon.data.cid.ToString());
	}

	public override void OnOpenPopup()
	{
		main.gameObject.SetActive(value: false);
	}

	public override void OnClosePopup()
	{
		main.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Sets flock on the first matching entry, then the lock mark on the matching icon in each
	/// container, inactive containers included.
	/// </summary>
	public override void OnChangeLockState(string cid, bool lockState)
	{
		foreach (Char @char in listData.charList)
		{
			if (@char.cid == cid)
			{
				@char.flock = (lockState ? 1 : 0);
				break;
			}
		}
		CharacterIconContainer[] containers = scrollIcon.scrollView.GetComponentsInChildren<CharacterIconContainer>(includeInactive: true);
		foreach (CharacterIconContainer characterIconContainer in containers)
		{
			foreach (CharacterIcon icon in characterIconContainer.icons)
			{
				if (icon.data != null && icon.data.cid == cid)
				{
					icon.LockMark(lockState);
					break;
				}
			}
		}
	}

	public void OnClickCancel()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CharacterSelect);
		MonoSingleton<SceneManager>.instance.SendMessageAll("OnCharacterSelected", string.Empty);
	}

	public void OnClickReturn()
	{
		OnClickCancel();
	}

	public void OnClickSortMenu()
	{
		SortMenu.BootParam bootParam = new SortMenu.BootParam();
		bootParam.onSelected = OnSelectedSort;
		bootParam.initStatus = sortStatus;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, bootParam);
	}

	public void OnValueChange()
	{
		bool filtersChanged = false;
		foreach (UIToggle toggle in toggles)
		{
			// Toggle GameObject names are attribute numbers; a non-numeric name throws.
			int attr = int.Parse(toggle.name);
			if (toggle.value)
			{
				if (!filters.Contains(attr))
				{
					filters.Add(attr);
					filtersChanged = true;
				}
			}
			else if (filters.Contains(attr))
			{
				filters.Remove(attr);
				filtersChanged = true;
			}
		}
		// The list is rebuilt only when the set of checked attributes changed.
		if (filtersChanged)
		{
			OnSelectedSort(sortStatus);
		}
	}

	public void OnSelectedSort(SortMenu.Result result)
	{
		if (result != null)
		{
			// CANCEL puts back the previous sort and order, so the last sort is applied again.
			if (result.sortType == SortMenu.TYPE.CANCEL)
			{
				result.sortType = beforeSortType;
				result.orderType = beforeOrderType;
			}
			listData.SortCharacter(result);
			scrollIcon.ClearAll();
			List<int> selectedAttrs = new List<int>();
			foreach (UIToggle toggle in toggles)
			{
				if (toggle.value)
				{
					selectedAttrs.Add(int.Parse(toggle.name));
				}
			}
			foreach (Char @char in listData.charList)
			{
				// With no toggle checked every attribute shows; entries with a nonzero skillid are
				// always left out.
				if ((selectedAttrs.Count == 0 || selectedAttrs.Contains(@char.attr)) && @char.skillid == 0)
				{
					@char.sortDispParam = @char.getSecondName(result.sortType);
					scrollIcon.AddIconData(@char);
				}
			}
			scrollIcon.scrollContent.ResetAll();
			scrollIcon.Setup(numCacheItem, iconAsset);
			scrollIcon.onSelect = OnSelect;
			scrollIcon.ResetPosition();
			sortStatus = result;
			beforeSortType = result.sortType;
			beforeOrderType = result.orderType;
			sortButtonLabel.text = SortMenu.Utility.getSortString(result);
			SaveSortParam();
		}
		// Runs even for a null result, so every call removes the SortMenu scene, including the
		// internal calls from OnLoadAsset and OnValueChange.
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
	}
}
