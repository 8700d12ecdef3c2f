/*
 * Shows a gacha's detail screen in one of three modes: a contents list, a rate table, or a list
 * for picking one item. OnStartScene sends a "gacha/card_list/" request with the gid and mode and
 * shows the connect overlay. OnReceive builds the detail data and starts the banner load.
 * OnLoadAsset then sets the banner, turns on the view that matches detailData.mode and hides the
 * overlay. In select mode, tapping a row rewrites isSelected across all rare groups and refreshes
 * the selected icon, and OnTapDone hands that icon's item to the caller's onSelected callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GachaDetail : MonoBehaviour {

	[SerializeField]
	private AssetBundleLoader loader = null;
	[SerializeField]
	private GameObject main = null;
	[SerializeField]
	private ImageLoader imageLoader = null;
	[SerializeField]
	private UITexture bannerImage = null;
	[SerializeField]
	private UIScrollView scrollView = null;
	[SerializeField]
	private GameObject itemPrefab = null;
	[SerializeField]
	private UILabel titleLabel = null;
	[SerializeField]
	private GameObject contentsView = null;

	[SerializeField]
	private GameObject ratingView = null;
	[SerializeField]
	private UIScrollView ratingScrollView = null;
	[SerializeField]
	private UITable ratingTable = null;
	[SerializeField]
	private GameObject ratingMessageItem = null;
	[SerializeField]
	private GameObject ratingTableItem = null;
	[SerializeField]
	private GameObject ratingCautionItem = null;
	
	[SerializeField]
	private GameObject selectView = null;
	[SerializeField]
	private UILabel selectHeaderLabel = null;
	[SerializeField]
	private MultiTypeIcon selectedIcon = null;
	[SerializeField]
	private UIScrollView selectScrollView = null;
	[SerializeField]
	private UILabel cautionText = null;
	
	
	/// <summary>
	/// Boot argument for this scene; when OnStartScene gets anything other than a BootParam, it
	/// falls back to a fixed gid and Contents mode.
	/// </summary>
	public class BootParam
	{
		public int gid;
		public GachaData.DetailMode mode;
		public System.Action<BonusData.Item> onSelected;
	}
	
	/// <summary>
	/// Wraps the shared AssetBundleLoader and is passed to every icon Init; it is created in
	/// OnReceive, so it is null until the response arrives.
	/// </summary>
	private BonusData.Loaders loaders;
	private GachaData.GachaDetailData detailData;
	/// <summary>
	/// Copied from BootParam; stays null when the scene starts without one, and OnTapDone then does
	/// nothing for a valid pick.
	/// </summary>
	private System.Action<BonusData.Item> onSelected;
	
	void Awake()
	{
		// Keeps the whole panel hidden until OnLoadAsset has the data and banner ready.
		main.gameObject.SetActive( false );
		
		// UIScrollViewの生成順の問題を潰すために自前で行う
		scrollView.restrictWithinPanel = true;
		scrollView.disableDragIfFits = true;
	}

	public void OnStartScene( object param )
	{
		int gid = 1061010;
		GachaData.DetailMode mode = GachaData.DetailMode.Contents;
		BootParam bootParam = param as BootParam;
		
		if( bootParam != null )
		{
			gid = bootParam.gid;
			mode = bootParam.mode;
			onSelected = bootParam.onSelected;
		}
		
		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "gacha/card_list/";
		request.request.param.Add( "gid", gid );
		request.request.param.Add( "mode", (int)mode );
		request.onRecieveResponse += OnReceive;
		// The connect overlay is shown right after this call and is only hidden at the end of
		// OnLoadAsset, so it covers both the request and the asset load.
		request.isLoading = false;
		ProtocolManager.Request( request );
		
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0.0f );
	}

	public void OnReceive( ProtocolService.ProtocolServiceBase service )
	{
		// Drops entries queued earlier before the banner entry is added; loaders is rebuilt over
		// this same loader.
		loader.Clear();
		IDictionary<string, object> param = service.responseObject.param;
		
		loaders = new BonusData.Loaders(loader);
		detailData = new GachaData.GachaDetailData( loaders, param );
		// A direct banner with a non-empty URL goes through ImageLoader, and every other case
		// queues the "gacha/banner/<gid>" bundle. Load is called either way, so OnLoadAsset stays
		// the single continuation.
		if( detailData.directBanner && detailData.banner != null && !string.IsNullOrEmpty(detailData.banner.imageUrl))
		{
			imageLoader.LoadTexture(bannerImage, detailData.banner.imageUrl, true);
		}else{
			loader.Add( "gacha/banner/" + detailData.gid );
		}
		// Set replaces any earlier onLoad handlers instead of adding one more.
		EventDelegate.Set( loader.onLoad, OnLoadAsset );
		loader.Load( true );
	}

	public void OnLoadAsset()
	{
		if (!detailData.directBanner)
		{
			// The bundle banner is read from its N.png entry; when the texture is missing, the
			// banner keeps whatever texture it had.
			Texture2D texture = loader.LoadObject( "gacha/banner/" + detailData.gid, "N.png" ) as Texture2D;
			if( texture != null )
			{
				bannerImage.mainTexture = texture;
				bannerImage.MakePixelPerfect();
			}
		}
		
		// All three views are switched off first so that only the one chosen below is visible; any
		// mode other than Rating or Select gets the contents list.
		main.gameObject.SetActive( true );
		contentsView.SetActive(false);
		ratingView.SetActive(false);
		selectView.SetActive(false);
		
		switch( detailData.mode ){
		case GachaData.DetailMode.Rating: 	InitRatingDetail(); break;
		case GachaData.DetailMode.Select: 	InitSelectDetail(); break;
		default: 							InitContentsDetail(); break;
		}
		
		MonoSingleton<SceneManager>.instance.HideLoading( 0.0f, false );
	}
	
	private void InitRatingDetail()
	{
		ratingView.SetActive(true);
		titleLabel.text = Localization.Get("GACHA_PERCENTAGE");
		
		// Itemsの生成
		if( !string.IsNullOrEmpty(detailData.rating.msg) ){
			// Table rows are added in order: an optional message, the rate table, then the caution
			// row. The caution row is always added but only filled when caution text exists.
			GachaRateItem messageItem	= NGUITools.AddChild( ratingTable.gameObject, ratingMessageItem ).GetComponent<GachaRateItem>();
			messageItem.SetText( detailData.rating.msg );
		}
		GachaRateItem ratingItem		= NGUITools.AddChild( ratingTable.gameObject, ratingTableItem ).GetComponent<GachaRateItem>();
		ratingItem.SetRatingTable( detailData.rating.rates );
		GachaRateItem caution			= NGUITools.AddChild( ratingTable.gameObject, ratingCautionItem ).GetComponent<GachaRateItem>();
		if( !string.IsNullOrEmpty(detailData.rating.caution) ){
			caution.SetText( detailData.rating.caution );	
		}
		
		// Lays out the newly added rows before the scroll view resets to the top.
		ratingTable.Reposition();
		ratingScrollView.ResetPosition();
	}
	
	private void InitSelectDetail()
	{
		selectView.SetActive(true);
		
		// Without a selected item in the response the category label falls back to character.
		string category = Localization.Get( detailData.selected == null || detailData.selected.category == BonusData.ITEMCATEGORY.CARD ? "CMN_CHARACTER" : "CMN_ACCESSORY" );
		titleLabel.text			= Localization.Format( "GACHA_SELECT_CARD_FORMAT", category );
		selectHeaderLabel.text	= Localization.Format( "GACHA_CHOOSING_CARD_FORMAT_2", category );
		
		// 選択されているアイテム
		if( detailData.selected != null )
		{
			selectedIcon.Init( loaders, detailData.selected );
			
			// 選択チェックをつける
			foreach( var rare in detailData.rares ){
				foreach( var data in rare.dataList ){
					if( data.mid == detailData.selected.mid ){
						data.isSelected = true;
						break;
					}
				}
			}
		}
		
		// 選択アイテムにロングタップ機能付ける
		selectedIcon.onTapIcon = (BonusData.Item data ) =>
		{
			// Cards open character detail and equipment opens accessory detail; any other category
			// does nothing.
			if( data.category == BonusData.ITEMCATEGORY.CARD )
			{
				var param = new CharacterDetailData.BootParam(){
					mid = data.mid,
					isMaster = true,
				};
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
			}
			else if( data.category == BonusData.ITEMCATEGORY.EQUIPMENT )
			{
				var param = new AcceDetail.BootParam(){mid = data.mid, isMaster = true};
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
			}
		};
		
		// 選択リストの初期化
		Commons.ScrollViewUtility.SetScrollView<GachaData.GachaDetailRare>( selectScrollView, this.itemPrefab, detailData.rares, OnInitializeItem, 10 );
		
		// Caution text from the server wins; otherwise a localized caution naming the category is
		// used.
		if( !string.IsNullOrEmpty(detailData.caution) ){
			cautionText.text = detailData.caution;	
		}else{
			cautionText.text = Localization.Format( "GACHA_CHOOSING_CARD_CAUTION_FORMAT_2", category );	
		}
	}
	
	private void InitContentsDetail()
	{
		contentsView.SetActive(true);
		titleLabel.text = Localization.Get("GACHA_CONTENTS");
		// Uses the same row builder as select mode; OnInitializeItem skips the callback wiring
		// outside Select mode.
		Commons.ScrollViewUtility.SetScrollView<GachaData.GachaDetailRare>( scrollView, this.itemPrefab, detailData.rares, OnInitializeItem, 10 );
	}
	
	public void OnClickCancel()
	{
		// Closes this scene using the id on its own SceneRoot.
		SceneId sceneId = this.GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene( sceneId );
	}
	public void OnTapDone()
	{
		// With no pick (null data or mid 0), Done behaves like Cancel. Otherwise the scene stays
		// open, and the onSelected handler in GachaListItem removes it once the server round-trip
		// and asset load finish.
		if( selectedIcon.data == null
		 || selectedIcon.data.mid == 0 )
		{
			OnClickCancel();
			return;
		}
		if( onSelected != null )
		{
			onSelected(selectedIcon.data);
		}
	}

	/// <summary>
	/// Called by the scroll view for each row; realIdx picks the rare group from detailData.rares.
	/// </summary>
	public void OnInitializeItem( GameObject obj, int wrapIdx, int realIdx )
	{
		GachaDetailRareItem item = obj.GetComponent<GachaDetailRareItem>();
		
		if( detailData.mode == GachaData.DetailMode.Select )
		{
			item.onTapCallback = (BonusData.Item itemdata) =>
			{
				// 同じアイテムが他にあったときは，そちらも全部更新しないといけないので、、、
				foreach( var rare in detailData.rares ){
					foreach( var data in rare.dataList ){
						// Matches on both category and mid and clears every other entry. The same
						// mid in another category stays unmarked, and only one item identity is
						// marked across all groups.
						data.isSelected = (data.category == itemdata.category && data.mid == itemdata.mid);
					}
				}
				
				// Only rows that already exist are refreshed here; rows built later read the
				// updated isSelected flags through item.Init.
				foreach( GachaDetailRareItem rareitem in selectScrollView.transform.GetComponentsInChildren<GachaDetailRareItem>() )
				{
					rareitem.ResetAllSelect( itemdata );
				}
				
				selectedIcon.gameObject.SetActive(true);
				selectedIcon.Init( loaders, itemdata );
			};
			// Long tap routes the same way as the selected icon: cards to character detail,
			// equipment to accessory detail.
			item.onLongTapCallback = (BonusData.Item itemdata) =>
			{
				if( itemdata.category == BonusData.ITEMCATEGORY.CARD )
				{
					var param = new CharacterDetailData.BootParam(){
						mid = itemdata.mid,
						isMaster = true,
					};
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
				}
				else if( itemdata.category == BonusData.ITEMCATEGORY.EQUIPMENT )
				{
					var param = new AcceDetail.BootParam(){mid = itemdata.mid, isMaster = true};
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
				}
			};
		}
		
		// Callbacks are assigned before Init so the row is complete once Init runs.
		item.Init( loaders, detailData.rares[realIdx] );
	}
}
