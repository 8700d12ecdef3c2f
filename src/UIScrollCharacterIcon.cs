/*
 * Scroll list of character icon rows, built the same way as the accessory list, with an optional
 * PartyMemberData. Without a party, OnSelect keeps selectData as an ordered list capped by
 * multiSelectMax. With a party, taps fill and free the party's slots instead. The party's
 * observer, OnChangeMember, then re-marks the visible icons and rewrites every data's select value
 * from members.GetIndex. Init, which Awake runs, must come before AddIconData or Setup; it creates
 * dataSet and hooks the observer once.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラクターのスクロールリスト
/// </summary>
public class UIScrollCharacterIcon : MonoBehaviour
{
	[HideInInspector]
	public UIScrollView scrollView;
	[HideInInspector]
	public UIScrollContent scrollContent;

	[HideInInspector]
	public CharacterIconContainer.DataSet dataSet;


	// 各種プロパティ
	[SerializeField]
	private GameObject iconContainerPrefab;
	/// <summary>
	/// Read in Init to choose the row height given to scrollContent.
	/// </summary>
	[SerializeField]
	private bool isMini = false;
	[SerializeField]
	private PartyMemberData members;
	private bool initialize;

	// (複数)選択状態関連
	private CharacterIconAsset iconAsset;
	private int multiSelectMax;
	private List<CharacterIcon.Data> selectData = new List<CharacterIcon.Data>();
	private List<CharacterIconContainer> containers = new List<CharacterIconContainer>();
	private CharacterIconContainer firstIconContainer;

	// 選択コールバック
	public delegate void OnSelectCallback( CharacterIcon icon );
	public OnSelectCallback onSelect;
	public OnSelectCallback onSelectLong;
	public delegate void OnSimpleCallback();
	public OnSimpleCallback onUpdateMultiSelect;

	// 選択可能コールバック
	public delegate bool IsMultiSelectFilter( CharacterIcon icon );
	public static bool DefaultIsMultiSelect(CharacterIcon icon)
	{
		return true;
	}
	public IsMultiSelectFilter isMultiSelect = DefaultIsMultiSelect;

	// 覚醒マークを表示するか
	[SerializeField]
	private bool isEnableAwakeMark = true;

	void Awake()
	{
		Init();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		if( initialize )
			return;

		// 今の所、これらは全て同一のオブジェクトでなければならない
		scrollView = GetComponent<UIScrollView>();
		scrollContent = GetComponent<UIScrollContent>();
		// 仕方ないのでチェックしない

		scrollContent.itemSize = isMini ? 120 : 128; //８pxの余白つける

		dataSet = new CharacterIconContainer.DataSet()
		{
			isEnableAwakeMark = isEnableAwakeMark
		};

		if( members )
		{
			// Subscribed only behind the initialize guard, so the handler is added once per
			// component.
			members.observer += OnChangeMember;
		}

		initialize = true;
	}

	/// <summary>
	/// アイコンを追加
	/// </summary>
	public void AddIconData( CharacterIcon.Data data )
	{
		dataSet.Add( data );
		// Preselected data enters selectData and, when a party is set, is also added to members.
		if( 0 < data.select )
		{
			selectData.Add( data );
			if( members )
			{
				members.Add( data );
			}
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Setup( int numRows, CharacterIconAsset asset, int multiSelect = 0 )
	{
		this.iconAsset = asset;
		this.multiSelectMax = multiSelect;

		// コールバック設定
		scrollContent.onInitializeItem = OnInitializeItem;

		// アイテム数設定
		scrollContent.minIndex = 0;
		// numLine counts rows, so 4 rows give indices 0 to 3.
		scrollContent.maxIndex = dataSet.numLine - 1; // 0 始まりなので-1

		containers.Clear();

		// データを最大数分実体化（足りない場合は、データ最大数）
		// NOTICE:OnInitializeItemが実行される
		int count = System.Math.Min( dataSet.numLine, numRows );
		for( int i = 0; i < count; ++i ) {
			GameObject obj = NGUITools.AddChild( scrollView.gameObject, iconContainerPrefab );//UIScrollContent の子供になることが保障されている
			// Containers take the scroll view's layer.
			NGUITools.SetChildLayer( obj.transform, scrollView.gameObject.layer );

			// オーバーヘッド軽減のため初期化結果を使い回す
			OnInitializeItem( obj, 0, i );

			var container = obj.GetComponent<CharacterIconContainer>();
			containers.Add( container );

			// Set once and kept across later Setup and ClearAll calls, for GetIcon.
			if( firstIconContainer == null ) {
				firstIconContainer = container;
			}

		}
	}

	/// <summary>
	/// アイコンの再描画
	/// </summary>
	public void Redraw()
	{
		foreach ( var container in containers )
		{
			container.Redraw();
		}
	}

	/// <summary>
	/// ボタンの有効化
	/// </summary>
	public void SetupButtons( float expireTime = 0.5f, float infoDuraion = 0f )
	{
		foreach ( CharacterIconContainer container in containers ) {
			container.SetButtonParam( expireTime, infoDuraion );
		}
	}

	/// <summary>
	/// スクロールリストの項目を初期化
	/// </summary>
	public void OnInitializeItem( GameObject obj, int wrapIdx, int realIdx )
	{
		CharacterIconContainer icon = obj.GetComponent<CharacterIconContainer>();

		icon.onSelect = OnSelect;
		icon.onSelectLong = OnSelectLong;

		// realIdx picks the dataSet row; wrapIdx is not used.
		icon.SetLineData( dataSet.Get( realIdx ), iconAsset );
	}

	/// <summary>
	/// アイコンを押された
	/// </summary>
	public void OnSelect( CharacterIcon icon )
	{
		// With multiSelectMax 0, taps do no selection work and only reach onSelect.
		if( 0 < multiSelectMax )
		{
			// パーティメンバー編成に対応するか
			if( members == null )
			{
				// This branch works like the accessory list: it removes a pick and renumbers, or
				// adds one if under the limit and isMultiSelect allows it.
				if( icon.IsSelected() ) {
					// 選択解除
					icon.DeselectMark();
					selectData.Remove( icon.data );

					MultiSelectRenumber();
				} else {
					// 新規選択
					if( selectData.Count < multiSelectMax && isMultiSelect( icon ) )
					{
						selectData.Add( icon.data );
						icon.SelectMark( selectData.Count, false, 1f );
					}
				}
			}
			else
			{
				// This branch leaves selectData untouched, so GetMultiSelected, GetSelectDataCount
				// and GetSelectDataPrice reflect only data added as preselected.
				if( icon.IsSelected() ) {
					// 選択解除
					members.Remove( icon.data.select );
					icon.DeselectMark();
				} else {
					// 新規選択
					var index = members.EmptyIndex;
					if( index != -1 ) {
						icon.SelectMark( index, false, 1f );
						members.Add( icon.data );
					}
				}
			}

			if( onUpdateMultiSelect != null )
				onUpdateMultiSelect();
		}

		if( onSelect != null )
			onSelect( icon );
	}

	/// <summary>
	/// アイコンが長押しされた
	/// </summary>
	public void OnSelectLong( CharacterIcon icon )
	{
		if( onSelectLong != null )
			onSelectLong( icon );
	}

	/// <summary>
	/// パーティメンバーが更新された
	/// </summary>
	void OnChangeMember()
	{
		foreach (Transform t in scrollContent.childrens)
		{
			CharacterIconContainer cont = t.GetComponent<CharacterIconContainer>();
			if( cont != null )
			{
				foreach (CharacterIcon icon in cont.icons)
				{
					if( icon.data != null && 0 < icon.data.select )
					{
						// Reference comparison: an icon keeps its number only if the party still
						// holds this exact data object in the slot named by its select value;
						// otherwise its mark is removed.
						if( (object)members.GetData( icon.data.select ) == (object)icon.data )
							icon.Renumber( icon.data.select );
						else
							icon.DeselectMark();
					}
				}
			}
		}

		// Runs after the icon pass, so that pass compares against each data's previous select
		// value; this loop then sets select to members.GetIndex for every data row, including rows
		// not on screen.
		foreach( CharacterIconContainer.LineData ld in dataSet.lines )
		{
			foreach( CharacterIcon.Data data in ld.line )
			{
				if( data.select != members.GetIndex( data ) )
					data.select = members.GetIndex( data );
			}
		}
	}

	/// <summary>
	/// 複数選択での選択ナンバリング再提示
	/// </summary>
	public void MultiSelectRenumber()
	{
		int num = 1;
		// Numbers follow the child order and the icon order within each container, counting icons
		// whose data has a positive select.
		foreach( Transform obj in scrollContent.childrens )
		{
			CharacterIconContainer icon = obj.GetComponent<CharacterIconContainer>();
			if( icon != null )
			{
				foreach( CharacterIcon n in icon.icons )
				{
					if( n.data != null && 0 < n.data.select )
						n.Renumber( num++ );
				}
			}
		}
	}

	/// <summary>
	/// 選んだアイコンを取得
	/// </summary>
	public List<CharacterIcon.Data> GetMultiSelected()
	{
		return selectData;
	}

	/// <summary>
	/// 位置をリセットする
	/// </summary>
	public void ResetPosition()
	{
		scrollContent.SortBasedOnScrollMovement();
		// The content is sorted first so that the scroll view resets against the sorted rows.
		scrollView.ResetPosition();
	}

	/// <summary>
	/// 選択数
	/// </summary>
	public int GetSelectDataCount()
	{
		return selectData.Count;
	}

	/// <summary>
	/// 選択数の合計金額
	/// </summary>
	public int GetSelectDataPrice()
	{
		int price = 0;
		// Sums price over selectData only, e.g. picks priced 100 and 250 give 350.
		for( int i = 0; i < selectData.Count; ++i ) {
			CharacterIcon.Data data = selectData[ i ];
			price += data.price;
		}
		return price;
	}

	/// <summary>
	/// 選択状態を解除
	/// </summary>
	public void ResetSelectData()
	{
		// Removes marks from every displayed icon that has data, then empties selectData; party
		// slots are not touched.
		foreach( Transform obj in scrollContent.childrens )
		{
			CharacterIconContainer icon = obj.GetComponent<CharacterIconContainer>();
			if( icon != null )
			{
				foreach( CharacterIcon n in icon.icons )
				{
					if( n.data != null )
						n.DeselectMark();
				}
			}
		}
		selectData.Clear();
	}

	/// <summary>
	/// 全て外す
	/// </summary>
	public void ClearAll()
	{
		if( initialize )
		{
			// Skipped before Init, when dataSet does not exist yet.
			scrollContent.ResetAll();
			selectData.Clear();
			dataSet.Clear();
		}
	}

	public CharacterIcon GetIcon( int index )
	{
		CharacterIcon icon = null;
		// Null until Setup has created a container.
		if( firstIconContainer != null ) {
			icon = firstIconContainer.GetIcon( index );
		}
		return icon;
	}
}
