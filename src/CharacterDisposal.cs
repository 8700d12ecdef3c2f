/*
 * Runs a sell screen for characters or skill books. OnStartScene fetches the list from the server,
 * and the reply is parsed into listData. After the icon assets load, OnLoadAsset sorts the list,
 * rebuilds the scroll rows and resets the totals. Every selection lives in the select field of
 * each data entry, which both the row widgets and the price total read. matType and viewType
 * decide which widget type the rows hold and how rows are sized. A sale goes out through the
 * confirm popup's callback, and its reply reloads the list and shows a result popup. Sort settings
 * are stored in PlayerPrefs under keys prefixed with the scene id.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class CharacterDisposal : PopupParentInterface
{
	public enum VIEWTYPE
	{
		ICON,
		LIST,
	}

	/// <summary>
	/// Maps rarity-toggle GameObject names to rarity values. Only toggles whose name is a key are
	/// shown or read. For example, a toggle named "HN" selects characters whose rare is 20.
	/// </summary>
	private static Dictionary<string, int>	selectRare		= new Dictionary<string, int> { {"N",10}, {"HN",20}, {"R",30} };
	/// <summary>
	/// Caps how many copies of one skill book OnSelectBook lets the player choose.
	/// </summary>
	private static	int 					MAXSKILLBOOK	= 100;

	[SerializeField] private AssetBundleLoader			loader;
	[SerializeField] private GameObject					main;
	[SerializeField] private GameObject					characterView;
	[SerializeField] private AccessoryDisposal 			accesoryView;
	[SerializeField] private CharacterDisposalConfirmPopup		confirmPopup;

	public List<UIToggle>	toggles	= new List<UIToggle>();
	public GameObject		viewIconButton;
	public GameObject 		charaMask;
	public GameObject 		bookMask;
	public GameObject 		bookBackground;
	[SerializeField] private GameObject 	charMask;
	[SerializeField] private GameObject 	acceMask;

	public UIScrollView         		scrollView;
	public GameObject					iconPrefab;
	public GameObject					iconbasePrefab;
	public GameObject					listPrefab;
	public GameObject					bookPrefab;
	public UILabel						charCount;

	/// <summary>
	/// Each key is prefixed with the parent SceneRoot's sceneId, so every scene hosting this
	/// component keeps its own sort settings; the parent is looked up on every access.
	/// </summary>
	private string						sortCharKey	{ get { return GetComponentInParent<SceneRoot>().sceneId.ToString() + ":CharacterSort"; } }
	private string						orderCharKey{ get { return GetComponentInParent<SceneRoot>().sceneId.ToString() + ":CharacterOrder"; } }
	private string						sortBookKey	{ get { return GetComponentInParent<SceneRoot>().sceneId.ToString() + ":BookSort"; } }
	private string						orderBookKey{ get { return GetComponentInParent<SceneRoot>().sceneId.ToString() + ":BookOrder"; } }

	public	UILabel						sortButtonLabel;
	public	UILabel						selectedCount;
	public	TweenProgressText			gran;
	public	UISprite					viewIcon;
	public	UIScrollVariableContent     variableContent;

	[SerializeField] private UIGrid		selectFilterGrid;
	[SerializeField] private List<UIToggle>	selectFilter	= new List<UIToggle>();

	private CharacterIconAsset          iconAsset;
	private List<int>					filters			= new List<int>();
	private bool						resultMessage;
	/// <summary>
	/// Full server list for both characters and books. It stays null until the first response
	/// arrives, and the handlers that read it run only after that.
	/// </summary>
	private CompositionData.CharList	listData		= null;
	private SortMenu.Result				sortStatus		= null;

	/// <summary>
	/// Most distinct entries that can be selected at once; it is also shown as the denominator in
	/// the selected-count label.
	/// </summary>
	private int							maxSelect		= 25;
	private int							getGran			= 0;
	private VIEWTYPE					viewType		= VIEWTYPE.ICON;
	private Composition.MATTYPE			matType			= Composition.MATTYPE.CHAR;
	/// <summary>
	/// Filtered, sorted entries currently shown, either SkillBook or Char depending on matType. Row
	/// callbacks index it as perRow * row + column.
	/// </summary>
	private List<object>				itemData		= new List<object>();

	/// <summary>
	/// Fixed row height used in icon and book layouts to convert between scroll position and row
	/// index.
	/// </summary>
	private int							iconHeight		= 120;

	/// <summary>
	/// Hides the main panel until the first asset load finishes. It also wires the confirm popup's
	/// sell callbacks for characters and accessories, and registers the four callbacks
	/// variableContent uses to fetch row content, size and position.
	/// </summary>
	public void Awake()
	{
		main.gameObject.SetActive(false);
		iconAsset = new CharacterIconAsset(loader);
		accesoryView.Init();
		confirmPopup.sellChar  = SellCharaList;
		confirmPopup.sellAccs  = accesoryView.SellAccessoryList;
		variableContent.onInitializeItem	= OnInitializeItem;
		variableContent.onItemSize			= OnItemSize;
		variableContent.onRealIndex			= OnRealIndex;
		variableContent.onRealItemPos		= OnRealItemPos;
	}

	// 絞り込み状態リセット
	private void ClearSelectFilter()
	{
		// Shows only toggles named in selectRare. instantTween is switched on around the value
		// reset so the toggles clear without animating.
		foreach (var s in selectFilter)
		{
			s.gameObject.SetActive(selectRare.ContainsKey(s.name));
			s.instantTween = true;
			s.value = false;
			s.instantTween = false;
		}
	}

	// 絞り込み
	public void OnPressSelectFilter(GameObject go)
	{
		// Only widgets in existing row containers are refreshed later; entries scrolled out of
		// view pick up their select value when their row is next initialized.
		var items = variableContent.childrens
			.Select(t=>t.GetComponent<ItemContainer>())
			.Where(c=>c != null).ToList();

		var filter = new HashSet<int>();
		foreach (var toggle in selectFilter) {
			int n;
			if (toggle.gameObject.activeSelf && toggle.value && selectRare.TryGetValue(toggle.name, out n)) {
				filter.Add(n);
			}
		}

		// Rarity bulk select applies only to characters, so book mode returns before any selection
		// is touched.
		if (matType == Composition.MATTYPE.BOOK) return;

		// Clears every character's selection, including ones filtered out of view, so the bulk
		// pick replaces any manual picks.
		foreach (CompositionData.Char c in listData.charList) {
			c.select = 0;
		}
		// Takes only selectable entries from the displayed list. Cast to Char holds because book
		// mode already returned.
		var ary = itemData.Cast<CompositionData.Char>().ToList().Where(c=>!c.disable).ToList<CompositionData.Char>();
		// Orders by rarity ascending, then level ascending, then higher id first. For example, two
		// rare-10, level-1 entries with ids 5 and 9 come out as 9 then 5.
		ary.Sort((a, b) => {
			return a.rare != b.rare ? a.rare - b.rare : a.level != b.level ? a.level - b.level : System.Math.Sign(b.id - a.id);
		});
		// Matching entries are numbered 1, 2, 3 in that order until maxSelect is reached. With
		// maxSelect 25 and 30 matches, only the first 25 are selected.
		int i = 0;
		foreach (CompositionData.Char c in ary) {
			if (filter.Contains(c.rare)) {
				c.select = i + 1;
				i += 1;
				if (i >= maxSelect) break;
			}
		}

		// Refreshes only the widget type of the current view so their marks match the new select
		// values.
		foreach (var item in items) {
			if (viewType == VIEWTYPE.ICON) {
				foreach (var icon in item.Items<CharacterIcon>()) {
					if (icon.data != null) icon.ReSelect();
				}
			} else {
				foreach (var icon in item.Items<CompositionCharItemFrame>()) {
					if (icon.data != null) icon.ReSelect();
				}
			}
		}
		OnUpdateMultiSelected();
	}

	// タイプ切り替え コールバック用
	public void OnChangeType(GameObject obj)
	{
		// A clicked GameObject named "book" switches to book mode, and any other name switches to
		// character mode; clicking the current type does nothing.
		var m = (obj.name == "book") ? Composition.MATTYPE.BOOK : Composition.MATTYPE.CHAR;
		if (matType == m) return;

		matType = m;
		// Each type switch returns to the icon view and loads that type's saved sort, then
		// re-sorts, rebuilds and clears all selections.
		viewType = VIEWTYPE.ICON;

		LoadSortParam();
		if (matType == Composition.MATTYPE.BOOK) listData.SortBook(sortStatus);
		else listData.SortCharacter(sortStatus);
		UpdateList();
		OnClickResetButton();
	}

	void UpdateHeader()
	{
		// Books are always laid out one per row, so book mode hides the icon/list switch button
		// and shows the book background.
		if (characterView.activeSelf)
		{
			if (matType == Composition.MATTYPE.BOOK) {
				viewIconButton.SetActive(false);

				charaMask.SetActive(false);
				bookMask.SetActive(true);

				bookBackground.SetActive(true);
			}
			else {
				viewIconButton.SetActive(true);

				charaMask.SetActive(true);
				bookMask.SetActive(false);

				bookBackground.SetActive(false);
			}
		}
		else {
			bookBackground.SetActive(false);
		}
	}

	//------------------------------------------------------------------

	public void OnStartScene(object param)
	{
		// Forces character mode so the right sort keys are read before the list request goes out.
		matType		= Composition.MATTYPE.CHAR;
		LoadSortParam();
		GetCharaList();
	}

	//------------------------------------------------------------------

	// キャラ一覧取得
	private void GetCharaList()
	{
		// A plain list load must not open the sell-result popup in OnLoadAsset.
		resultMessage = false;
		var service			= new ProtocolService.DefaultService();
		service.url			= "card/cardsell/";
		service.onRecieveResponse += OnReceiveCharDisposal;
		// The service's own loading display is off; this screen shows its indicator instead and
		// OnLoadAsset hides it.
		service.isLoading	= false;
		ProtocolManager.Request (service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	//------------------------------------------------------------------

	// キャラ売却
	private void SellCharaList(List<System.Collections.Generic.IDictionary<string, System.Object>> ids, int price)
	{
		// Setting this flag makes the reload after the reply open the result popup. The endpoint
		// and id parameter name depend on matType, and the price is sent with the ids.
		resultMessage = true;
		var service			= new ProtocolService.DefaultService();
		service.onRecieveResponse += OnReceiveSell;
		if (matType == Composition.MATTYPE.BOOK) {
			service.url			= "card/skillsell/execute/";
			service.request.param.Add("skillid_list", ids);
		}
		else {
			service.url			= "card/cardsell/execute/";
			service.request.param.Add("cid_list", ids);
		}
		service.request.param.Add("price", price);
		service.isLoading	= false;
		ProtocolManager.Request (service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	//------------------------------------------------------------------

	public void LoadSortParam()
	{
		// Builds a fresh result for the current type. When no value is saved, each setting
		// defaults to 1.
		if (matType == Composition.MATTYPE.BOOK) {
			sortStatus			= new SortMenu.Result(SortMenu.MODE.BOOK);
			sortStatus.bookType = (SortMenu.BOO_KTYPE)PlayerPrefs.GetInt(sortBookKey, 1);
			sortStatus.orderType= (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(orderBookKey, 1);
		}
		else {
			sortStatus			= new SortMenu.Result(SortMenu.MODE.CHAR);
			sortStatus.sortType	= (SortMenu.TYPE)PlayerPrefs.GetInt(sortCharKey, 1);
			sortStatus.orderType= (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(orderCharKey, 1);
		}
	}

	public void SaveSortParam()
	{
		// Does nothing before a sort exists, and writes only the keys for the current type.
		if (sortStatus != null)
		{
			if (matType == Composition.MATTYPE.BOOK) {
				PlayerPrefs.SetInt(sortBookKey, (int)sortStatus.bookType);
				PlayerPrefs.SetInt(orderBookKey, (int)sortStatus.orderType);
			}
			else {
				PlayerPrefs.SetInt(sortCharKey, (int)sortStatus.sortType);
				PlayerPrefs.SetInt(orderCharKey, (int)sortStatus.orderType);
			}
		}
	}

	//------------------------------------------------------------------

	// キャラ一覧取得レスポンス
	public void OnReceiveCharDisposal(ProtocolService.ProtocolServiceBase service)
	{
		// Clears the loader, parses the reply into a new list using iconAsset, and makes
		// OnLoadAsset the only onLoad handler so the flow continues once assets finish loading.
		loader.Clear();
		listData = new CompositionData.CharList(service.responseObject.param, iconAsset);
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

//------------------------------------------------------------------

	// キャラ売却レスポンス
	public void OnReceiveSell(ProtocolService.ProtocolServiceBase service)
	{
		// Only the list of the current type is replaced, so the other type's list from the earlier
		// load is kept.
		loader.Clear();
		var sell = new CompositionData.CharList(service.responseObject.param, iconAsset);
		if (matType == Composition.MATTYPE.BOOK) {
			listData.books = sell.books;
		} else {
			listData.charList = sell.charList;
		}
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	//------------------------------------------------------------------

	// 画像取得終了
	public void OnLoadAsset()
	{
		// Shows the main panel once assets are ready, then resets attribute filters, their toggles
		// and the price display before re-sorting.
		main.gameObject.SetActive(true);

		SetBtnMask();
		
		// リストの計算
		filters.Clear();
		gran.value = 0;
		foreach (UIToggle toggle in toggles) toggle.value = false;

		if (matType == Composition.MATTYPE.BOOK) listData.SortBook(sortStatus);
		else listData.SortCharacter(sortStatus);

		UpdateList();
		OnUpdateMultiSelected();

		MonoSingleton<SceneManager>.instance.HideLoading();

		// The flag is cleared before the popup opens so later reloads do not show the result
		// again.
		if (resultMessage) {
			resultMessage = false;
			confirmPopup.OnClickResult(true, matType == Composition.MATTYPE.BOOK);
		}

		ClearSelectFilter();
		selectFilterGrid.Reposition();
	}

//------------------------------------------------------------------

	// 選択中リストの取得
	private List<CharacterIcon.Data> GetSelected()
	{
		// Returns selected entries in list order, not in the order they were picked.
		if (matType == Composition.MATTYPE.BOOK) {
			return listData.books.Select(c=>c).Where(c=>c.select > 0).Cast<CharacterIcon.Data>().ToList();
		}
		return listData.charList.Select(c=>c).Where(c=>c.select > 0).Cast<CharacterIcon.Data>().ToList();
	}

	private void OnUpdateMultiSelected()
	{
		// For books, select holds a quantity, so price is multiplied by it; for characters, select
		// is an order number, so each price counts once. For example, price 50 with select 3 adds
		// 150 for a book and 50 for a character.
		var ary = GetSelected();
		selectedCount.text = Localization.Format("ACCE_DISPO_LUMP_RELEASE_FORMAT", ary.Count, maxSelect);

		getGran = 0;
		if (matType == Composition.MATTYPE.BOOK) {
			foreach (CompositionData.SkillBook a in ary) {
				getGran += a.price * a.select;
			}
		} else {
			foreach (CompositionData.Char a in ary) {
				getGran += a.price;
			}
		}
		gran.value = getGran;
	}

	// フィルタ変更時
	public void OnValueChange()
	{
		// Toggle names must parse as integers because they are used as attribute values; int.Parse
		// throws otherwise. The list is rebuilt only when the filter set actually changes.
		bool changed = false;
		foreach (var t in toggles)
		{
			var attr = int.Parse(t.name);
			if (t.value)
			{
				if (!filters.Contains(attr)) {
					filters.Add(attr);
					changed = true;
				}
			}
			else
			{
				if (filters.Contains(attr)) {
					filters.Remove(attr);
					changed = true;
				}
			}
		}
		if (changed) UpdateList();
	}

	//------------------------------------------------------------------

	// スキルブック選択
	private void OnSelectBook(CompositionBook book, int num)
	{
		// num is a quantity change, positive or negative. The loop counts distinct selected books
		// and adjusts for this one: it joins the count when num > 0 and its select is 0, and
		// leaves it when num < 0 and its select is 1.
		if (book.IsDisable()) return;

		int select = 0;
		foreach (CompositionData.SkillBook sb in listData.books) {
			if (sb.select > 0) ++select;
			if (sb.skill.id == book.data.skill.id) {
				if (num > 0 && sb.select == 0) ++select;
				else if (0 > num && sb.select == 1) --select;
			}
		}
		// Rejects the change when the distinct count would exceed maxSelect. With 25 of 25
		// selected, adding a new title gives 26 and is refused, while adding more of an already
		// chosen title stays at 25 and is allowed.
		if (select > maxSelect) return;

		book.data.select += num;
		if (book.data.select > MAXSKILLBOOK) book.data.select = MAXSKILLBOOK;

		OnUpdateMultiSelected();
	}

	// キャラ選択
	private void OnSelect(IconInterface item)
	{
		// Deselecting can leave gaps in the numbering, so ResetNumber closes them. A new pick gets
		// the number of selected entries plus one: with 24 selected it gets 25, and with 25
		// selected it would get 26 and is refused.
		if (item.IsDisable()) return;

		if (item.IsSelected())
		{
			item.DeselectMark();
			ResetNumber();
		}
		else
		{
			int select = 1;
			foreach (CompositionData.Char c in listData.charList) {
				if (c.select > 0) ++select;
			}
			if (select > maxSelect) return;

			item.SelectMark(select, false);
		}

		OnUpdateMultiSelected();
	}

	// キャラ詳細呼び出し
	private void OnSelectLong(IconInterface item)
	{
		// Tries each widget type in turn. A character detail opens only when mid is nonzero and
		// cid is non-empty, and a book detail opens by skillid; this screen is passed as the
		// parent in both cases.
		CharacterIcon icon;
		CompositionCharItemFrame list;
		CompositionBook book;
		if ((icon = item.GetComponent<CharacterIcon>()) != null) {
			if (icon.data.mid != 0 && !string.IsNullOrEmpty(icon.data.cid)) {
				var param		= new CharacterDetailData.BootParam();
				param.parent	= this;
				param.mid		= icon.data.mid;
				param.cid		= icon.data.cid;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
			}
		}
		else if ((list = item.GetComponent<CompositionCharItemFrame>()) != null) {
			if (list.data.mid != 0 && !string.IsNullOrEmpty(list.data.cid)) {
				var param		= new CharacterDetailData.BootParam();
				param.parent	= this;
				param.mid		= list.data.mid;
				param.cid		= list.data.cid;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
			}
		}
		else if ((book = item.GetComponent<CompositionBook>()) != null) {
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(book.data.skillid, this));
		}
		
	}

	//------------------------------------------------------------------

	// スキルブックのロック状態を変更
	public override void OnChangeBookLockState(int skillid, bool lockState)
	{
		// Updates the first book with the matching skillid. Locking also disables it and clears
		// its selection, and only a visible widget showing it is re-initialized.
		foreach (CompositionData.SkillBook skillbook in listData.books)
		{
			if (skillbook.skillid == skillid) {
				skillbook.flock = lockState ? 1 : 0;
				skillbook.disable = (skillbook.flock > 0);
				skillbook.select = 0;
				break;
			}
		}

		foreach (var target in variableContent.childrens)
		{
			var item = target.GetComponent<ItemContainer>();
			if (item != null) {
				foreach (var b in item.Items<CompositionBook>()) {
					if (b.data != null && b.data.skillid == skillid) {
						b.Init(b.data, iconAsset);
						break;
					}
				}
			}
		}

		OnUpdateMultiSelected();
	}

	// キャラのロック状態を変更
	public override void OnChangeLockState(string cid, bool lockState)
	{
		// UpdateState runs before disable is set because disable reads status. The selection is
		// cleared, and the visible widget is re-initialized with its second-line text reapplied,
		// as OnInitializeItem does.
		foreach (CompositionData.Char chara in listData.charList)
		{
			if (chara.cid == cid) {
				chara.flock		= lockState ? 1 : 0;
				chara.UpdateState();
				chara.disable	= (chara.status != CompositionData.STATUS.NONE || chara.flock > 0);
				chara.select	= 0;
				break;
			}
		}
		foreach (var target in variableContent.childrens)
		{
			var item = target.GetComponent<ItemContainer>();
			if (item != null) {
				if (viewType==VIEWTYPE.ICON) {
					foreach (var icon in item.Items<CharacterIcon>()) {
						if (icon.data != null && icon.data.cid == cid) {
							icon.Init(icon.data, iconAsset);
							if (!string.IsNullOrEmpty(icon.data.sortDispParam)) {
								icon.SetSecondName(icon.data.sortDispParam);
							}
							break;
						}
					}
				} else {
					foreach (var icon in item.Items<CompositionCharItemFrame>()) {
						if (icon.data != null && icon.data.cid == cid) {
							icon.Init(icon.data, iconAsset);
							break;
						}
					}
				}
			}
		}

		OnUpdateMultiSelected();
		// Clearing one selection can leave a gap, so the remaining picks are renumbered.
		ResetNumber();
	}

	public void ResetNumber()
	{
		// Renumbers selected characters consecutively in list order, so picks numbered 1, 3 and 4
		// become 1, 2 and 3.
		int select = 1;
		foreach (CompositionData.Char chara in listData.charList) {
			if (chara.select > 0) chara.select = select++;
		}

		foreach (var target in variableContent.childrens)
		{
			var item = target.GetComponent<ItemContainer>();
			if (item != null) {
				if (viewType==VIEWTYPE.ICON) {
					foreach (var icon in item.Items<CharacterIcon>()) {
						if (icon.data != null && icon.data.select > 0) icon.Renumber(icon.data.select);
					}
				} else {
					foreach (var icon in item.Items<CompositionCharItemFrame>()) {
						if (icon.data != null && icon.data.select > 0) icon.Renumber(icon.data.select);
					}
				}
			}
		}
	}

	// キャラアイコンの計算
	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		// Each row container holds item.Count widgets, and widget i shows entry Count * realIdx +
		// i. With 5 per row, row 3 column 2 shows entry 17. Widgets past the end are hidden and
		// their data cleared, so selection loops skip them.
		ItemContainer item = obj.GetComponent<ItemContainer>();
		var num = item.Count;
		for (int i = 0; i < num; ++i)
		{
			var idx = num*realIdx + i;
			if (matType == Composition.MATTYPE.BOOK) {
				var c = item.Item<CompositionBook>(i);
				if (idx < itemData.Count) {
					c.gameObject.SetActive(true);
					var data = itemData[ idx ] as CompositionData.SkillBook;	// ソート済みリストのidx
					c.Init(data, iconAsset);
				}
				else {
					c.gameObject.SetActive(false);
					c.data = null;
				}
			}
			else if (viewType == VIEWTYPE.ICON) {
				var c = item.Item<CharacterIcon>(i);
				if (idx < itemData.Count) {
					c.gameObject.SetActive(true);
					var data = itemData[ idx ] as CompositionData.Char;	// ソート済みリストのidx
					c.Init(data, iconAsset);
					if (!string.IsNullOrEmpty(data.sortDispParam)) {
						c.SetSecondName(data.sortDispParam);
					}
				}
				else {
					c.gameObject.SetActive(false);
					c.data = null;
				}
			} else {
				// In list mode the widget's active state is left as is; only its data is set or
				// cleared.
				var c = item.Item<CompositionCharItemFrame>(i);
				if (idx < itemData.Count) {
					var data = itemData[ idx ] as CompositionData.Char;	// ソート済みリストのidx
					c.Init(data, iconAsset);
				}
				else {
					c.data = null;
				}
			}
		}
	}
	// UIScrollVariableContentの設定
	public int OnItemSize(int realIndex)
	{
		// In list mode there is one entry per row, so realIndex is an entry index and its height
		// comes from the size computed in UpdateList.
		if (viewType == VIEWTYPE.LIST) {
			var data = itemData[ realIndex ] as CompositionData.Char;
			return (int)data.size;
		}
		return this.iconHeight;
	}
	public int OnRealIndex(float pos)
	{
		// List positions are negative and decrease downward, so this returns the first entry whose
		// bottom edge lies below pos, or 0 if none does. In icon mode the absolute position is
		// truncated and divided by the row height, so pos -250 gives 250 / 120 = 2.
		if (viewType == VIEWTYPE.LIST) {
			for (int i=0; i<itemData.Count; ++i) {
				var data = itemData[ i ] as CompositionData.Char;
				if (data.pos < pos) {
					return i;
				}
			}
			return 0;
		}
		var realIndex = (int)Mathf.Abs(pos)/iconHeight;
		return realIndex;
	}
	public float OnRealItemPos(int realIndex)
	{
		// pos stores an entry's bottom edge, so pos + size is its top. The first entry of size 200
		// has pos -200 and returns 0. Icon rows sit at -120 times the row index.
		if (viewType == VIEWTYPE.LIST) {
			if (realIndex >= 0 && realIndex < itemData.Count) {
				var data = itemData[ realIndex ] as CompositionData.Char;
				return (int)(data.pos + data.size);
			}
			return 0;
		}
		float pos = -iconHeight*realIndex;
		return pos;
	}

	// アイコン/リスト切り替え
	public void OnChangeViewType()
	{
		// 入れ替え
		viewType = (viewType == VIEWTYPE.ICON) ? VIEWTYPE.LIST : VIEWTYPE.ICON;

		UpdateList();
	}

	// リストアイコンの生成
	public void UpdateList()
	{
		// ソートボタンの表示
		sortButtonLabel.text = SortMenu.Utility.getSortString(sortStatus);

		// アイコン/リストボタンの設定
		viewIcon.spriteName = (viewType == VIEWTYPE.ICON) ? "mark_change2" : "mark_change";

		// 列の削除
		NGUITools.DestroyChildren(variableContent.transform);
		// Existing rows are destroyed and itemData rebuilt, so every view change starts from row
		// 0.
		itemData.Clear();

		int num = 5;
		
		// 表示データの作成
		if (matType == Composition.MATTYPE.BOOK) {
			// Books pass the attribute filter first, then the type flags: without the SKILL bit,
			// ACTION books are dropped, and without the ABILITY bit, ABILITY books are dropped.
			foreach (CompositionData.SkillBook book in listData.books) {
				if (filters.Count != 0 && !filters.Contains(book.attr)) continue;

				if (sortStatus.bookfilter != SortMenu.BOOKTYPE.ALL) {
					if( (sortStatus.bookfilter & SortMenu.BOOKTYPE.SKILL)==0 && book.type==CompositionData.BOOKTYPE.ACTION) continue;
					if( (sortStatus.bookfilter & SortMenu.BOOKTYPE.ABILITY)==0 && book.type==CompositionData.BOOKTYPE.ABILITY) continue;
				}

				// disable is recomputed on every rebuild from status and the lock flag.
				book.disable = (book.status != CompositionData.STATUS.NONE || book.flock > 0);
				book.sortDispParam = book.getSecondName(sortStatus.sortType);
				itemData.Add(book);
			}
			// The count label shows all owned books against the maximum, not the filtered count.
			charCount.text = Localization.Format("CMN_ITEM_HAVE_FRACTION_FORMAT", listData.books.Count, listData.maxBook);

			num = 1;
		}
		else
		{
			float posY = 0;
			foreach (CompositionData.Char chara in listData.charList) {
				if (viewType == VIEWTYPE.LIST) {
					// The list view also leaves out favourites, party members, locked entries, and
					// rarity-90 entries whose maxlevel is above 1.
					if (chara.fav || chara.party > 0 || chara.flock > 0 || (chara.rare == 90 && chara.maxlevel>1)) {
						continue;
					}
				}
				// 属性でフィルタ
				if (filters.Count != 0 && !filters.Contains(chara.attr)) continue;

				chara.UpdateState();
				chara.disable = (chara.status != CompositionData.STATUS.NONE || chara.flock > 0);
				chara.sortDispParam = chara.getSecondName(sortStatus.sortType);		// 二段目用文字列

				if (viewType == VIEWTYPE.LIST)
				{
					// List positions accumulate downward, and each stored pos is the entry's
					// bottom edge. Sizes 200 and 150 give pos -200 and -350.
					chara.size = CompositionCharItemFrame.GetHeight(chara);
					posY -= chara.size;
					chara.pos = posY;
				}

				itemData.Add(chara);
			}
			charCount.text = Localization.Format("CMN_ITEM_HAVE_FRACTION_FORMAT", listData.charList.Count, listData.maxChar);

			num = (viewType == VIEWTYPE.ICON) ? 5 : 1;
		}
		// Row count is rounded up, so 23 entries at 5 per row give 4 + 1 = 5 rows.
		var itemNum	= itemData.Count / num + ((itemData.Count % num > 0) ? 1 : 0);
		variableContent.maxIndex = itemNum;

		// At most 8 row objects are built here; maxIndex holds the full row count, and
		// variableContent requests the remaining rows through OnInitializeItem.
		int maxIndex = Mathf.Min(itemNum, 8);
		int layer = LayerMask.NameToLayer("Popup");
		for (int i = 0; i < maxIndex; i++) {
			var item = ItemContainer.Create(variableContent.gameObject);
			
			if (matType == Composition.MATTYPE.BOOK) {
				for (int j = 0; j < num; ++j)
				{
					var action = item.AddItem<CompositionBook>(item.gameObject, bookPrefab);
					action.onClickCallback		= OnSelectBook;
					action.onClickLongCallback	= OnSelectLong;
				}
			}
			else
			{
				// List rows are pinned at the top with a base height of 200.
				if (viewType == VIEWTYPE.LIST) {
					item.pivot = UIWidget.Pivot.Top;
					item.itemHeight = 200;
				}
				for (int j = 0; j < num; ++j)
				{
					if (viewType == VIEWTYPE.ICON) {
						var action = item.AddItem<CharacterIcon>(item.gameObject, iconPrefab);
						action.onClickCallback		= OnSelect;
						action.onClickLongCallback	= OnSelectLong;
					} else {
						var action = item.AddItem<CompositionCharItemFrame>(item.gameObject, listPrefab);
						action.onClickCallback		= OnSelect;
						action.onClickLongCallback	= OnSelectLong;
					}
				}
			}
			item.ResetPosition();
			// Each new row is filled at once with the data for row i.
			OnInitializeItem(item.gameObject, 0, i);
		}
		variableContent.SortBasedOnScrollMovement();
		scrollView.ResetPosition();

		UpdateHeader();
	}

	//------------------------------------------------------------------

	// リセットボタン
	public void OnClickResetButton()
	{
		// 全コマンドを解除する
		foreach (CompositionData.Char chara in listData.charList) chara.select = 0;
		foreach (CompositionData.SkillBook book in listData.books) book.select = 0;

		// 子オブジェクトごとに処理
		foreach (var t in variableContent.childrens)
		{
			var item = t.GetComponent<ItemContainer>();
			if (item != null) {
				if (matType == Composition.MATTYPE.BOOK) {
					foreach (var action in item.Items<CompositionBook>()) {
						if (action.data != null) action.DeselectMark();
					}
				} else if (viewType == VIEWTYPE.ICON) {
					foreach (var action in item.Items<CharacterIcon>()) {
						if (action.data != null) action.DeselectMark();
					}
				} else {
					foreach (var action in item.Items<CompositionCharItemFrame>()) {
						if (action.data != null) action.DeselectMark();
					}
				}
			}
		}
		OnUpdateMultiSelected();
		ClearSelectFilter();
	}

	//------------------------------------------------------------------

	// キャンセル
	public void OnClickCancel()
	{
		// The scene is removed by its own sceneId.
		var id = GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(id);
	}
	
	public void OnClickReturn()
	{
		OnClickCancel();
	}
	
	// 一括売却
	public void OnClickSell()
	{
		// The popup receives the current selection; the sale itself goes through the sell callback
		// set in Awake.
		var ary = GetSelected();
		confirmPopup.Show(ary, iconAsset, matType == Composition.MATTYPE.BOOK);
	}

	//------------------------------------------------------------------

	// ソートメニュー
	public void OnClickSortMenu()
	{
		var param = new SortMenu.BootParam();
		param.onSelected = OnSelectedSort;
		param.initStatus = sortStatus;
		param.useEvoFilter = true;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, param );
	}
	// ソートメニュー 選択
	public void OnSelectedSort( SortMenu.Result result )
	{
		// A null result leaves the sort unchanged. ALLCLEAR is replaced with rarity descending
		// before sorting, and the menu scene is removed in every case.
		if( result != null ) {
			if (matType == Composition.MATTYPE.BOOK) {
				if (result.bookType == SortMenu.BOO_KTYPE.ALLCLEAR) {
					result.bookType = SortMenu.BOO_KTYPE.RARE;
					result.orderType = SortMenu.ORDER_TYPE.DESC;
				}
				listData.SortBook(result);
			}
			else {
				if (result.sortType == SortMenu.TYPE.ALLCLEAR) {
					result.sortType = SortMenu.TYPE.RARE;
					result.orderType = SortMenu.ORDER_TYPE.DESC;
				}
				listData.SortCharacter(result);
			}
			sortStatus	= result;

			// リストの再取得
			UpdateList();

			// ソートタイプを保存
			SaveSortParam();
		}
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
	}

	//------------------------------------------------------------------

	// アクセ分解のビューを開く
	public void OnClickShowAccesoryView()
	{
		// The accessory view replaces the character view. SetBtnMask marks the button of whichever
		// view is active, and UpdateHeader hides the book background while the character view is
		// off.
		characterView.SetActive(false);
		accesoryView.Show();

		SetBtnMask();
		UpdateHeader();
	}
	// キャラ分解のビューを開く
	public void OnClickShowCharacterView()
	{
		characterView.SetActive(true);
		accesoryView.Hide();

		SetBtnMask();
		UpdateHeader();
	}

	// Viewの状態に応じて、キャラ/アクセサリ切り替えボタンのマスクをかける
	private void SetBtnMask()
	{
		// Each mask follows the active state of its own view.
		charMask.SetActive(characterView.activeSelf);
		acceMask.SetActive(accesoryView.gameObject.activeSelf);
	}
}
