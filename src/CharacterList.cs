/**
* @file   CharacterList.cs
* @brief  キャラクター一覧スクリプトクラス
*/
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
* @brief キャラクター一覧スクリプトクラス
*/
public class CharacterList : PopupParentInterface {
	/**
    * @brief キャラクター一覧共通パラメータ
    */
	public class BootParam {
		public string cid;	///< キャラクターID
		public BootParam(string cid) {
			this.cid = cid;
		}
	}

	/** 表示タイプ*/
	enum VIEWTYPE{
		ICON,
		LIST
	}

	/** キャッシュクリアするアイテム数*/
	int numCacheItem = 14;
	/// <summary>
	/// Fixed row height in icon mode, used by onItemSize, onRealIndex and onRealItemPos to convert
	/// between scroll position and row index.
	/// </summary>
	const int iconHeight = 120;

	[SerializeField] AssetBundleLoader loader;			///< アセットバンドルローダー

	[SerializeField] GameObject	main;					///< メイン表示オブジェクト
	[SerializeField] GameObject	charaView;				///< ページ背景オブジェクト
	[SerializeField] GameObject	bookView;				///< ページ背景オブジェクト
	[SerializeField] GameObject	charaMask;              ///< キャラページ被さるマスク
	[SerializeField] GameObject	bookMask;               ///< スキルブックページ被さるマスク
	[SerializeField] GameObject	changeViewTypeButton;	///< 表示タイプを切り替えるボタン
	[SerializeField] UISprite	viewTypeSprite;			///< 表示タイプを切り替えるボタン
	[SerializeField] GameObject charaPrefab;			///< キャラクターアイコンプレハブ
	[SerializeField] GameObject listPrefab;				///< キャラクターリストプレハブ
	[SerializeField] UIScrollVariableContent variableContent;///< スクロールラジオボタン
	[SerializeField] UIScrollView charaScrollView;		///< スクロールビュー
	[SerializeField] public GameObject bookPrefab;				///< スキルブックプレハブ
	[SerializeField] UIScrollView bookScrollView;		///< スクロールビュー
	[SerializeField] UILabel charCount;	
	[SerializeField] UILabel sortButtonLabel;			///< ソート画面に遷移するボタン

	CharacterIconAsset iconAsset;						///< キャラクターアイコンアセット
	CharacterListData.CharList listData;				///< キャラクターリストデータ
	SortMenu.Result sortStatus;							///< ソート状態
	BootParam bootParam;								///< 起動パラメータ
	
	Composition.MATTYPE matType;						///< 表示タイプ（スキルブックか、キャラクターか）
	VIEWTYPE viewType;									///< キャラクター表示カテゴリー（アイコン、リスト）

	/// <summary>
	/// The sort keys are prefixed with the scene id of the enclosing SceneRoot, so each scene keeps
	/// its own saved sort and order in PlayerPrefs.
	/// </summary>
	string sortCharKey { get { return base.GetComponentInParent<SceneRoot>().sceneId + ":CharacterSort"; } }		///< ソート種別データキー文字列
	string orderCharKey { get { return base.GetComponentInParent<SceneRoot>().sceneId + ":CharacterOrder"; } }	///< ソート順データキー文字列
	string sortBookKey { get { return base.GetComponentInParent<SceneRoot>().sceneId + ":BookSort"; } }			///< スキルブックソート種別データキー文字列
	string orderBookKey { get { return base.GetComponentInParent<SceneRoot>().sceneId + ":BookOrder"; } }		///< スキルブックソート順データキー文字列
	
	/// <summary>
	/// Each toggle's GameObject name is parsed as an int and used as an attribute filter value;
	/// filters holds the values of the toggles that are on, and an empty list shows every
	/// attribute.
	/// </summary>
	[SerializeField] List<UIToggle> toggles = new List<UIToggle>();
	List<int> filters = new List<int>();
	public List<CompositionData.SkillBook> itemList = new List<CompositionData.SkillBook>();		///< スキルブック一覧
	/// <summary>
	/// Holds the characters that passed the filter, in display order; the recycled containers read
	/// from it by index.
	/// </summary>
	List<object>	itemData = new List<object>();									///< スキルブックデータ

	/// <summary>
	/// The first container created while the tutorial flag is set; it is assigned only once because
	/// of the null check.
	/// </summary>
	ItemContainer firstContainer;

	/**
    * @brief 初期化処理
    */
	void Awake() {
		main.gameObject.SetActive(false);
		iconAsset = new CharacterIconAsset(loader);
		// Hooks the variableContent callbacks so the scroll content can ask this class for row
		// contents, sizes and positions.
		variableContent.onInitializeItem = OnInitializeItem;
        variableContent.onItemSize = onItemSize;
        variableContent.onRealIndex = onRealIndex;
        variableContent.onRealItemPos = onRealItemPos;
	}

	/**
    * @brief 起動時の処理
    */
	public void OnStartScene(object param) {
		// A parameter that is not a BootParam leaves bootParam null, so no detail scene is opened
		// after loading.
		bootParam = param as BootParam;
		matType = Composition.MATTYPE.CHAR;
		LoadSortParam();

		ProtocolService.DefaultService protocol = new ProtocolService.DefaultService();
		protocol.url = "card/";
		// The response handler builds the list data, then defers showing the list until the loader
		// finishes; the onLoad handler clears itself first, so it runs only once.
		protocol.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response) {
			loader.Clear();
			listData = new CharacterListData.CharList((IDictionary<string, object>)response.responseObject.param, iconAsset);
			loader.onLoad.Add(new EventDelegate(delegate() {
				loader.onLoad.Clear();
				main.gameObject.SetActive(true);
				filters.Clear();
				foreach (UIToggle t in toggles)
				{
					t.value = false;
				}
				UpdateList();
				MonoSingleton<SceneManager>.instance.HideLoading();

				// When started with a cid, the detail scene for that character opens on top of the
				// list once loading finishes.
				if (bootParam != null && !string.IsNullOrEmpty(bootParam.cid))
				{
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, new CharacterDetailData.BootParam() { parent = this, cid = bootParam.cid, enableGodUp = true, enableCreateSkillbook = true });
				}
			}));
			loader.Load(true);
		};
		protocol.isLoading = false;
		ProtocolManager.Request(protocol);

		// The connection loading screen stays up until the onLoad handler calls HideLoading.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/**
    * @brief キャラクター表示カテゴリー（アイコン、リスト）ボタンが押下された
    */
	public void OnChangeType(GameObject obj) {
		// The button's GameObject name selects the mode: "book" means skill books and any other
		// name means characters. Pressing the current mode does nothing; otherwise the saved sort
		// for the new mode is loaded before redrawing.
		Composition.MATTYPE type = (obj.name == "book") ? Composition.MATTYPE.BOOK : Composition.MATTYPE.CHAR;
		if (matType == type) {
			return;
		}
		matType = type;
		LoadSortParam();
		UpdateList();
	}

	/** 表示切替のボタンのヘッダーを更新する。*/
	void UpdateHeader() {
		// Skill books have no icon/list switch, so its button is hidden; for characters, the
		// sprite shows the mark of the other layout.
		if (matType == Composition.MATTYPE.BOOK) {
			changeViewTypeButton.SetActive(false);
			charaView.SetActive(false);
			bookView.SetActive(true);
			charaMask.SetActive(false);
			bookMask.SetActive(true);
		} else {
			changeViewTypeButton.SetActive(true);
			viewTypeSprite.spriteName = (viewType == VIEWTYPE.ICON) ? "mark_change2" : "mark_change";
			charaView.SetActive(true);
			bookView.SetActive(false);
			charaMask.SetActive(true);
			bookMask.SetActive(false);
		}
	}

	/** ソートの条件を読み込む。*/
	void LoadSortParam() {
		if (matType == Composition.MATTYPE.BOOK) {
			sortStatus = new SortMenu.Result(SortMenu.MODE.BOOK);
			// GetInt returns 1 when no value has been saved under the key.
			sortStatus.bookType = (SortMenu.BOO_KTYPE)PlayerPrefs.GetInt(sortBookKey, 1);
			sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(orderBookKey, 1);
		} else {
			sortStatus = new SortMenu.Result(SortMenu.MODE.CHAR);
			sortStatus.sortType = (SortMenu.TYPE)PlayerPrefs.GetInt(sortCharKey, 1);
			sortStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt(orderCharKey, 1);
		}
	}

	/** ソートの条件を保存する。*/
	void SaveSortParam() {
		// Saves under the keys of the current mode, so the character and book sorts are kept
		// apart.
		if (sortStatus != null) {
			if (matType == Composition.MATTYPE.BOOK) {
				PlayerPrefs.SetInt(sortBookKey, (int)sortStatus.bookType);
				PlayerPrefs.SetInt(orderBookKey, (int)sortStatus.orderType);
			} else {
				PlayerPrefs.SetInt(sortCharKey, (int)sortStatus.sortType);
				PlayerPrefs.SetInt(orderCharKey, (int)sortStatus.orderType);
			}
		}
	}

	/** スキルブックを押下する。*/
	public void OnSelectBook(CompositionBook icon) {
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(icon.data.skillid, this, false, false));
	}

	/** ポップアップが開かれた。*/
	public override void OnOpenPopup() {
	}

	/** ポップアップが閉じられた。*/
	public override void OnClosePopup() {
	}

	/**　@brief スキルブックのロックボタンが押下された。　*/
	public override void OnChangeBookLockState(int skillid, bool lockState) {
		// Updates the data first, then re-inits only the matching book view, if there is one.
		foreach (CompositionData.SkillBook data in listData.bookList) {
			if (data.skillid == skillid) {
				data.flock = lockState ? 1 : 0;
				break;
			}
		}
		foreach (CompositionBook book in bookScrollView.GetComponentsInChildren<CompositionBook>(true)) {
			if (book.data != null && book.data.skillid == skillid) {
				book.Init(book.data, iconAsset);
				break;
			}
		}
	}

	/** @brief キャラクターのロックボタンが押下された */
	public override void OnChangeLockState(string cid, bool lockState) {
		// Marks the character locked or unlocked in the data and refreshes its state, then
		// re-inits only the visible icon or list frame with that cid; slots with null data are
		// skipped.
		foreach (CharacterListData.Char data in listData.charList) {
			if (data.cid == cid) {
				data.flock = lockState ? 1 : 0;
				data.UpdateState();
				break;
			}
		}
		foreach (Transform t in variableContent.childrens) {
			ItemContainer container = t.GetComponent<ItemContainer>();
			if (container != null) {
				if (viewType == VIEWTYPE.ICON || matType == Composition.MATTYPE.BOOK) {
					foreach (CharacterIcon icon in container.Items<CharacterIcon>()) {
						if (icon.data != null && icon.data.cid == cid) {
							icon.Init(icon.data, iconAsset);
							if (!string.IsNullOrEmpty(icon.data.sortDispParam)) {
								icon.SetSecondName(icon.data.sortDispParam);
							}
							break;
						}
					}
				} else {
					foreach (CompositionCharItemFrame item in container.Items<CompositionCharItemFrame>()) {
						if (item.data != null && item.data.cid == cid) {
							item.Init(item.data, iconAsset);
							break;
						}
					}
				}
			}
		}
	}

	/**
    * @brief リスト再描画
    */
	public void UpdateList() {
		UpdateHeader();
		sortButtonLabel.text = SortMenu.Utility.getSortString(sortStatus);
		
		if (matType == Composition.MATTYPE.BOOK) {
			listData.SortBook(sortStatus);

			// A book is dropped when its attribute is not in a non-empty filters list; when
			// bookfilter is set, action books need the SKILL bit and ability books need the
			// ABILITY bit to stay.
			itemList.Clear();
			foreach (CompositionData.SkillBook data in listData.bookList) {
				if (filters.Count != 0 && !filters.Contains(data.attr)) {
					continue;
				}
				if (sortStatus.bookfilter != SortMenu.BOOKTYPE.NONE) {
					if (((sortStatus.bookfilter & SortMenu.BOOKTYPE.SKILL) == 0) && (data.type == CompositionData.BOOKTYPE.ACTION)) {
						continue;
					}
					if (((sortStatus.bookfilter & SortMenu.BOOKTYPE.ABILITY) == 0) && (data.type == CompositionData.BOOKTYPE.ABILITY)) {
						continue;
					}
				}
				itemList.Add(data);
			}
			// Books go through a separate scroll view filled from itemList by
			// OnInitializeBookItem; the count label shows all owned books against maxBook, not the
			// filtered count.
			Commons.ScrollViewUtility.SetScrollView(bookScrollView, bookPrefab, itemList, OnInitializeBookItem, 16);
			charCount.text = Localization.Format("CMN_ITEM_HAVE_FRACTION_FORMAT", listData.bookList.Count, listData.maxBook);
		} else {
			// The character branch destroys the old containers and rebuilds itemData in sorted
			// order, skipping filtered attributes.
			itemData.Clear();
			NGUITools.DestroyChildren(variableContent.transform);
			float pos = 0;
			listData.SortCharacter(sortStatus);
			foreach (CharacterListData.Char data in listData.charList)
			{
				if (filters.Count != 0 && !filters.Contains(data.attr))
				{
					continue;
				}
				data.UpdateState();
				data.sortDispParam = data.getSecondName(sortStatus.sortType);
				// In list mode each item stores its height and the bottom edge of its slot, laid
				// out downward from 0: sizes 200 and 250 give pos -200 and -450.
				if(viewType == VIEWTYPE.LIST)				
				{
					data.size = CompositionCharItemFrame.GetHeight (data);
					pos -= data.size;
					data.pos = pos;
				}
				itemData.Add (data);
			}
			// The count label uses the full character list, not the filtered one.
			charCount.text = Localization.Format("CMN_ITEM_HAVE_FRACTION_FORMAT", listData.charList.Count, listData.maxChar);
			
			// Icon mode packs 5 characters per container row and list mode packs 1; maxIndex is
			// the row count rounded up, so 12 characters in icon mode give 2 + 1 = 3 rows.
			int containerNum = (viewType == VIEWTYPE.ICON) ? 5 : 1;
			int maxIndex = (itemData.Count / containerNum) + (itemData.Count % containerNum > 0 ?1:0);
			variableContent.maxIndex = maxIndex;
			// At most 10 containers are created; the scroll content reuses them for the other rows
			// through OnInitializeItem.
			int maxModel = Mathf.Min(maxIndex, 10);
			for (int outer = 0; outer < maxModel; outer++)
			{
				ItemContainer container = ItemContainer.Create(variableContent.gameObject);
				if(viewType == VIEWTYPE.LIST)				
				{
					container.pivot = UIWidget.Pivot.Top;
					container.itemHeight = 200;
				}
				for(int i = 0 ;i < containerNum;i++)
				{
					if(viewType == VIEWTYPE.ICON){
						CharacterIcon icon = container.AddItem<CharacterIcon>(container.gameObject, charaPrefab);
						icon.onClickCallback = OnSelect;
						icon.onClickLongCallback = OnSelect;
					}
					else{
						CompositionCharItemFrame list = container.AddItem<CompositionCharItemFrame>(container.gameObject, listPrefab);
						list.onClickCallback = OnSelect;
						list.onClickLongCallback = OnSelect;
						list.onClickSkillCallback = OnClickSkill;
					}
				}
				container.ResetPosition();
				// Fills each new container as row number outer.
				OnInitializeItem(container.gameObject, 0, outer);
				if (MonoSingleton<ProtocolManager>.instance.isTutorial && firstContainer == null)
				{
					firstContainer = container;
				}
			}
			variableContent.SortBasedOnScrollMovement ();
			charaScrollView.ResetPosition();
		}
	}

	/** @brief ラジオボタン再描画 */
	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx) {
		// Fills the container shown at row realIdx: slot i takes itemData[c * realIdx + i]. With 5
		// slots and 12 items, row 2 maps to indices 10 to 14, so the last three slots are hidden
		// and their data is set to null, which makes the lock and rarity updates skip them.
		ItemContainer container = obj.GetComponent<ItemContainer>();
		int c = container.Count;
		for (int i = 0; i < c; i++) {
			int index = (c * realIdx) + i;
			if (viewType == VIEWTYPE.ICON) {
				CharacterIcon icon = container.Item<CharacterIcon>(i);
				if (index < itemData.Count) {
					icon.gameObject.SetActive(true);
					CharacterListData.Char data = itemData[index] as CharacterListData.Char;
					icon.Init(data, iconAsset);
					if (!string.IsNullOrEmpty(data.sortDispParam)) {
						icon.SetSecondName(data.sortDispParam);
					}
				} else {
					icon.gameObject.SetActive(false);
					icon.data = null;
				}
			} else {
				CompositionCharItemFrame frame = container.Item<CompositionCharItemFrame>(i);
				if (index < itemData.Count) {
					frame.gameObject.SetActive(true);
					CharacterListData.Char data = itemData[index] as CharacterListData.Char;
					frame.Init(data, iconAsset);
				} else {
					frame.gameObject.SetActive(false);
					frame.data = null;
				}
			}
		}
	}

	/** @brief キャラクター選択 */
	void OnSelect(IconInterface item) {
		// Takes the data from whichever of an icon or a list frame was clicked and opens the
		// character detail for it; nothing happens if neither is found or the slot has no data.
		CharacterIconBase.Data data = null;
		CharacterIcon icon = item.GetComponent<CharacterIcon>();
		CompositionCharItemFrame frame = item.GetComponent<CompositionCharItemFrame>();
		if (icon != null) {
			data = icon.data;
		} else if (frame != null) {
			data = frame.data;
		}
		if (data != null) {
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, new CharacterDetailData.BootParam() {
				parent = this,
				mid = data.mid,
				cid = data.cid,
				enableGodUp = true,
				enableCreateSkillbook = true,
			});
		}
	}

	void OnClickSkill(CompositionCharItemFrame frame, MasterData.Skill skill) {
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillDetail, new SkillDetail.BootParam() {
			skillId = skill.id,
		});
	}

	/** スキルブック選択画面の再描画。*/
	void OnInitializeBookItem(GameObject obj, int wrapIndex, int realIndex) {
		// Binds the book at realIndex and routes its icon click to OnSelectBook.
		CompositionBook book = obj.GetComponent<CompositionBook>();
		book.Init(itemList[realIndex], iconAsset);
		book.onClickIconCallback = OnSelectBook;
	}

	/** @brief もどるボタンが押下された */
	public void OnClickCancel() {
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CharacterList);
	}

	/** @brief 戻るボタンが押下された */
	public void OnClickReturn() {
		OnClickCancel();
	}

	/** @brief ソートボタンが押下された */
	public void OnClickSortMenu() {
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, new SortMenu.BootParam() {
			onSelected = OnSelectedSort,
			initStatus = sortStatus
		});
	}

	/** @brief ソートフィルタボタンが押下された */
	public void OnValueChange() {
		// Syncs filters with the toggle states and reapplies the current sort only when a value
		// was added or removed.
		bool change = false;
		foreach (UIToggle t in toggles)
		{
			int v = int.Parse(t.name);
			if (t.value) {
				if (!filters.Contains(v)) {
					filters.Add(v);
					change = true;
				}
			} else if (filters.Contains(v)) {
				filters.Remove(v);
				change = true;
			}
		}
		if (change) {
			OnSelectedSort(sortStatus);
		}
	}

	/** @brief ソート完了時の処理 */
	public void OnSelectedSort(SortMenu.Result result) {
		
		// A NONE sort type is replaced by rarity descending; the result is then stored, saved to
		// PlayerPrefs and the list redrawn. The sort menu scene is removed even when result is
		// null.
		if (result != null) {
			if (matType == Composition.MATTYPE.BOOK) {
				if (result.bookType == SortMenu.BOO_KTYPE.NONE) {
					result.bookType = SortMenu.BOO_KTYPE.RARE;
					result.orderType = SortMenu.ORDER_TYPE.DESC;
				}
				listData.SortBook(result);
			} else {
				if (result.sortType == SortMenu.TYPE.NONE) {
					result.sortType = SortMenu.TYPE.RARE;
					result.orderType = SortMenu.ORDER_TYPE.DESC;
				}
				listData.SortCharacter(result);
			}
			sortStatus = result;
			SaveSortParam();
			UpdateList();
		}
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
	}
  
  	/**　@brief キャラクター詳細から、スピリット結晶を埋める、レアリティを変化させた時、キャラクターを変化させる */
  	public void OnChangeCharacterRarity (object obj)
  	{
  		// Every character with the detail's cid gets the new rare and maxlevel; the last match is
  		// then used to re-init the visible icon or list frame.
  		CharacterDetailData.Detail detail = obj as CharacterDetailData.Detail;
  		CharacterListData.Char data = null;
  		foreach (CharacterListData.Char char_data in listData.charList) {
			if (char_data.cid == detail.cid) {
				char_data.rare = detail.rare;
				char_data.maxlevel = detail.maxlevel;
  				data = char_data;
			}
		}
		foreach (Transform t in variableContent.childrens) {
			ItemContainer container = t.GetComponent<ItemContainer>();
			if (container != null) {
				if (viewType == VIEWTYPE.ICON || matType == Composition.MATTYPE.BOOK) {
					foreach (CharacterIcon icon in container.Items<CharacterIcon>()) {
						if (icon.data != null && icon.data.cid == detail.cid) {
							icon.Init(data, iconAsset);
							if (!string.IsNullOrEmpty(icon.data.sortDispParam)) {
								icon.SetSecondName(icon.data.sortDispParam);
							}
							break;
						}
					}
				} else {
					foreach (CompositionCharItemFrame item in container.Items<CompositionCharItemFrame>()) {
						if (item.data != null && item.data.cid == detail.cid) {
							item.Init(data, iconAsset);
							break;
						}
					}
				}
			}
		}
  	}

	/** @brief ビュータイプを変更する */
	public void OnChangeViewType() {
		// Switching layouts needs a full rebuild, because container slot counts and row mapping
		// differ between the two.
		viewType = (viewType == VIEWTYPE.ICON) ? VIEWTYPE.LIST : VIEWTYPE.ICON;
		UpdateList();
	}
    
    /** @brief リスト要素のサイズ*/
	int onItemSize(int realIndex)
	{
		// In list mode realIndex is an item index, since each row holds one character; icon rows
		// all have height iconHeight.
		if(viewType == VIEWTYPE.LIST)
		{
			CharacterListData.Char data = itemData[realIndex] as CharacterListData.Char;
			return (int)data.size;
		}
		return iconHeight;
	}

	/** @brief 指定された位置からrealIndexを取得する*/
	int onRealIndex(float pos)
	{
		// List mode returns the first item whose bottom edge lies below pos, which is the item
		// containing it: with bottoms at -200 and -450, pos -300 gives 1, and a pos below every
		// item gives 0. Icon mode divides the distance by the row height, so -250 gives row 2.
		if (viewType == VIEWTYPE.LIST) {
			for (int i = 0; i < itemData.Count; i++) {
				CharacterListData.Char data = itemData[i] as CharacterListData.Char;
				if (data.pos < pos) {
					return i;
				}
			}
			return 0;
		}
		return (int)Mathf.Abs(pos) / iconHeight;
	}

	/** @brief 指定されたrealIndexからアイテムのY座標を取得する*/
	float onRealItemPos(int realIndex)
	{
		// List mode returns the item's top edge, pos plus size (-200 for the second item in the
		// example above), and 0 for an out-of-range index; icon rows start at -120 times the row
		// index.
		if(viewType == VIEWTYPE.LIST)
		{
			if(0 <= realIndex && realIndex < itemData.Count){
				CharacterListData.Char data = itemData[realIndex] as CharacterListData.Char;
				return (int)(data.pos + data.size);
			}
			return 0;
		}

		// アイコン
		return -iconHeight * realIndex;
	}
}
