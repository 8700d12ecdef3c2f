/*
 * Builds one banner row of the gacha list from a Gacha. It sorts each price table into Single,
 * Multi or Ticket, picks the button layout whose combined types match, and fills in the execute
 * buttons, wallets, end time, promo messages and banner. Init queues bundle entries on the shared
 * loader, and the caller must call OnLoadAsset once that loader finishes. Taps open GachaDetail in
 * contents, rating or select mode, or a web view for rates. A pick from select mode is posted to
 * the server, then the select board is rebuilt and the detail scene is closed.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaListItem : MonoBehaviour
{
	public delegate void OnClickImage( GachaData.Gacha data );

	#region Fields
	[SerializeField]
	private UITexture texture;
	[SerializeField]
	private UILabel limitDate;
	[SerializeField]
	private Wallet tickets;
	[SerializeField]
	private Wallet souls;
	[SerializeField]
	private GameObject stampSheet;
	[SerializeField]
	private GameObject dropDetailBtn;
	[SerializeField]
	private GameObject dropRateBtn;
	[SerializeField]
	private GachaBillbord billbord;
	[SerializeField]
	private GachaInfoBoard gachaInfoBoard;
	[SerializeField]
	private GachaSelectBoard selectBoard;
	private int index;
	private int dataIndex;
	private GachaData.Gacha data;
	[SerializeField]
	private List<GButtonInfo> buttonInfo = new List<GButtonInfo>();
	[SerializeField]
	private GButtonInfo bgSingleButtonInfo = new GButtonInfo();
	[SerializeField]
	private GButtonInfo bgMultiButtonInfo  = new GButtonInfo();

	public OnClickImage onClickImage;	
	public OnClickImage onClickStamp;	
	#endregion
	#region Methods

	/// <summary>
	/// A flags enum, so the set of table types found in Init becomes one value that can be compared
	/// with GButtonInfo.types.
	/// </summary>
	[System.Flags]
	public enum GTYPE
	{
		None	= 0,
		Single	= 1 << 0,
		Multi	= 1 << 1,
		Ticket	= 1 << 2,
	}

	[System.Serializable]
	public class GButton
	{
		[SerializeField]
		public GTYPE type;
		[SerializeField]
		public GachaExecuteButton btn;
		[SerializeField]
		public Vector2 pos;
	}

	[System.Serializable]
	public class GButtonInfo
	{
		private GTYPE _types;
		[SerializeField]
		public List<GButton> buttons = new List<GButton>();
		/// <summary>
		/// ORs the button types on first read and caches the result. Because 0 also means "not
		/// cached", an info with no buttons recomputes every time and stays None. For example,
		/// Single and Ticket buttons give 5.
		/// </summary>
		public GTYPE types {
			get {
				if ((int)_types == 0) {
					foreach( var button in buttons ) {
						_types |= button.type;
					}
				}
				return _types;
			}
		}
	}

	[System.Serializable]
	public class Wallet
	{
		[SerializeField]
		public GameObject container;
		[SerializeField]
		public UILabel num;
		[SerializeField]
		public UITexture currency;
		/// <summary>
		/// Set in Init; when it is null, the wallet container is hidden.
		/// </summary>
		[HideInInspector]
		public GachaData.GachaTable info;
	}

	public GachaData.Gacha Data {
		get { return data; }
	}
	
	public int Index {
		get { return index; }
	}

	public int DataIndex {
		get { return dataIndex; }
	}
	
	/// <summary>
	/// Only item-paid tables with the ticket subtype become Ticket buttons; the separate isTicket
	/// flag decides which wallet a table feeds.
	/// </summary>
	public bool IsTicket(GachaData.GachaTable t)
	{
		return t.payType == GachaData.PAYTYPE.ITEM && t.paySubType == GachaData.PAYSUBTYPE.TICKET;
	}

	public void Init(int index, int dataIndex, GachaData.Gacha data, OnClickImage clickimage, GachaExecuteButton.OnClickGachaExecute clickbtn, ImageLoader imageLoader, AssetBundleLoader loader )
	{
		this.index			= index;
		this.dataIndex		= dataIndex;
		this.data			= data;
		onClickImage 		= clickimage;

		tickets.info = null;
		souls.info = null;

		// Every GTYPE, None included, starts out null, so the lookups below never miss a key.
		var buttonBits = new Dictionary<GTYPE, GachaData.GachaTable>();
		foreach( GTYPE entry in System.Enum.GetValues(typeof(GTYPE)) ) {
			buttonBits[entry] = null;
		}

		var buttonTypes = GTYPE.None;
		List<string> promotionTexts = new List<string>();

		foreach( GachaData.GachaTable table in data.tables )
		{
			var type = GTYPE.None;
			switch( table.gachaType ) {
			case GachaData.GACHATYPE.SINGLE: 
				// Ticket single and ticket multi share one key, so the later table overwrites the
				// earlier one in buttonBits; the wallets, by contrast, keep the first table they
				// see.
				type = IsTicket(table) ? GTYPE.Ticket : GTYPE.Single; 
				break;
			case GachaData.GACHATYPE.MULTI: 	
				type = IsTicket(table) ? GTYPE.Ticket : GTYPE.Multi; 
				break;
			}

			if(type != GTYPE.None) {
				buttonBits[type] = table;
				buttonTypes |= type;

				// Item-paid tables with isTicket feed the tickets wallet and the other item tables
				// feed the souls wallet; coin tables feed neither.
				if(table.payType == GachaData.PAYTYPE.ITEM) {
					if(table.isTicket) {
						if(tickets.info == null) {
							this.tickets.info = table;
						}
					}
					else {
						if(souls.info == null) {
							this.souls.info = table;
						}
					}
				}

				if(!string.IsNullOrEmpty(table.info_text)) {
					promotionTexts.Add(table.info_text);
				}
			}
		}

		// Layouts match on the exact type set: Single plus Multi (3) matches only an info whose
		// buttons are exactly those types. No match gives null, and no buttons are set up.
		var info = GetButtonInfo(buttonTypes);
		// A bonus gacha overrides the layout, using the single layout when only Single exists and
		// the multi layout otherwise; it needs at least one table for the pay icon. A select gacha
		// then overrides the layout again.
		if(data.bonusGacha != null) {
			this.gachaInfoBoard.Show(data.bonusGacha, imageLoader, data.tables[0].payItemUrl);
			if(buttonTypes == GTYPE.Single) {
				info = bgSingleButtonInfo;
			} else {
				info = bgMultiButtonInfo;
			}
		}

		if(data.selectGacha != null)
		{
			selectBoard.AddAsset(loader, data.selectGacha);
			info = bgMultiButtonInfo;
		}

		if(info != null) {
			foreach(var button in info.buttons) {
				GachaData.GachaTable gt = null;
				switch(button.type) {
				case GTYPE.Single: 
					gt = buttonBits[GTYPE.Single]; 
					if(data.bonusGacha != null && gt != null) {
						// The bonus price replaces priceNow and clears the popup on the shared
						// table before the button reads it.
						gt.priceNow = data.bonusGacha.aftr;
						gt.popup_text = null;
					}
					break;
				case GTYPE.Multi: 
					gt = buttonBits[GTYPE.Multi]; 
					if(data.bonusGacha != null && gt != null) {
						gt.priceNow = data.bonusGacha.aftr;
						gt.popup_text = null;
					}
					break;
				case GTYPE.Ticket: 
					gt = buttonBits[GTYPE.Ticket]; 
					break;
				}
				// Buttons with no matching table are left in their current state rather than
				// hidden.
				if(gt != null) {
					button.btn.gameObject.SetActive(true);
					button.btn.transform.localPosition = button.pos;
					button.btn.Init(gt, imageLoader);
					// A null clickbtn keeps whatever handler the button already had.
					if(clickbtn != null) {
						button.btn.onExecute = clickbtn;
					}
				}
			}
		}

		if(this.tickets.info != null) {
			this.tickets.container.SetActive(true);
			this.tickets.num.text = Localization.Format("CMN_CARD_UNIT_FORMAT", this.tickets.info.have_num);
			imageLoader.LoadTexture(this.tickets.currency, this.tickets.info.payItemUrl);
		} else {
			this.tickets.container.SetActive(false);
		}

		if(this.souls.info != null) {
			this.souls.container.SetActive(true);
			this.souls.num.text = Localization.Format("CMN_ITEM_UNIT_FORMAT", this.souls.info.have_num);
			imageLoader.LoadTexture(this.souls.currency, this.souls.info.payItemUrl);
		} else {
			this.souls.container.SetActive(false);
		}

		if(!string.IsNullOrEmpty(data.end_time)) {
			limitDate.gameObject.SetActive(true);
			limitDate.text = data.end_time;
		} else {
			limitDate.gameObject.SetActive(false);
		}

		dropRateBtn.SetActive( data.enableRateBtn );

		billbord.SetMessages( promotionTexts );
		
		stampSheet.SetActive( data.stampId != 0 );
		
		if( data.directBanner ){
			imageLoader.LoadTexture( this.texture, data.img_url, true );
		}else{
			// The bundle banner is read later in OnLoadAsset from its L.png entry.
			loader.Add( "gacha/banner/" + data.gid );
		}
	}
	
	/// <summary>
	/// The select board is refreshed first; the banner is then taken from the loaded bundle unless
	/// it was loaded directly.
	/// </summary>
	public void OnLoadAsset( AssetBundleLoader loader, ImageLoader imageLoader )
	{
		if( data.selectGacha != null ) {
			selectBoard.OnLoadAsset();
		}
		if( data.directBanner ){
			return;
		}
		
		Texture2D texture = loader.LoadObject( "gacha/banner/" + data.gid, "L.png" ) as Texture2D;
		if( texture != null )
		{ 
			// this.imageLoaderを使うとテクスチャが白くなる. おそらく1フレーム単位のロード完了処理に問題があるのか?
			// サイズが最後の最後に変更されることがあるためダウンロード完了に同期してサイズ調整を行う
			this.texture.mainTexture = texture;
			this.texture.MakePixelPerfect();
		}
	}
	
	public void OnPressImage()
	{
		if( onClickImage != null )
		{
			onClickImage( data );
		}
	}
	
	public void OnPressStamp()
	{
		if(onClickStamp != null)
		{
			onClickStamp(data);	
		}
	}
	
	private string AssetName()
	{
		return "gacha_banner/gacha_banner_" + data.id.ToString();
	}
	
	public void OnTapDetail()
	{
		GachaDetail.BootParam param = new GachaDetail.BootParam();
		param.gid = data.gid;
		param.mode = GachaData.DetailMode.Contents;
		
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.GachaDetail, param);
	}
	
	public void OnTapRate()
	{
		// Rates open a web view keyed by gid when isWebviewRate is set; otherwise GachaDetail
		// opens in Rating mode.
		if( data.isWebviewRate ){
			CommonWebView.BootParam param = new CommonWebView.BootParam( CommonWebView.TYPE.NONE );
			param.type  = CommonWebView.TYPE.GACHARATE;
			param.urlid = data.gid;
			MonoSingleton<SceneManager>.instance.AddScene( SceneId.CommonWebView, param );
		}else{
			GachaDetail.BootParam param = new GachaDetail.BootParam();
			param.gid = data.gid;
			param.mode = GachaData.DetailMode.Rating;
			
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.GachaDetail, param);
		}
	}
	
	public void OnTapSelect()
	{
		GachaDetail.BootParam param = new GachaDetail.BootParam();
		param.gid = data.gid;
		param.mode = GachaData.DetailMode.Select;
		// Receives the item passed by GachaDetail.OnTapDone.
		param.onSelected = OnSelected;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.GachaDetail, param);
	}

	/// <summary>
	/// Posts the pick, sending mid as a string and category as an int, and shows the overlay. The
	/// response rebuilds selectGacha and queues its assets. Once loaded, the handler clears onLoad
	/// so it runs only once, refreshes the board, closes GachaDetail and hides the overlay.
	/// </summary>
	void OnSelected( BonusData.Item item )
	{
		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "gacha/select/";
		request.request.param.Add( "gid", data.gid );
		request.request.param.Add( "mid", item.mid.ToString() );
		request.request.param.Add( "category", (int)item.category );
		request.onRecieveResponse += (ProtocolService.ProtocolServiceBase response ) =>
		{
			var loader = selectBoard.GetLoader();
			data.selectGacha = new GachaData.SelectGacha( response.responseObject.param );
			selectBoard.AddAsset( loader, data.selectGacha );
			loader.onLoad.Add(new EventDelegate(()=>{
				loader.onLoad.Clear();
				selectBoard.OnLoadAsset();
				MonoSingleton<SceneManager>.instance.RemoveScene( SceneId.GachaDetail );
				MonoSingleton<SceneManager>.instance.HideLoading( 0.0f, false );
			}));
			loader.Load( true );
		};
		request.isLoading = false;
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0.0f );
		ProtocolManager.Request( request );
	}
	
	/// <summary>
	/// Returns the first info whose combined types equal the given set exactly, or null.
	/// </summary>
	GButtonInfo GetButtonInfo( GTYPE types )
	{
		foreach( var info in buttonInfo )
		{
			if( info.types == types ){
				return info;
			}
		}
		return null;
	}
	#endregion
}
