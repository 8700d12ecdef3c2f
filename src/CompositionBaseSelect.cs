/*
 * Lets the player pick one base item for composition from either the accessory list or the
 * character list. Characters can be shown as an icon grid or one per row; accessories only as an
 * icon grid. Init resets the view and filters and loads the per-scene sort settings from
 * PlayerPrefs. Show and the mode and view switches call SetupList, which sets labels and filter
 * buttons and then calls UpdateList to sort, fill itemData and create at most numCacheItem row
 * containers. The variable-content scroller then calls OnInitializeItem, OnItemSize, OnRealIndex
 * and OnRealItemPos, which fill and place rows from that same itemData list. A click ends
 * selection through OnFinish, a long press opens a detail scene, and a sort choice comes back
 * through OnSelectedSort, which also saves it.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

//! 素材選択系汎用コンポジット
public class CompositionBaseSelect : CompositionContents
{
	// ========================================================================
	// 内部定義
	// ========================================================================
	public enum VIEWTYPE : int{
		ICON = 0, 	//!< アイコン表示
		LIST = 1, 	//!< リスト表示
	}

	// ========================================================================
	// 変数
	// ========================================================================
	[SerializeField] public	UILabel charCount;
	[SerializeField] public	UILabel sortButtonLabel;
	[SerializeField] public	UIScrollView scrollView;
	[SerializeField] public	UISlider slider;
	[SerializeField] public	GameObject charaPrefab;
	[SerializeField] public	GameObject listPrefab;
	[SerializeField] public	GameObject accsPrefab;
	[SerializeField] public	GameObject charaMask;
	[SerializeField] public	GameObject accsMask;
	[SerializeField] public	UIScrollVariableContent variableContent;
	[SerializeField] public	UILabel infoLabel;
	[SerializeField] public	Commons.LongTap viewButton;
	[SerializeField] public	UISprite viewSprite;
	[SerializeField] public 	UILabel cmpLabel;

	/// <summary>
	/// Filter toggles; each toggle's GameObject name must parse as an integer, which OnValueChange
	/// and UpdateList use as the value matched against a character's attr.
	/// </summary>
	public List<UIToggle> toggles = new List<UIToggle>();

	/// <summary>
	/// First item clicked since the last SetupList; later clicks are ignored until SetupList clears
	/// it.
	/// </summary>
	private	IconInterface 	selectItem;
	private SortMenu.Result	sortCharStatus;
	private SortMenu.Result	sortAccsStatus;

	/// <summary>
	/// Upper bound on row containers instantiated per rebuild; further rows are served by the
	/// scroller reusing these containers.
	/// </summary>
	private int numCacheItem = 14;
	/// <summary>
	/// Last resolved sort type and order for each list, substituted by UpdateList whenever a sort
	/// result arrives with type BASIC.
	/// </summary>
	private SortMenu.TYPE beforeCharSortType = SortMenu.TYPE.RARE;
	private SortMenu.ORDER_TYPE beforeCharOrderType = SortMenu.ORDER_TYPE.DESC;
	private SortMenu.TYPE beforeAccsSortType = SortMenu.TYPE.RARE;
	private SortMenu.ORDER_TYPE beforeAccsOrderType = SortMenu.ORDER_TYPE.DESC;
	private List<int> filters = new List<int>();
	/// <summary>
	/// Flat list of the visible entries in display order, shared by UpdateList and every scroller
	/// callback; holds Accessory objects in accessory mode and Char objects otherwise.
	/// </summary>
	private List<object> itemData = new List<object>();
	private VIEWTYPE viewType;
	/// <summary>
	/// First row container created while the tutorial flag was set; read by GetCharIcon.
	/// </summary>
	private ItemContainer firstContainer;
	/// <summary>
	/// Fixed row height in icon view, used to convert between scroll position and row index.
	/// </summary>
	private int iconHeight = 120;

	/// <summary>
	/// Prefs keys are prefixed with the parent SceneRoot's scene id, so each scene hosting this
	/// panel keeps its own sort settings; a SceneRoot parent must exist.
	/// </summary>
	private string sortCharKey {
		get { return GetComponentInParent<SceneRoot>().sceneId.ToString() + ":CharacterBaseSort"; }
	}
	private string orderCharKey {
		get { return GetComponentInParent<SceneRoot>().sceneId.ToString() + ":CharacterBaseOrder"; }
	}
	private string sortAccsKey {
		get { return GetComponentInParent<SceneRoot>().sceneId.ToString() + ":AccessoryBaseSort"; }
	}
	private string orderAccsKey {
		get { return GetComponentInParent<SceneRoot>().sceneId.ToString() + ":AccessorybaseOrder"; }
	}

	// ========================================================================
	// モノビヘイビア
	// ========================================================================
	public void Awake()
	{
		// The scroller callbacks must be wired before the first UpdateList, because the rows it
		// creates are later refilled and positioned through them.
		variableContent.onInitializeItem = OnInitializeItem;
		variableContent.onItemSize = OnItemSize;
		variableContent.onRealIndex = OnRealIndex;
		variableContent.onRealItemPos = OnRealItemPos;
	}

	//! コンテンツ初期化
	public override void Init( Composition comp )
	{
		base.Init( comp );

		// Every Init returns to icon view.
		viewType = VIEWTYPE.ICON;

		// ソートステータスの読み込み
		LoadSortParam();

		// フィルター初期化
		filters.Clear();
		// Only the toggle states and the filter list are reset here; the list itself is rebuilt
		// later when Show runs SetupList.
		foreach( UIToggle toggle in toggles ) {
			toggle.value = false;
		}
	}

	//! ソートパラメータセーブ/ロード
	public void LoadSortParam()
	{
		if( sortCharStatus == null ) {
			sortCharStatus = new SortMenu.Result( SortMenu.MODE.CHAR );
		}
		// A missing key yields 1 for both sort type and order; the Result objects are reused
		// across calls, so anything holding them sees the reloaded values.
		sortCharStatus.sortType  = (SortMenu.TYPE)PlayerPrefs.GetInt( sortCharKey, 1 );
		sortCharStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt( orderCharKey, 1 );

		if( sortAccsStatus == null ) {
			sortAccsStatus = new SortMenu.Result( SortMenu.MODE.EQUIPMENT );
		}
		sortAccsStatus.sortType  = (SortMenu.TYPE)PlayerPrefs.GetInt( sortAccsKey, 1 );
		sortAccsStatus.orderType = (SortMenu.ORDER_TYPE)PlayerPrefs.GetInt( orderAccsKey, 1 );
	}

	/// <summary>
	/// Writes only the statuses that exist; called after a sort choice, so the value UpdateList
	/// resolved from BASIC is what gets stored.
	/// </summary>
	public void SaveSortParam()
	{
		if( sortCharStatus != null ) {
			PlayerPrefs.SetInt( sortCharKey, (int)sortCharStatus.sortType );
			PlayerPrefs.SetInt( orderCharKey, (int)sortCharStatus.orderType );
		}

		if( sortAccsStatus != null ) {
			PlayerPrefs.SetInt( sortAccsKey, (int)sortAccsStatus.sortType );
			PlayerPrefs.SetInt( orderAccsKey, (int)sortAccsStatus.orderType );
		}
	}

	//! コンテンツ処理開始
	public override void Show( AssetBundleLoader loader, OnFinishCallback callback )
	{
		base.Show( loader, callback );

		SetupList();
	}

	public void OnChangeMode( GameObject obj )
	{
		// Any button name other than accs selects the character (SKILL_BOOK) mode; pressing the
		// button of the active mode does nothing.
		Composition.MODE tmpMode = ( obj.name == "accs" )? Composition.MODE.ACCESSORY : Composition.MODE.SKILL_BOOK;
		if( cmpMode == tmpMode ) {
			return;
		}

		cmpMode = tmpMode;
		if( cmpMode == Composition.MODE.ACCESSORY ) {
			sortButtonLabel.text = SortMenu.Utility.getSortString( sortAccsStatus );
		} else {
			sortButtonLabel.text = SortMenu.Utility.getSortString( sortCharStatus );
		}
		SetupList();
	}

	public void OnChangeViewType()
	{
		// Flips between the two views and rebuilds; in accessory mode the switch button is hidden,
		// so this is reached from the character list.
		viewType = (viewType == VIEWTYPE.ICON)? VIEWTYPE.LIST : VIEWTYPE.ICON;
		SetupList();
	}

	private void SetupList()
	{
		if( cmpMode == Composition.MODE.ACCESSORY ) {
			// アクセサリモード
			charaMask.SetActive( false );
			accsMask.SetActive( true );

			// 素材数
			charCount.text = string.Format( "{0}/{1}", compData.accessories.Count, compData.userMaxAcces );

			// 案内文言
			infoLabel.text = Localization.Get( "CMPS_SELECT_BASE_ACCE" );

			// アイテムビュー切り替えボタン非表示
			viewButton.gameObject.SetActive( false );
			
			// フィルター
			foreach( UIToggle toggle in toggles ) {
				// Filters are cleared and their buttons disabled because the accessory list is
				// never filtered by attribute.
				toggle.value = false;
				UIButton btn = toggle.GetComponent<UIButton>();
				btn.isEnabled = false;
			}
			
			// ソート済みアイテムリストを生成
			UpdateList( sortAccsStatus );

		} else {
			// otherwise ------------------------------
			charaMask.SetActive( true );
			accsMask.SetActive( false );

			// 素材数
			charCount.text = string.Format( "{0}/{1}", compData.materials.Count, compData.userMaxCards );

			// 案内文言
			infoLabel.text = Localization.Get( "CMPS_SELECT_BASE_CHARA" );

			// アイテムビュー切り替えボタン
			viewButton.gameObject.SetActive( true );
			viewSprite.spriteName = (viewType == VIEWTYPE.ICON)? "mark_change2" : "mark_change";

			// フィルター
			foreach( UIToggle toggle in toggles ) {
				// Toggles are cleared on each rebuild, so switching mode or view always starts
				// with no filter checked.
				toggle.value = false;
				UIButton btn = toggle.GetComponent<UIButton>();
				btn.isEnabled = true;
			}

			// ソート済みアイテムリストを生成
			UpdateList( sortCharStatus );
		}

		// レア率情報表示
		if( !string.IsNullOrEmpty( compData.rate_info )) {
			cmpLabel.gameObject.SetActive( true );
			cmpLabel.text = compData.rate_info;
		} else {
			cmpLabel.gameObject.SetActive( false );
		}
		
		// Clears the pending selection so the next click in the rebuilt list is accepted.
		selectItem = null;
	}

	// 選択時処理
	private void OnSelect( IconInterface item )
	{
		// 選択状態の表示
		if( selectItem == null ) {
			// Accepts only the first click, so repeated taps before a rebuild cannot reach
			// OnFinish twice.
			selectItem = item;
			OnSelected();
		}
	}

	private void OnSelected()
	{
		if( selectItem != null ) {

			// 選択フラグをクリア
			foreach( var mat in compData.materials ) {
				mat.select = 0;
			}
			foreach( var sb in compData.books ) {
				sb.select = 0;
			}			
			foreach( var acc in compData.accessories ) {
				acc.select = 0;
			}

			// 送信用素材指定
			this.matType = Composition.MATTYPE.CHAR;

			this.resetFilter = true;

			// 選択終了
			OnFinish( selectItem );
		}
	}

	private void OnSelectLong( IconInterface item )
	{
		CharacterIcon charIcon;
		CompositionCharItemFrame charFrame;
		AccessoryIcon accIcon;

		// Components are checked in the order icon, list frame, accessory; character details open
		// only when mid is nonzero and cid is non-empty, while accessory details open without a
		// check.
		if( (charIcon = item.GetComponent<CharacterIcon>()) != null ) {
			if( charIcon.data.mid != 0 && !string.IsNullOrEmpty( charIcon.data.cid )) {
				// キャラクター詳細
				CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
				param.parent = this;
				param.mid = charIcon.data.mid;
				param.cid = charIcon.data.cid;
				MonoSingleton<SceneManager>.instance.AddScene( SceneId.CharacterDetail, param );
			}
		} else if( (charFrame = item.GetComponent<CompositionCharItemFrame>()) != null ) {
			if( charFrame.data.mid != 0 && !string.IsNullOrEmpty( charFrame.data.cid )) {
				// キャラクター詳細
				CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
				param.parent = this;
				param.mid = charFrame.data.mid;
				param.cid = charFrame.data.cid;			
				MonoSingleton<SceneManager>.instance.AddScene( SceneId.CharacterDetail, param );
			}
		} else if( (accIcon = item.GetComponent<AccessoryIcon>()) != null ) {
			// アクセサリ詳細
			AcceDetail.BootParam param = new AcceDetail.BootParam();
			param.parent = this;
			param.eid = accIcon.data.eid;
			MonoSingleton<SceneManager>.instance.AddScene( SceneId.AcceDetail, param );
		}
	}

	public void OnClickSkill( CompositionCharItemFrame frame, MasterData.Skill skill )
	{
		SkillDetail.BootParam param = new SkillDetail.BootParam();
		param.skillId = skill.id;
		MonoSingleton<SceneManager>.instance.AddScene( SceneId.SkillDetail, param );
	}

	// ---------------------------------------------------------------------------------
	// 個別リロックコールバック
	// ---------------------------------------------------------------------------------
	public override void OnChangeLockState( string cid, bool lockState )
	{
		// ロック状態変更(リスト部分のみ更新)
		if( cmpMode == Composition.MODE.ACCESSORY ) {

			// In this mode the cid argument is matched against the accessory's eid; only the first
			// match is updated.
			foreach( CompositionData.Accessory acc in compData.accessories ) {
				if( acc.eid == cid ) {
					acc.flock = lockState? 1 : 0;

					// 選択状態を解除
					acc.select = 0;
					
					break;
				}
			}

			// Only rows currently instantiated are refreshed; entries scrolled out of view pick up
			// the new flock when OnInitializeItem fills them again, and hidden slots have null
			// data so they are skipped.
			foreach( Transform child in variableContent.childrens ) {
				ItemContainer container = child.GetComponent<ItemContainer>();
				if( container != null ) {
					IList<AccessoryIcon> icons = container.Items<AccessoryIcon>();
					foreach( AccessoryIcon icon in icons ) {
						if( icon.data != null && icon.data.eid == cid ) {
							icon.Init( icon.data, accsAsset );
							// ソート表示
							if( !string.IsNullOrEmpty( icon.data.sortDispParam )) {
								icon.SetSecondName( icon.data.sortDispParam );
							}
							break;
						}
					}
				}
			}

		} else {

			// Updates the first character with that cid; later re-inits read this changed data.
			foreach( CompositionData.Char mat in compData.materials ) {
				if( mat.cid == cid ) {
					mat.flock = lockState? 1 : 0;

					// 選択状態を解除
					mat.select = 0;
					
					break;
				}
			}

			foreach( Transform child in variableContent.childrens ) {
				ItemContainer container = child.GetComponent<ItemContainer>();
				if( container != null ) {
					IList<CharacterIcon> icons = container.Items<CharacterIcon>();
					foreach( CharacterIcon icon in icons ) {
						if( icon.data != null && icon.data.cid == cid ) {
							icon.Init( icon.data, charaAsset );
							// ソート表示
							if( !string.IsNullOrEmpty( icon.data.sortDispParam )) {
								icon.SetSecondName( icon.data.sortDispParam );
							}
							break;
						}
					}
				}
			}
		}
	}

	// ---------------------------------------------------------------------------------
	// ValueChangeイベント
	// ---------------------------------------------------------------------------------
	public void OnValueChange()
	{
		bool changed = false;
		foreach( UIToggle toggle in toggles ) {
			// int.Parse throws if a toggle name is not numeric.
			int val = int.Parse( toggle.name );
			if( toggle.value ) {
				if( !filters.Contains( val )) {
					filters.Add( val );
					changed = true;
				}
			} else {
				if( filters.Contains( val )) {
					filters.Remove( val );
					changed = true;
				}
			}
		}
		
		// The list is rebuilt only when the filter set actually changed, using the sort status of
		// the current mode.
		if( changed ) {
			UpdateList( (cmpMode == Composition.MODE.SKILL_BOOK)? sortCharStatus : sortAccsStatus );
		}
	}

	// ---------------------------------------------------------------------------------
	// リスト更新
	// ---------------------------------------------------------------------------------
	public void UpdateList( SortMenu.Result result, bool isInit = false )
	{
		if( result == null ) {
			return;
		}
		// BASIC is never applied as a sort: it is overwritten in place with the previous type and
		// order for this mode, and that resolved value is stored at the end.
		if( result.sortType == SortMenu.TYPE.BASIC ) {
			result.sortType = ( cmpMode == Composition.MODE.SKILL_BOOK )? beforeCharSortType : beforeAccsSortType;
			result.orderType = ( cmpMode == Composition.MODE.SKILL_BOOK )? beforeCharOrderType : beforeAccsOrderType;
		}

		// ソート索引生成
		if( cmpMode == Composition.MODE.SKILL_BOOK ) {
			compData.SortCharacter( result );
		} else {
			compData.SortAccessory( result );
		}

		// フィルター済みインデックスを生成
		List<int> filterTypes = new List<int>();
		foreach( UIToggle toggle in toggles ) {
			if( toggle.value ) {
				int val = int.Parse( toggle.name );
				filterTypes.Add( val );
			}
		}

		// 一度全部削除する
		NGUITools.DestroyChildren( variableContent.transform );

		int columns;
		int count;
		itemData.Clear();
		if( cmpMode == Composition.MODE.ACCESSORY ) {
			// アクセ育成モードは威力武器のみ
			foreach( CompositionData.Accessory acc in compData.accessories.Where( acc => acc.type == 0 )) {
				if( !isInit ) {
					// Unless isInit is set, selection is reset to -1 during the tutorial and 0
					// otherwise, and UpdateState runs on each listed entry.
					acc.select = MonoSingleton<ProtocolManager>.instance.isTutorial? -1 : 0;
					acc.UpdateState();
				}

				// ソート表示
				acc.sortDispParam = acc.getSecondName( result.sortType );

				// 一覧に追加する
				itemData.Add( acc );
			}
			// アクセサリは横に５つ並ぶ
			columns = 5;

		} else {
			// その他の場合は師団除く
			float size = 0;
			// Only NORMAL-type (player) characters are listed; characters missing from master data still
			// pass.
			foreach( CompositionData.Char chara in compData.materials ) {
				// 師団のキャラは除外する
				MasterData.Character m = MonoSingleton<DataManager>.instance.GetCharacter( chara.mid );
				if( m != null && m.type != MasterData.Character.TYPE.NORMAL ) {
					continue;
				}

				if( !isInit ) {
					chara.select = MonoSingleton<ProtocolManager>.instance.isTutorial? -1 : 0;
					chara.UpdateState();
				}
				// An empty filter set shows every character; otherwise attr must equal one of the
				// checked toggle values.
				if( filterTypes.Count == 0 || filterTypes.Contains( chara.attr )) {
					// ソート表示
					chara.sortDispParam = chara.getSecondName( result.sortType );

					// SIZE/POS
					if( viewType == VIEWTYPE.LIST ) {
						// List view stacks rows downward with negative positions: pos is the
						// negated running total of heights, the row's bottom edge. Heights 200
						// then 250 give pos -200 and -450.
						chara.size = CompositionCharItemFrame.GetHeight( chara );
						size -= chara.size;
						chara.pos = size;
					}
					// 一覧に追加する
					itemData.Add( chara );
				}
			}

			// キャラ一覧はアイコン表示で横に５つ並ぶ
			columns = ( viewType == VIEWTYPE.ICON )? 5 : 1;
		}

		// スクロールビュー側から総数を算出させておく
		count = itemData.Count / columns + ( itemData.Count % columns > 0? 1 : 0 );
		variableContent.maxIndex = count;

		// アイテムを生成
		int numCreate = Mathf.Min( count, numCacheItem );
		for( int i = 0; i < numCreate; i++ ) {
			ItemContainer container = ItemContainer.Create( variableContent.gameObject );
			if( cmpMode == Composition.MODE.ACCESSORY ) {
				for( int j = 0; j < columns; j++ ) {
					AccessoryIcon accIcon = container.AddItem<AccessoryIcon>( container.gameObject, accsPrefab );
					accIcon.onClickCallback = OnSelect;
					accIcon.onClickLongCallback = OnSelectLong;
				}

			} else {

				if( viewType == VIEWTYPE.LIST ) {
					container.pivot = UIWidget.Pivot.Top;
					container.itemHeight = 200;
				}

				for( int j = 0; j < columns; j++ ) {
					if( viewType == VIEWTYPE.ICON ) {
						CharacterIcon charIcon = container.AddItem<CharacterIcon>( container.gameObject, charaPrefab );
						charIcon.onClickCallback = OnSelect;
						charIcon.onClickLongCallback = OnSelectLong;

					} else {
						CompositionCharItemFrame charFrame = container.AddItem<CompositionCharItemFrame>( container.gameObject, listPrefab );
						charFrame.onClickCallback = OnSelect;
						charFrame.onClickLongCallback = OnSelectLong;
						charFrame.onClickSkillCallback = OnClickSkill;
					}
				}
			}

			// コンテナの座標調整
			container.ResetPosition();

			// コンテナを初期化
			OnInitializeItem( container.gameObject, 0, i );

			// 実質的に最初に生成したコンテナを保持しておく
			if( MonoSingleton<ProtocolManager>.instance.isTutorial ) {
				// Recorded only while the tutorial flag is set, and only for row 0.
				if( i == 0 ) {
					firstContainer = container;
				}
			}
		}

		variableContent.SortBasedOnScrollMovement();
		scrollView.ResetPosition();

		// 情報保存
		if( cmpMode == Composition.MODE.SKILL_BOOK ) {
			sortCharStatus = result;
			beforeCharSortType = result.sortType;
			beforeCharOrderType = result.orderType;

		} else {
			sortAccsStatus = result;
			beforeAccsSortType = result.sortType;
			beforeAccsOrderType = result.orderType;
		}

		// ステータス更新
		sortButtonLabel.text = SortMenu.Utility.getSortString( result );
	}

	// ---------------------------------------------------------------------------------
	// アイテムデータ変更
	// ---------------------------------------------------------------------------------
	public void OnInitializeItem( GameObject obj, int wrapIndex, int realIndex )
	{
		ItemContainer container = obj.GetComponent<ItemContainer>();
		int count = container.Count;
		for( int i = 0; i < count; i++ ) {
			// Row realIndex covers items count*realIndex up to count*realIndex+count-1; with 5
			// slots, row 2 covers 10 to 14, and with 12 items slots 12 to 14 are hidden and their
			// data nulled so lock refreshes skip them.
			int index = count * realIndex + i;

			if( cmpMode == Composition.MODE.ACCESSORY ) {
				// アイテムアイコン
				AccessoryIcon accIcon = container.Item<AccessoryIcon>( i );
				if( index < itemData.Count ) {
					accIcon.gameObject.SetActive( true );
					CompositionData.Accessory data = itemData[index] as CompositionData.Accessory;
					accIcon.Init( data, accsAsset );
					// ソート表示
					if( !string.IsNullOrEmpty( data.sortDispParam )) {
						accIcon.SetSecondName( data.sortDispParam );
					}
				} else {
					accIcon.gameObject.SetActive( false );
					accIcon.data = null;
				}

			} else if( viewType == VIEWTYPE.ICON ) {
				// アイテムアイコン
				CharacterIcon charIcon = container.Item<CharacterIcon>( i );
				if( index < itemData.Count ) {
					charIcon.gameObject.SetActive( true );
					CompositionData.Char data = itemData[index] as CompositionData.Char;
					charIcon.Init( data, charaAsset );
					// ソート表示
					if( !string.IsNullOrEmpty( data.sortDispParam )) {
						charIcon.SetSecondName( data.sortDispParam );
					}
				} else {
					charIcon.gameObject.SetActive( false );
					charIcon.data = null;
				}

			} else {
				// アイテムアイコン
				CompositionCharItemFrame charFrame = container.Item<CompositionCharItemFrame>( i );
				if( index < itemData.Count ) {
					charFrame.gameObject.SetActive( true );
					CompositionData.Char data = itemData[index] as CompositionData.Char;
					charFrame.Init( data, charaAsset );
				} else {
					charFrame.gameObject.SetActive( false );
					charFrame.data = null;
				}
			}
		}
	}

	/// <summary>
	/// The sort menu opens with the current mode's status and reports back through OnSelectedSort.
	/// </summary>
	public void OnClickSortMenu()
	{
		// ソートメニュー起動
		SortMenu.BootParam param = new SortMenu.BootParam();
		param.onSelected = OnSelectedSort;
		param.initStatus = ( cmpMode == Composition.MODE.ACCESSORY )? sortAccsStatus : sortCharStatus;
		MonoSingleton<SceneManager>.instance.AddScene( SceneId.SortMenu, param );
	}

	/// <summary>
	/// Order matters: UpdateList resolves BASIC and stores the result before SaveSortParam writes
	/// it.
	/// </summary>
	public void OnSelectedSort( SortMenu.Result result )
	{
		UpdateList( result );

		SaveSortParam();

		// ソート終了処理
		MonoSingleton<SceneManager>.instance.RemoveScene( SceneId.SortMenu );
	}

	public CharacterIcon GetCharIcon( int index )
	{
		// firstContainer is only set by a rebuild made during the tutorial; the index is a slot
		// within that first row.
		return firstContainer.Item<CharacterIcon>( index );
	}

	// 表示領域サイズ
	public int OnItemSize( int realIndex )
	{
		// In list view there is one item per row, so realIndex is also the item index and its
		// precomputed height applies; every other case uses fixed-height rows.
		if( cmpMode == Composition.MODE.SKILL_BOOK && viewType == VIEWTYPE.LIST ) {
			CompositionData.Char chara = itemData[realIndex] as CompositionData.Char;
			return (int)chara.size;
		}
		return iconHeight;
	}

	// 座標からインデックス算出
	public int OnRealIndex( float pos )
	{
		if( cmpMode == Composition.MODE.SKILL_BOOK && viewType == VIEWTYPE.LIST ) {
			// Returns the first entry whose bottom edge lies below pos: with bottoms -200 and
			// -450, pos -300 yields 1. A pos above the first row, or past the last one, yields 0.
			for( int i = 0; i < itemData.Count; i++ ) {
				CompositionData.Char chara = itemData[i] as CompositionData.Char;
				if( chara.pos < pos ) {
					return i;
				}
			}
			return 0;
		}
		// Icon view: pos -250 gives 250 / 120 = row 2.
		return (int)Mathf.Abs( pos ) / iconHeight;
	}

	// インデックスから座標算出
	public float OnRealItemPos( int realIndex )
	{
		if( cmpMode == Composition.MODE.SKILL_BOOK && viewType == VIEWTYPE.LIST ) {
			if( realIndex >= 0 && realIndex < itemData.Count ) {
				CompositionData.Char chara = itemData[realIndex] as CompositionData.Char;
				// pos + size is the row's top edge: with heights 200 and 250, row 1 starts at
				// -200. Indexes out of range give 0.
				return (int)( chara.pos + chara.size );
			}
			return 0;
		}
		// Icon rows step down by iconHeight: row 3 sits at -360.
		return -iconHeight * realIndex;
	}
}
