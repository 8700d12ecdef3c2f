/*
 * Drives a scroll list of accessory icon rows. Data is queued with AddIconData. Setup then creates
 * up to numRows container objects and binds each to a data row through OnInitializeItem, which is
 * also registered as scrollContent's row callback. Taps and long presses come back from the
 * containers to OnSelect and OnSelectLong. When Setup received a positive limit, OnSelect keeps
 * the ordered selectData list and the numbers shown on the icons, then forwards to the outside
 * callbacks. Init, which Awake runs, must come before AddIconData or Setup, because it creates
 * dataSet and finds the scroll components.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アクセサリーのスクロールリスト
/// </summary>
public class UIScrollAccessoryIcon : MonoBehaviour
{
	[HideInInspector]
	public UIScrollView scrollView;
	[HideInInspector]
	public UIScrollContent scrollContent;

	[HideInInspector]
	public AccessoryIconContainer.DataSet dataSet;

	[SerializeField]
	private GameObject iconContainerPrefab;
	/// <summary>
	/// Guards Init so that Awake plus a manual call build dataSet only once; ClearAll does nothing
	/// until it is set.
	/// </summary>
	private bool initialize;

	private AccessoryIconAsset iconAsset;
	private int multiSelectMax;
	/// <summary>
	/// Picked data in selection order; each entry's 1-based position is the number drawn on its
	/// icon's mark.
	/// </summary>
	private List<AccessoryIcon.Data> selectData = new List<AccessoryIcon.Data>();
	private List<AccessoryIconContainer> containers = new List<AccessoryIconContainer>();
	private AccessoryIconContainer firstIconContainer;

	// 選択コールバック
	public delegate void OnSelectCallback( AccessoryIcon icon );
	public OnSelectCallback onSelect;
	public OnSelectCallback onSelectLong;
	public delegate void OnSimpleCallback();
	public OnSimpleCallback onUpdateMultiSelect;

	// 選択可能コールバック
	public delegate bool IsMultiSelectFilter( AccessoryIcon icon );
	public static bool DefaultIsMultiSelect(AccessoryIcon icon)
	{
		return true;
	}
	/// <summary>
	/// Extra check applied only when adding a new multi-select pick; the default lets every icon
	/// through.
	/// </summary>
	public IsMultiSelectFilter isMultiSelect = DefaultIsMultiSelect;

	// 覚醒マークを表示するか
	[SerializeField]
	private bool isEnableIconAwakeMark = true;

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

		scrollContent.itemSize = 120;

		// AddIconData, Setup and OnInitializeItem all read this instance.
		dataSet = new AccessoryIconContainer.DataSet()
		{
			isEnableAwakeMark = isEnableIconAwakeMark
		};

		initialize = true;
	}

	/// <summary>
	/// アイコンを追加
	/// </summary>
	public void AddIconData( AccessoryIcon.Data data )
	{
		dataSet.Add( data );
		// Data that already carries a positive select value counts as preselected, so the
		// selection count and price include it from the start.
		if( 0 < data.select )
		{
			selectData.Add( data );
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Setup( int numRows, AccessoryIconAsset asset, int multiSelect = 0 )
	{
		this.iconAsset = asset;
		this.multiSelectMax = multiSelect;

		// コールバック設定
		scrollContent.onInitializeItem = OnInitializeItem;

		// アイテム数設定
		scrollContent.minIndex = 0;
		// numLine counts rows, not icons; e.g. 5 rows give indices 0 to 4.
		scrollContent.maxIndex = dataSet.numLine - 1; // 0 始まりなので-1

		containers.Clear();

		// データを最大数分実体化（足りない場合は、データ最大数）
		// NOTICE:OnInitializeItemが実行される
		int count = System.Math.Min( dataSet.numLine, numRows );
		// Every container created here goes on the Popup layer, while the character list uses the
		// scroll view's own layer.
		int layer = LayerMask.NameToLayer( "Popup" );
		for( int i = 0; i < count; ++i ) {
			GameObject obj = NGUITools.AddChild( scrollView.gameObject, iconContainerPrefab );//UIScrollContent の子供になることが保障されている
			NGUITools.SetChildLayer( obj.transform, layer );

			// オーバーヘッド軽減のため初期化結果を使い回す
			OnInitializeItem( obj, 0, i );

			containers.Add( obj.GetComponent<AccessoryIconContainer>() );

			// Set only once; Setup and ClearAll leave it as is, so GetIcon reads from the first
			// container ever created.
			if( firstIconContainer == null ) {
				firstIconContainer = obj.GetComponent<AccessoryIconContainer>();
			}
		}
	}

	/// <summary>
	/// ボタンの有効化
	/// </summary>
	public void SetupButtons( float expireTime = 0.5f, float infoDuraion = 0f )
	{
		foreach ( AccessoryIconContainer container in containers )
		{
			container.SetButtonParam( expireTime, infoDuraion );
		}
	}

	/// <summary>
	/// スクロールリストの項目を初期化
	/// </summary>
	public void OnInitializeItem( GameObject obj, int wrapIdx, int realIdx )
	{
		AccessoryIconContainer icon = obj.GetComponent<AccessoryIconContainer>();

		icon.onSelect = OnSelect;
		icon.onSelectLong = OnSelectLong;

		// realIdx picks the dataSet row; wrapIdx is not used.
		icon.SetLineData( dataSet.Get( realIdx ), iconAsset );
	}

	/// <summary>
	/// アイコンを押された
	/// </summary>
	public void OnSelect( AccessoryIcon icon )
	{
		// With multiSelectMax 0, the default, taps skip all selection bookkeeping and only reach
		// onSelect.
		if( 0 < multiSelectMax )
		{
			if( icon.IsSelected() ) {
				// 選択解除
				icon.DeselectMark();
				// Removing a pick shifts later ones down, so MultiSelectRenumber redraws the
				// numbers from 1 across the displayed icons.
				selectData.Remove( icon.data );

				MultiSelectRenumber();
			} else {
				// 新規選択
				if( selectData.Count < multiSelectMax && isMultiSelect( icon ) )
				{
					selectData.Add( icon.data );
					// The number shown is the new count, i.e. the pick's 1-based position.
					icon.SelectMark( selectData.Count, false, 1f );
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
	public void OnSelectLong( AccessoryIcon icon )
	{
		if( onSelectLong != null )
			onSelectLong( icon );
	}

	/// <summary>
	/// 複数選択での選択ナンバリング再提示
	/// </summary>
	public void MultiSelectRenumber()
	{
		int num = 1;
		// Numbers follow the order of the container children and of the icons in each, counting
		// only icons whose data has a positive select.
		foreach( Transform obj in scrollContent.childrens )
		{
			AccessoryIconContainer icon = obj.GetComponent<AccessoryIconContainer>();
			if( icon != null )
			{
				foreach( AccessoryIcon n in icon.icons )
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
	public List<AccessoryIcon.Data> GetMultiSelected()
	{
		return selectData;
	}

	/// <summary>
	/// 位置をリセットする
	/// </summary>
	public void ResetPosition()
	{
		scrollContent.SortBasedOnScrollMovement();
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
		for( int i = 0; i < selectData.Count; ++i ) {
			AccessoryIcon.Data data = selectData[ i ];
			price += data.price;
		}
		return price;
	}

	/// <summary>
	/// 選択状態を解除
	/// </summary>
	public void ResetSelectData()
	{
		// Marks are removed only on icons in existing containers; selectData is then emptied.
		foreach( Transform obj in scrollContent.childrens )
		{
			AccessoryIconContainer icon = obj.GetComponent<AccessoryIconContainer>();
			if( icon != null )
			{
				foreach( AccessoryIcon n in icon.icons )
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
			scrollContent.ResetAll();
			selectData.Clear();
			dataSet.Clear();
		}
	}

	public AccessoryIcon GetIcon( int index )
	{
		AccessoryIcon icon = null;
		// Null until Setup has created at least one container.
		if( firstIconContainer != null ) {
			icon = firstIconContainer.GetIcon( index );
		}
		return icon;
	}
}
