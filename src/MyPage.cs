/*
 * Drives the home screen. OnStartScene requests "home/", and OnReceiveHome turns the response into
 * fields, badges and footer state while queuing asset bundles on the shared loader. Nothing is
 * shown until the loader finishes and OnLoadAsset reveals the main object and initialises the
 * panels. OnLoadAsset then starts a chain of popups (special login bonus, weekly bonus, login
 * bonus or announcements), and OnCloseAddedScene carries it on through the comeback quest, protect
 * result, review and invitation steps. The other handlers react to taps on banners, party
 * characters, the shinou button, menus and contact messages, and some of them send further server
 * requests. Parties, the favorite character, shinouInfo, bagID and the read-once protect flag are
 * shared between these steps.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Commons;
using ProtectEvent;

public class MyPage : MonoBehaviour {
	/// <summary>
	/// Character slots set in the inspector. ChangeParty fills them in list order from the current
	/// party, passes each slot's index and flip to MypageCharacter.Init, and hides the slots the
	/// party does not reach.
	/// </summary>
	[SerializeField] public List<MyPage.CharaInfo> characters = new List<MyPage.CharaInfo>();
	[SerializeField] private AssetBundleLoader loader = null;
	[SerializeField] private ImageLoader imgLoader = null;
	[SerializeField] private GameObject   main = null;
	[SerializeField] public UISprite _ground = null;
	[SerializeField] private CharacterIconBase myCharIcon = null;
	[SerializeField] private GameObject lobiChatBtn = null;
	[SerializeField] private GameObject mysteryBag = null;
	[SerializeField] private GameObject shinouButtonBase    = null;
	[SerializeField] private LongTap    shinouButton        = null;
	[SerializeField] private UILabel    shinouTermLabel     = null;
	[SerializeField] private UILabel    shinouButtonLabel   = null;
	[SerializeField] private GameObject shinouDefaultPanel  = null;
	[SerializeField] private GameObject shinouRankPanel     = null;
	[SerializeField] private UILabel    shinouPointLabel    = null;
	[SerializeField] private UILabel    shinouRankLabel     = null;
	[SerializeField] private GameObject helpBtn             = null;
	[SerializeField] private ReviewPopup reviewPopup        = null;
	[SerializeField] private UIPopup entryConfirmPopup      = null;
	[SerializeField] private UILabel entryConfirmMessage    = null;
	[SerializeField] private UITable eventTable = null;
	[SerializeField] private GachaBillbord billbord = null;
	[SerializeField] private GameObject billBordBg = null;

	/// <summary>
	/// Backing store for isProtectResult. It is set from "protect_result" in the home response and
	/// cleared by the first read.
	/// </summary>
	private bool _isProtectResult = false;
	private bool isReviewPopup = false;
	private bool isFacebookPopup = false;

	// 一度読み出すとリセットされる
	private bool isProtectResult {
		// Returns the stored flag and clears it, so a second read gives false until the flag is
		// set again. Callers therefore get one chance per home load to act on it, and the order of
		// reads across OnCloseWeeklyBonus and OnCloseAddedScene decides where the protect result
		// popup appears.
		get {
			bool result = _isProtectResult;
			_isProtectResult = false;
			return result;
		}
		set {
			_isProtectResult = value;
		}
	}

	public MypageInfoParty _partydata;
	public MypageInfoChar _chardata;
	public UITexture _backTexture;
	public UITexture _attrTexture;
	public UITexture _charTexture;
	public GameObject _chara;
	public GameObject _mask;
	public MypageSubMenu _submenu;
	public GameObject _charBg;
	public GameObject _subHeader;
	public GameObject _charInfo;

	public GameObject _bannerPrefab;
	public UICenterOnChild _bannerParent;
	public UIGrid _bannerPagingParent;
	public GameObject _bannerPagingToggle;
	public GameObject _bannerControl;
	public GameObject _bannerPrevButton;
	public GameObject _bannerNextButton;
	private int _currentBannerIdx = 0;
	private List<GameObject> banners = new List<GameObject>();
	private List<UIToggle> bannerPageToggles = new List<UIToggle>();

	/// <summary>
	/// Keeps the prev/next buttons in step with the index. With three paging toggles, index 0 hides
	/// prev, index 2 hides next and index 1 shows both. The buttons are left alone when the control
	/// was hidden because there is at most one banner.
	/// </summary>
	private int currentBannerIdx {
		get { return _currentBannerIdx; }
		set {
			_currentBannerIdx = value;
			if (_bannerControl.activeSelf) {
				_bannerPrevButton.SetActive(_currentBannerIdx != 0);
				_bannerNextButton.SetActive(_currentBannerIdx != _bannerPagingParent.GetChildList().Count - 1);
			}
		}
	}

	private bool showchar = false;
	private MypageCharacter activeChar = null;
	private CharacterIconAsset iconAsset = null;
	private MypageData.FavCharData favCharData = null;
	private MypageData.Parties parties = new MypageData.Parties();
	/// <summary>
	/// Starts at -1 so that the first ChangeParty(0) never matches the stored index and always
	/// fills the slots.
	/// </summary>
	private int currentPartyIndex = -1;

	/// <summary>
	/// True only when the scene started with a bootFromTitleParam. It gates the token refresh,
	/// campaign present, announcements, comeback quest and the route taken to the protect result.
	/// </summary>
	private bool isFromtitle = false;
	private bool isFirstAccess = false;
	private List<IDictionary<string, object>> loginBonusDatas = new List<IDictionary<string, object>>();

	[SerializeField] private NoticeNumPrefab unreadCopSmellNoticeNumPrefab = null;
	[SerializeField] private GameObject twEventButton = null;
	[SerializeField] private NoticeNumPrefab menuButtonNoticeNumPrefab = null;
	[SerializeField] private NoticeNumPrefab unreadAnnounceNoticeNumPrefab = null;
	[SerializeField] private NoticeNumPrefab presentNoticeNumPrefab = null;
	[SerializeField] private NoticeNumPrefab clearedMissionNoticeNumPrefab = null;
	[SerializeField] private NoticeNumPrefab guildNoticeNumPrefab = null;
	[SerializeField] private NoticeNumPrefab mikoPresentNoticeNumPrefab = null;
	[SerializeField] private UILabel guildNameLabel = null;
	[SerializeField] private MypageEventInfo eventInfo = null;
	[SerializeField] private MyPageShareEventInfo shareEventInfo = null;
	[SerializeField] private MypageProtectEventInfo protectEventInfo = null;
	[SerializeField] private MyPageShopDarknessEntrance shopEntrance = null;
	[SerializeField] private UIPopup exitPopup = null;
	[SerializeField] private GameObject indRankBtn = null;
	[SerializeField] private GameObject guildRankBtn = null;
	[SerializeField] private UISprite eventRankingBackground = null;
	[SerializeField] private MyPageRookieRanking rookieRankingMenu = null;
	[SerializeField] private MyPageLinkField linkFieldMenu = null;
	[SerializeField] private GameObject contactButton = null;
	[SerializeField] private ContactPopup contactPopup = null;
	[SerializeField] private MyPageComebackQuestPopup comebackQuestPopup = null;
	[SerializeField] private MyPageBgObjeSetting bgSetting = null;

	/// <summary>
	/// Event ids from "tw_event" with the ids already recorded as read removed. Its count drives
	/// the unread badge.
	/// </summary>
	private HashSet<int> twEventIDList = new HashSet<int>();
	[SerializeField] private GameObject	loginBonusClickMask = null;
	private IDictionary<string, object>	weeklyBonusDatas	= null;

	private bool isShowSpecialLoginBonus = false;
	private IDictionary<string, object> evInfo;
	private IDictionary<string, object> protectEvInfo;

	private AudioClip shinkouVoice;
	private string bagID;

	// shinou
	public class ShinouInfo{
		/// <summary>
		/// Values arrive as integers under "status" and are cast straight to this enum. A number
		/// outside the enum takes the default branch in UpdateShinouInfo (shown as out of period)
		/// and does nothing in OnPressShinou.
		/// </summary>
		public enum Status{
			NONE,					// 無し
			ENABLE,					// エントリー済み、期間中
			ENTRY,					// エントリー前、期間中
			NO_JOIN,				// エントリー出来ないプレイヤー(プレミアムガチャの課金者)
			ALREADY,				// ほかのイベントで人獣の更新予約済み
			NOENTRY,				// 期間が始まっていない
			NO_BATTALION,			// 大隊に未所属(個人戦イベントの時はエントリー出来ないよ！)
		}
		
		public Status	status			= Status.NONE;
		public int		evid			= 0;
		public int		evtype			= 0;
		public string	evsubtype		= string.Empty;
		public int		evpoint			= 0;
		public int		evrank			= 0;
		
		public string	starttime		= string.Empty;
		public string	endtime			= string.Empty;
		public string	info			= string.Empty;

		/// <summary>
		/// Every key is optional, and an absent key keeps the default above, so a null dictionary
		/// gives an object with status NONE. Numeric fields go through int.Parse on the value's
		/// string form, so a value that is not an integer throws FormatException.
		/// </summary>
		public ShinouInfo(IDictionary<string,object> data){
			if (data == null) return;

			object obj;
			if (data.TryGetValue("status", out obj)) {
				this.status = (Status)(int.Parse(obj.ToString()));
			}
			if (data.TryGetValue("evid", out obj)) {
				this.evid = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("evtype", out obj)) {
				this.evtype = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("evsubtype", out obj)) {
				this.evsubtype = obj.ToString();
			}
			if (data.TryGetValue("evpoint", out obj)) {
				this.evpoint = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("evrank", out obj)) {
				this.evrank = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("starttime", out obj)) {
				this.starttime = obj.ToString();
			}
			if (data.TryGetValue("endtime", out obj)) {
				this.endtime = obj.ToString();
			}
			if (data.TryGetValue("info", out obj)) {
				this.info = obj.ToString();
			}
		}
	}
	
	[Serializable]
	public class CharaInfo {
		public int index;
		public int mid;
		public bool flip;

		public MypageCharacter chara = null;
		public MypageData.Char data = null;
	}

	private MyPage.ShinouInfo shinouInfo;
	private ShareEvent.ShareInfo shareEventInfoData;
	private bool isActivateInvitation = false;

	private CampaignVoice campaignVoice;
	private CampaignVoice campaignVoiceAnnounce;

	#region notice detail

	private MypageSubMenu.NoticeNumData noticeNumData;

	#endregion

	/// <summary>
	/// A message parsed from "contact_list". Only the first entry of contactInfo is shown, and it
	/// is removed once the server answers the read request.
	/// </summary>
	public class ContactInfo
	{
		public long number;
		public string title = string.Empty;
		public string comment = string.Empty;
		
		public ContactInfo(IDictionary<string, object> data)
		{
			if (data == null) return;
			
			object obj;
			if (data.TryGetValue("number", out obj)) {
				this.number = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("title", out obj)) {
				this.title = obj.ToString();
			}
			if (data.TryGetValue("comment", out obj)) {
				this.comment = obj.ToString();
			}
		}
	}
	private List<ContactInfo> contactInfo = new List<ContactInfo>();

	private List<GachaBillbord.BillbordInfo> billbordInfo = new List<GachaBillbord.BillbordInfo>();

	void Awake()
	{
		// Builds the icon helper over the same loader, so favorite icon bundles load in the same
		// batch as the other home assets.
		this.iconAsset = new CharacterIconAsset(this.loader);
		// Stays hidden until OnLoadAsset runs, so a half-built home screen is never visible.
		this.main.gameObject.SetActive(false);
	}

	#region Scene Overrides

	void OnStartScene(object param) {

		ApplicationManager.instance.SendAppsFlyerConvesionData();
		ApplicationManager.instance.SendAdvertisementID();

		// A null parameter, or one of another type, leaves isFromtitle false, and the visit is
		// treated as a return from another scene.
		MypageData.bootFromTitleParam fromTitle = param as MypageData.bootFromTitleParam;
		if(fromTitle != null) {
			this.isFromtitle = true;
			this.isFirstAccess = fromTitle.isFirstAccess;
		}

		SceneManager.instance.GetFooter().SetActiveButton(Footer.TYPE.HOME);

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "home/";
		service.onRecieveResponse += this.OnReceiveHome;
		// The loading indicator is shown by hand on the next lines, and OnLoadAsset hides it only
		// after the bundles have arrived.
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	#endregion

	public void OnReceiveHome(ProtocolService.ProtocolServiceBase service) {
		IDictionary<string, object> src = service.responseObject.param;

		// Dropping whatever was queued before; everything added below is loaded together by the
		// Load call at the end of this method.
		this.loader.Clear();
		object obj;

		// Each key in the response is optional. The steps below only store data or queue bundles,
		// and display waits for OnLoadAsset.
		if(src.TryGetValue("parties", out obj)) {
			foreach(object elem in obj as object[]) {
				this.parties.Add(this.loader, elem as IDictionary<string, object>);
			}
		}

		// Registered before the banners exist, so centring on any of them reports back through
		// OnCenter.
		_bannerParent.onCenter = OnCenter;
		
		if (src.TryGetValue("banners", out obj)) {
			foreach(object elem in obj as object[]) {
				GameObject go = NGUITools.AddChild(_bannerParent.gameObject, _bannerPrefab);
				// Each banner and its paging toggle are named by their list position ("0", "1",
				// and so on). OnCenter and OnTapPageToggle parse the name back into an index, and
				// because both lists grow together, the same number refers to the same banner.
				go.name = this.banners.Count.ToString();
				BannerSmall banner = go.GetComponent<BannerSmall>();
				banner.Init(this.imgLoader, elem as IDictionary<string, object>);
				banners.Add(go);

				go = NGUITools.AddChild(_bannerPagingParent.gameObject, _bannerPagingToggle);
				go.name = this.bannerPageToggles.Count.ToString();
				UIToggle toggle = go.GetComponent<UIToggle>();
				bannerPageToggles.Add(toggle);
			}
		}

		// With zero or one banner the prev/next control is hidden, and the currentBannerIdx setter
		// then skips the button updates.
		if(banners.Count <= 1) {
			_bannerControl.SetActive(false);
		}
		
		if(src.TryGetValue("favchar", out obj)) {
			this.favCharData = new MypageData.FavCharData(this.iconAsset, obj as IDictionary<string, object>);
		}

		int unreadFriendNum = 0;
		if(src.TryGetValue("friend_approval_num", out obj)) {
			unreadFriendNum = int.Parse(obj.ToString());
		}

		int unreadMsgNum = 0;
		if(src.TryGetValue("message_unread_num", out obj)) {
			unreadMsgNum = int.Parse(obj.ToString());
		}

		this.noticeNumData = new MypageSubMenu.NoticeNumData(unreadFriendNum, unreadMsgNum);

		if(src.TryGetValue("debug", out obj)) {
			MonoSingleton<ProtocolManager>.instance.debugMode = int.Parse(obj.ToString()) == 1;
		}
		// Parsed before "lockstatus" because the IN_PROGRESS branch shows it; for example needwins
		// 3 with status IN_PROGRESS shows the next mark with 3.
		int needWins = 0;
		if(src.TryGetValue("needwins", out obj)) {
			needWins = int.Parse(obj.ToString());
		}
		// バトル解放状態
		if(src.TryGetValue("lockstatus", out obj)) {
			int status = int.Parse(obj.ToString());
			Footer footer = SceneManager.instance.GetFooter();
			switch(status) {
			case (int)LockStatus.LOCK:
				footer.EnableBattleButton(false);
				footer.EnableBattleNextMark(false, 0);
				break;
			case (int)LockStatus.IN_PROGRESS:
				footer.EnableBattleButton(true);
				footer.EnableBattleNextMark(true, needWins);
				break;
			// UNLOCK and any unknown status both enable the battle button without the next mark.
			case (int)LockStatus.UNLOCK:
			default:
				footer.EnableBattleButton(true);
				footer.EnableBattleNextMark(false, 0);
				break;
			}
		}
		// バトルイベントフラグ
		if(src.TryGetValue("battle_event", out obj)) {
			SceneManager.instance.GetFooter().EnableBattleEventMark(int.Parse(obj.ToString()) == 1);
		}
		// トーナメントバトル進行状況
		if (src.TryGetValue("tournament_battle", out obj)) {
			SceneManager.instance.GetFooter().tournamentBattleCount(obj.ToString());
		}

		this.bagID = null;
		if(src.TryGetValue("lid", out obj)) {
			this.bagID = obj.ToString();
		}
		// A non-empty "lid" queues bundle "mbag/<lid>", and OnLoadAsset reads "btn.png" from that
		// same name. An empty or absent lid hides the mystery bag.
		if(!string.IsNullOrEmpty(this.bagID)) {
			this.loader.Add("mbag/" + this.bagID);
		}

		this._partydata.Init(this.parties);

		if(src.TryGetValue("guildname", out obj)) {
			string guildName = obj.ToString();
			// An empty guild name is replaced by localised "not in a guild" text. If the key is
			// absent the label keeps its previous text.
			if(string.IsNullOrEmpty(guildName)) {
				guildName = Localization.Get("GLD_NOT_BELONG");
			}
			guildNameLabel.text = guildName;
		}

		#region 所属ギルドお知らせ
		/**
		* applycnt 未読の申請数
		* unreadcnt 新規掲示板書き込み（見たことがない、見たけど少し経過して reload したのは見てないこととする）
		*/
		if(src.TryGetValue("applycnt", out obj) && (0 < int.Parse(obj.ToString()))) {
			// Pending applications take priority and show "!" instead of a number. An applycnt of
			// 0 or an absent key falls through to unreadcnt, which defaults to 0; for example
			// applycnt 0 with unreadcnt 4 shows 4.
			this.guildNoticeNumPrefab.Init("!");
		} else {
			int unreadcnt = src.TryGetValue("unreadcnt", out obj) ? int.Parse(obj.ToString()) : 0;
			this.guildNoticeNumPrefab.Init(unreadcnt);
		}
		#endregion

		if (src.TryGetValue("announce_cnt", out obj))
		{
			this.unreadAnnounceNoticeNumPrefab.Init(int.Parse(obj.ToString()));
		}

		if (src.TryGetValue("tw_event", out obj)) {
			foreach (object elem in obj as object[])
			{
				// Example: the server sends [3, 5, 8] and 5 is already recorded as read, so the
				// set becomes {3, 8} and the badge shows 2.
				this.twEventIDList.Add(int.Parse(elem.ToString()));
			}

			// 既読は省く
			foreach (int id in MonoSingleton<DataManager>.instance.readCopSmellEvent)
			{
				this.twEventIDList.Remove(id);
			}

			this.unreadCopSmellNoticeNumPrefab.Init(this.twEventIDList.Count);
		}

		// 「未開封がある場合」
		if (src.TryGetValue("miko_present_cnt", out obj)) {
			this.mikoPresentNoticeNumPrefab.Init(int.Parse(obj.ToString()));
		}

		//ログインボーナス情報の取得
		if (src.TryGetValue("loginbonus", out obj)) {
			foreach (object elem in obj as object[])
			{
				this.loginBonusDatas.Add(elem as IDictionary<string, object>);
			}
		}
		//週間ログイボ情報の取得
		if (src.TryGetValue("weeklogin", out obj)) {
			this.weeklyBonusDatas = obj as Dictionary<string, object>;
		}

		//特別ログイン情報の取得
		if (src.TryGetValue("sp_loginbonus", out obj)) {
			this.isShowSpecialLoginBonus = (int.Parse(obj.ToString()) == 1);
		}

		// レビューポップアップを表示するかどうか
		// レビュー用サーバのTitle通信は飛ばす
		if (!MonoSingleton<SystemSetting>.instance.m_bReviewServer) {
			if(src.TryGetValue("reviewpop", out obj)) {
				this.isReviewPopup = int.Parse(obj.ToString()) == 1;
			}

			if(src.TryGetValue("facebookpop", out obj)) {
				this.isFacebookPopup = int.Parse(obj.ToString()) == 1;
			}
		}

		if(src.TryGetValue("qpt_rec_sec", out obj)) {
			SceneManager.instance.GetHeader().qpt_rec_sec = int.Parse(obj.ToString());
		}

		if (src.TryGetValue("event_info", out obj))
		{
			this.evInfo = obj as IDictionary<string, object>;
			string evid = string.Empty;
			if(this.evInfo.TryGetValue("eventid", out obj)) {
				evid = obj.ToString();
				// The large event banner bundle is queued only for an event that has an id and no
				// banner_url of its own.
				if(!this.evInfo.ContainsKey("banner_url")) {
					this.loader.Add(AssetBundleNameUtility.GetEventLargeBanner(int.Parse(evid)));
				}
			}
		}

		if (src.TryGetValue("protect", out obj))
		{
			this.protectEvInfo = obj as IDictionary<string, object>;
			this.protectEventInfo.AddAsset(this.loader, this.protectEvInfo);
		}

		if (src.TryGetValue("protect_result", out obj)) {
			this.isProtectResult = int.Parse(obj.ToString()) == 1;
		}

		// The navigator voice bundle. OnLoadAsset rebuilds the same "voice/<naviid>_710" name,
		// with asset name "<naviid>_710", so both places must change together.
		this.loader.Add(("voice/" + MonoSingleton<DataManager>.instance.playerData.naviid + "_710"));

		// Reset first so that an absent key leaves shinouInfo null and UpdateShinouInfo hides the
		// shinou button.
		this.shinouInfo = null;
		if (src.TryGetValue("shinou_info", out obj))
		{
			this.shinouInfo = new MyPage.ShinouInfo(obj as IDictionary<string, object>);
		}

		// シェアイベント情報
		this.shareEventInfoData = null;
		if(src.TryGetValue("share_info", out obj)) {
			this.shareEventInfoData = new ShareEvent.ShareInfo(obj as IDictionary<string, object>);
			// A share event with no image URL falls back to its small banner bundle, keyed by
			// evid.
			if(string.IsNullOrEmpty(this.shareEventInfoData.imgurl)) {
				this.loader.Add(AssetBundleNameUtility.GetEventSmallBanner(this.shareEventInfoData.evid));
			}
		}
		// Runs before the assets load, because it only sets labels, panel visibility and sprite
		// names.
		this.UpdateShinouInfo();

		// 招待判断
		if (src.TryGetValue("is_invitateble", out obj)) {
			this.isActivateInvitation = int.Parse(obj.ToString()) == 1;
		}

		// キャンペーンボイス
		if (src.TryGetValue("cpvoice", out obj))
		{
			this.campaignVoice = new CampaignVoice(Footer.TYPE.HOME, obj as IDictionary<string, object>, this.loader);
		}

		// キャンペーンボイス（お知らせ）
		if (src.TryGetValue("cpvoice_announce", out obj))
		{
			this.campaignVoiceAnnounce = new CampaignVoice(obj as IDictionary<string, object>, this.loader);
		}

		// ルーキーランキングバナー
		if (src.TryGetValue("rookie_info", out obj))
		{
			// Shown only when the key is present. HideCharacterInfo later restores it by its
			// inited flag.
			this.rookieRankingMenu.Init(obj as IDictionary<string, object>);
			this.rookieRankingMenu.gameObject.SetActive(true);
		}
		else
		{
			this.rookieRankingMenu.gameObject.SetActive(false);
		}

		if (src.TryGetValue("linkfield", out obj)) {
			this.linkFieldMenu.Init(obj as IDictionary<string, object>);
			this.linkFieldMenu.gameObject.SetActive(true);
		}
		else
		{
			this.linkFieldMenu.gameObject.SetActive(false);
		}

		// 闇黒商店
		string yamiUrl	= string.Empty;
		int spine		= 0;
		if (src.TryGetValue("yami_banner", out obj)) {
			yamiUrl = obj.ToString();
		}
		if (src.TryGetValue("yami_spine", out obj)) {
			spine = int.Parse(obj.ToString());
		}
		// Always initialised; an empty URL and spine 0 are passed when the keys are absent.
		this.shopEntrance.Init(this.loader, this.imgLoader, yamiUrl, spine);

		// 運営からのお知らせメッセージ
		this.contactInfo.Clear();
		if (src.TryGetValue("contact_list", out obj)) {
			foreach(object elem in obj as object[]) {
				this.contactInfo.Add(new ContactInfo(elem as IDictionary<string, object>));
			}
		}
		// The contact button stays visible only while undelivered messages remain.
		this.contactButton.gameObject.SetActive(contactInfo.Count > 0);

		// お知らせ
		this.billbord.SetWidth(UIScaler.GetWidth(GetComponentInParent<UIRoot>()));
		this.billbordInfo.Clear();
		if(src.TryGetValue("home_notice_list", out obj)) {
			foreach(object elem in obj as object[]) {
				this.billbordInfo.Add(new GachaBillbord.BillbordInfo(elem as IDictionary<string, object>));
			}
		}
		this.billBordBg.gameObject.SetActive(this.billbordInfo.Count > 0);
		// Messages are passed only when there is at least one, and the background follows the same
		// count.
		if(this.billbordInfo.Count > 0) {			
			this.billbord.SetMessages(this.billbordInfo);
		}

		// 復帰用クエスト
		if(this.isFromtitle) {
			// Initialised only on a title boot, which is also the only case in which
			// OnCloseAddedScene shows this popup.
			if (src.TryGetValue("comeback_quest", out obj))
			{
				this.comebackQuestPopup.Init(this.loader, obj as IDictionary<string, object>);
			}
		}

		//背景・オブジェクト設定
		IDictionary<string, object> bgObjeSetting;
		if (src.TryGetValue("bg_setting", out obj))
		{
			bgObjeSetting = obj as IDictionary<string, object>;
		}
		else
		{
			// A missing "bg_setting" becomes an empty dictionary, so bgSetting.Init always runs
			// and bgSetting.Show in OnLoadAsset always has input.
			bgObjeSetting = new Dictionary<string, object>();
		}
		bgSetting.Init(this.loader, bgObjeSetting);

		//UTCオフセット
		if (src.TryGetValue("utc_offset", out obj)) {
			string utc_offset_text = obj.ToString ();
			// Example: "09:30" splits into 9 and 30, giving an offset of 9 hours 30 minutes.
			string[] str = utc_offset_text.Split(':');
			int hour = int.Parse (str [0]);
			int minutes = int.Parse (str [1]);
			MonoSingleton<DataManager>.instance.serverUtcOffset = new TimeSpan (hour, minutes, 0);
		}

		// Set replaces any earlier onLoad handler, so only OnLoadAsset runs when this batch
		// completes.
		EventDelegate.Set(this.loader.onLoad, new EventDelegate.Callback(this.OnLoadAsset));
		this.loader.Load();
	}

	public void OnTapContact()
	{
		// Only the first pending message is shown; the popup's answer goes to OnContactClosed.
		if (contactInfo.Count > 0) {
			contactPopup.Show (contactInfo [0].title, contactInfo [0].comment, OnContactClosed);
		}
	}

	private void OnContactClosed (object obj)
	{
		// Only the answer "yes" marks the message as read. Any other answer closes it, and it is
		// offered again on the next tap.
		if (obj.ToString () != "yes") {
			return;
		}
		if (contactInfo.Count == 0) {
			return;
		}

		// 開封処理
		SceneManager.instance.GetFooter().SetActiveButton(Footer.TYPE.HOME);

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "home/contact/read/";
		service.onRecieveResponse += this.OnReceiveContact;
		// Sends the first message's number. OnReceiveContact removes the first entry, so the list
		// order must not change while the request is in flight.
		service.request.param.Add("number", contactInfo [0].number.ToString());
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveContact(ProtocolService.ProtocolServiceBase service) {
		SceneManager.instance.HideLoading(0.0f, false);

		// Guards against an empty list before removing, and the button is hidden once the last
		// message is gone.
		if (contactInfo.Count == 0) {
			return;
		}
		contactInfo.RemoveAt (0);
		if (contactInfo.Count == 0) {
			contactButton.gameObject.SetActive(false);
		}
	}

	private void UpdateShinouInfo() {
		// Maps the status onto the button. ENTRY and NOENTRY get an enabled red entry button.
		// NO_JOIN, ALREADY and any status not listed get a gray disabled button with their own
		// text.
		if(this.shinouInfo != null) {
			this.shinouButtonBase.gameObject.SetActive(true);
			this.shinouTermLabel.text = this.shinouInfo.info;

			UISprite buttonSprite = this.shinouButton.GetComponent<UISprite>();
			switch(this.shinouInfo.status) {
			case ShinouInfo.Status.ENABLE:
				this.shinouDefaultPanel.SetActive(false);
				this.shinouRankPanel.SetActive(true);
				// Example: evpoint 12345 is shown as "12,345EP".
				this.shinouPointLabel.text = string.Format("{0}EP", this.shinouInfo.evpoint.ToString("#,0"));
				// A rank of 0 or less shows "--" instead of a number.
				this.shinouRankLabel.text = Localization.Format("CMN_RANK_UNIT_FORMAT", this.shinouInfo.evrank > 0 ? this.shinouInfo.evrank.ToString("#,0") : "--");
				this.shinouButtonLabel.text = Localization.Get("CMN_SHINOU");
				this.shinouButton.isEnabled = true;
				buttonSprite.spriteName = "common_btn_type07_red";
				break;
			case ShinouInfo.Status.ENTRY:
			case ShinouInfo.Status.NOENTRY:
				this.shinouDefaultPanel.SetActive(true);
				this.shinouRankPanel.SetActive(false);
				this.shinouButtonLabel.text = Localization.Get("MYPG_SHINOU_ENTRY");
				this.shinouButton.isEnabled = true;
				buttonSprite.spriteName = "common_btn_type07_red";
				break;
			case ShinouInfo.Status.NO_JOIN:
				this.shinouDefaultPanel.SetActive(true);
				this.shinouRankPanel.SetActive(false);
				this.shinouButtonLabel.text = Localization.Get("MYPG_SHINOU_NO_JOIN");
				this.shinouButton.isEnabled = false;
				buttonSprite.spriteName = "common_btn_type07_gray";
				break;
			case ShinouInfo.Status.ALREADY:
				this.shinouDefaultPanel.SetActive(true);
				this.shinouRankPanel.SetActive(false);
				this.shinouButtonLabel.text = Localization.Get("MYPG_SHINOU_ENTRY_ALREADY");
				this.shinouButton.isEnabled = false;
				buttonSprite.spriteName = "common_btn_type07_gray";
				break;
			case ShinouInfo.Status.NO_BATTALION:
				break;
			default:
				this.shinouDefaultPanel.SetActive(true);
				this.shinouRankPanel.SetActive(false);
				this.shinouButtonLabel.text = Localization.Get("MYPG_SHINOU_OUT_PERIOD");
				this.shinouButton.isEnabled = false;
				buttonSprite.spriteName = "common_btn_type07_gray";
				break;
			}
		} else {
			this.shinouButtonBase.gameObject.SetActive(false);
		}
	}

	public void OnLoadAsset() {
		// Must match the bundle name queued in OnReceiveHome.
		string naviId = string.Format("{0}_710", MonoSingleton<DataManager>.instance.playerData.naviid);
		this.shinkouVoice = this.loader.LoadObject("voice/" + naviId, naviId) as AudioClip;

		//FBボタンの表示
		if(!MonoSingleton<SystemSetting>.instance.m_bHideFBButton) {
			this.lobiChatBtn.SetActive (true);
			this.helpBtn.SetActive (false);
		} else {
			this.lobiChatBtn.SetActive (false);
			this.helpBtn.SetActive (true);
		}

		this.main.gameObject.SetActive(true);

		bgSetting.Show();

		this.eventInfo.Init(this.loader, this.evInfo);
		this.shareEventInfo.Init(this.loader, this.shareEventInfoData);		// シェアイベント情報
		this.protectEventInfo.Init(this.loader, this.protectEvInfo);
		// Repositioned after the three event panels are initialised, so the table lays out only
		// the ones that ended up visible.
		this.eventTable.Reposition();
		this.shopEntrance.OnLoadAsset();

		if(this.favCharData != null) {
			this.myCharIcon.Init(this.favCharData, this.iconAsset, null);
		}

		// Shows the first party. The -1 start of currentPartyIndex makes sure this call fills the
		// slots.
		this.ChangeParty(0);

		if(!string.IsNullOrEmpty(this.bagID)) {
			this.mysteryBag.gameObject.SetActive(true);
			UITexture mysteryBagTexture = this.mysteryBag.GetComponent<UITexture>();

			if (mysteryBagTexture != null)
			{
				mysteryBagTexture.mainTexture = this.loader.LoadObject("mbag/" + this.bagID, "btn.png" ) as Texture2D;
				if (mysteryBagTexture.mainTexture != null)
				{
					// The pivot is moved to the top right while the widget is resized to the
					// texture's own size, then set back to Center. The collider is then resized to
					// match the new size.
					mysteryBagTexture.pivot = UIWidget.Pivot.TopRight;
					mysteryBagTexture.width = mysteryBagTexture.mainTexture.width;
					mysteryBagTexture.height = mysteryBagTexture.mainTexture.height;
					mysteryBagTexture.pivot = UIWidget.Pivot.Center;
					mysteryBagTexture.ResizeCollider();
				}
			}
			
		} else {
			this.mysteryBag.gameObject.SetActive(false);
		}

		// The menu badge comes from the friend and message counts stored in noticeNumData by
		// OnReceiveHome.
		this.menuButtonNoticeNumPrefab.Init(this.noticeNumData.GetTotalNum());

		SceneManager.instance.HideLoading(0.0f, false);	
		if(this.campaignVoiceAnnounce != null) {
			this.campaignVoiceAnnounce.OnLoadAsset(this.loader, false);
		}		
		if(this.campaignVoice != null) {
			this.campaignVoice.OnLoadAsset(this.loader, true);
		}

		// The special login bonus scene receives OnOpenWeeklyBonus as its callback, so the weekly
		// bonus always follows it; without the special bonus the weekly step starts at once.
		if (this.isShowSpecialLoginBonus == true)
		{
			SceneManager.instance.AddScene(SceneId.SpecialLoginBonus,
			                               new SpecialLoginBonus.BootParam(OnOpenWeeklyBonus));
		}
		else
		{
			this.OnOpenWeeklyBonus();
		}
	}

	private void	OnOpenWeeklyBonus()
	{
		//クリックマスクON
		loginBonusClickMask.SetActive(true);

		if (this.weeklyBonusDatas != null)
		{
			// 週間ログインボーナス
			SceneManager.instance.AddScene(SceneId.WeeklyBonus,
			                               this.weeklyBonusDatas);
		}
		else
		{
			// With no weekly data the chain skips straight to the next step.
			this.OnCloseWeeklyBonus();
		}
	}

	private void	OnCloseWeeklyBonus()
	{
		// キャンペーンログインボーナスやイベントお知らせ処理に伴って
		// 画面が開いたのかどうかフラグ
		bool	isFeatureOpened	= false;

		//起動時限定処理
		//マイページに遷移したタイミングでのみ
		//QPの更新も実施する。
		//同様のタイミングでイベント受け取り結果とかの
		//画面を出す
		if (isFromtitle == true)
		{
			//QP値の更新を行う
			ApplicationManager.instance.RequestRefreshToken();

			if(MonoSingleton<DataManager>.instance.campaignData != null)
			{
				SceneManager.instance.AddScene(SceneId.CampaignPresent, null);
			}

			// ログインボーナスが無ければお知らせwindow
			if (this.loginBonusDatas.Count == 0)
			{
				loginBonusClickMask.SetActive(false);
				//ログインボーナスがない時
				//ニュースポップアップ
				SceneManager.instance.AddScene(SceneId.Announce, this.unreadAnnounceNoticeNumPrefab);
				
				isFeatureOpened = true;
			}
		}

		// Pending login bonuses open their scene with the announce badge attached. When that scene
		// closes, OnCloseAddedScene carries the chain on.
		if (this.loginBonusDatas.Count > 0)
		{
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
			SceneManager.instance.AddScene(SceneId.LoginBonus,
			                             new LoginBonus.BootParam{loginBonusDatas = loginBonusDatas,
				unreadAnnounceNoticeNumPrefab = unreadAnnounceNoticeNumPrefab});
			
			isFeatureOpened = true;
		}
		else
		{
			//クリック防止マスクを非表示
			loginBonusClickMask.SetActive(false);

			//マイページに遷移したタイミングが起動時でなければプロテクト結果を表示
			if (isFromtitle == false
			    && (this.isProtectResult == true))
			{
				SceneManager.instance.AddScene(SceneId.ProtectResultPopup, new ProtectResultPopup.BootParam(null));
			}
		}

		// The review popup opens here only when no other feature scene was opened; otherwise it
		// waits for ShowLastPopups.
		if(isFeatureOpened == false)
		{
			// レビュー、Fp受け取り
			if(this.isReviewPopup || this.isFacebookPopup) {
				this.reviewPopup.Show(this.isReviewPopup, this.isFacebookPopup);
			}
		}
	}

	private IEnumerator DownloadImage(string url, UITexture texture) {
		Texture2D tex = null;
		using (WWW www = new WWW(string.Format("{0}{1}", MonoSingleton<ProtocolManager>.instance.GetDomain(), CommonURL.Filter(url)))) {
			while (!www.isDone && www.error == null) {
				yield return 0;
			}
			
			if (string.IsNullOrEmpty(www.error)) {
				tex = www.texture;
			} else {
				Debug.LogError("www Error:" + www.error);
			}
		}

		if (tex != null) {
			texture.mainTexture = tex;
		}
	}

	public void OnCloseAddedScene(object param) {
		SceneRoot scene = param as SceneRoot;
		if(scene != null) {
			bool isFeatureClose = false;
			// Only the closing of LoginBonus or Announce continues the chain; any other scene
			// closing is ignored.
			switch (scene.sceneId) {
				// ホーム表示時の複数お知らせ対応
				case SceneId.LoginBonus:
					isFeatureClose = true;
					break;
				case SceneId.Announce:
					loginBonusClickMask.SetActive(false);
					isFeatureClose = true;
					break;
				}

			if(isFeatureClose == true)
			{
				if(isFromtitle)
				{
					// On a title boot the comeback quest popup comes first. Its close then shows
					// the protect result, whose own close calls ShowLastPopups, or calls
					// ShowLastPopups directly.
					comebackQuestPopup.Show(delegate(object dummy) {
						// プロテクト結果(待たせた恐縮)
						if(this.isProtectResult) {
							SceneManager.instance.AddScene(SceneId.ProtectResultPopup, new ProtectResultPopup.BootParam(this.ShowLastPopups));
						} else {
							this.ShowLastPopups();
						}
					});
				}
				else
				{
					// プロテクト結果(待たせた恐縮)
					if(this.isProtectResult) {
						// On a non-title visit only the protect result is shown, with no follow-up
						// popups.
						SceneManager.instance.AddScene(SceneId.ProtectResultPopup, new ProtectResultPopup.BootParam(null));
					}
				}
			}
		}
	}

	private void ShowLastPopups() {
		// The review popup takes precedence; the invitation check runs only when no review popup
		// is due.
		if(this.isReviewPopup || this.isFacebookPopup) {
			this.reviewPopup.Show(this.isReviewPopup, this.isFacebookPopup);
		} else {
			this.InvitationCheck();
		}
	}

	public void ChangeParty(int idx) {
		// Asking for the party already shown does nothing. Example: a party of two characters with
		// three slots fills slots 0 and 1 and hides slot 2.
		if (this.currentPartyIndex != idx) {
			this.currentPartyIndex = idx;

			MypageData.Party party = this.parties.Get(idx);
			this._partydata.SetPartyName(party);

			// An empty party hides the whole character group, and the slot objects keep their
			// previous state.
			if(party.is_empty) {
				this._chara.SetActive(false);
			} else {
				for (int i = 0; i < characters.Count; i++) {
					MyPage.CharaInfo c = characters[i];
					if (i < party.chars.Count) {
						c.chara.gameObject.SetActive (true);
						c.chara.data = party.chars [i];
						c.chara.Init (this.loader, c.index, c.flip);

					} else {
						c.chara.gameObject.SetActive(false);
					}
				}
				this._chara.SetActive(true);
			}
		}
	}

	void SetCharacterLayer(GameObject go, int from, int to) {
		if(go.layer == from) {
			go.layer = to;
		}

		foreach(Transform child in go.transform) {
			if(child.gameObject.layer == from) {
				child.gameObject.layer = to;
			}
		}
	}

	public bool SelectCharacter(MypageCharacter target) {
		// Returns true without selecting anything when the character has no master data. Returns
		// false, leaving the selection as it is, when a character with a different object name is
		// already active.
		if (target.data.master == null) {
			return true;
		}
		if (this.activeChar != null &&
				this.activeChar.gameObject.name != target.gameObject.name) {
			return false;
		}
		if (this.activeChar != null &&
				this.activeChar.gameObject.name != target.gameObject.name) {
			this.activeChar = null;
		}
		SetCharacterInfo(target);
		ShowCharacterInfo();

		// The mask and gray ground dim the scene behind the selected character, and
		// DeselectCharacter undoes both.
		this._mask.SetActive(true);
		this._ground.color = Color.gray;
		this.SetActiveCharacter(target);

		this.activeChar = target;

		return true;
	}

	private void SetActiveCharacter(MypageCharacter active) {
		// With a character given, only that one stays white and clickable and the rest turn gray
		// with their colliders off. With null, every slot is restored.
		foreach (MyPage.CharaInfo c in characters) {
			if (active != null) {
				if (active == c.chara) {
					c.chara.widget.color = Color.white;
					c.chara.collider.enabled = true;
				} else {
					c.chara.widget.color = Color.gray;
					c.chara.collider.enabled = false;
				}
			} else {
				c.chara.widget.color = Color.white;
				c.chara.collider.enabled = true;
			}
		}
	}

	public void DeselectCharacter() {
		if (this.activeChar != null) {
			this.activeChar = null;
		}
		// Restores every slot and hides the detail panel, even when nothing was selected.
		SetActiveCharacter (null);
		this._mask.SetActive(false);
		this._ground.color = Color.white;
		this.HideCharacterInfo();
	}

	public void SetCharacterInfo(MypageCharacter target) {
		// Fills the detail panel and its three textures from the character's data through the
		// shared loader.
		this._chardata.Set(this.loader, target.data);
		this._charTexture.mainTexture = target.data.LoadIllustTexture(this.loader);
		this._attrTexture.mainTexture = target.data.LoadAttrTexture(this.loader);
		this._backTexture.mainTexture = target.data.LoadBackTexture(this.loader);
	}

	public PlayerData player {
		set {
		}
	}

	public void ShowCharacterInfo() {
		// The showchar guard makes repeated calls do nothing. The event panels, shop entrance,
		// mystery bag and shinou button are hidden while the detail panel is open.
		if (!showchar) {
			this._charBg.SetActive(true);
			this._charInfo.SetActive(true);
			this._subHeader.SetActive(false);
			this.shopEntrance.gameObject.SetActive(false);
			this.protectEventInfo.gameObject.SetActive(false);
			this.eventInfo.gameObject.SetActive(false);
			this.rookieRankingMenu.gameObject.SetActive(false);
			this.linkFieldMenu.gameObject.SetActive(false);
			this.shareEventInfo.gameObject.SetActive(false);

			this.mysteryBag.gameObject.SetActive(false);
			this.shinouButtonBase.gameObject.SetActive(false);
			showchar = true;
		}
	}

	public void HideCharacterInfo() {
		// Restores each panel by the same rule that decided its visibility after loading: the
		// inited flag of each panel, a non-empty bagID for the mystery bag, and a non-null
		// shinouInfo for the shinou button.
		if (showchar) {
			this._charBg.SetActive(false);
			this._charInfo.SetActive(false);
			this._subHeader.SetActive(true);
			this.shopEntrance.gameObject.SetActive(this.shopEntrance.inited);
			this.protectEventInfo.gameObject.SetActive(this.protectEventInfo.inited);
			this.eventInfo.gameObject.SetActive(this.eventInfo.inited);
			this.rookieRankingMenu.gameObject.SetActive(this.rookieRankingMenu.inited);
			this.linkFieldMenu.gameObject.SetActive(this.linkFieldMenu.inited);
			this.shareEventInfo.gameObject.SetActive(this.shareEventInfo.inited);

			this.mysteryBag.gameObject.SetActive(!string.IsNullOrEmpty(this.bagID));
			this.shinouButtonBase.gameObject.SetActive(this.shinouInfo != null);
			showchar = false;
		}
	}

	public void OnOpenSubMenu() {
		// The sub menu calls back into UpdateMenuNoticeNum so that the menu badge follows any
		// changes it makes to the counts.
		this._submenu.callbackChangeNoticeNum = UpdateMenuNoticeNum;
		this._submenu.Show(this.noticeNumData, this.isActivateInvitation);
	}

	public void OnPressShinkou(GameObject go) {
		SceneManager.instance.ChangeScene(SceneId.Shinkou, null);
	}

	public void OnPressNews(GameObject go) {
		// Plays the announcement campaign voice when one was supplied, then opens announcements
		// with the badge to update.
		if (this.campaignVoiceAnnounce != null)
		{
			this.campaignVoiceAnnounce.Play();
		}
		
		SceneManager.instance.AddScene(SceneId.Announce, this.unreadAnnounceNoticeNumPrefab);
	}

	public void OnPressBox(GameObject go) {
		SceneManager.instance.AddScene(SceneId.Present, null);
	}

	public void OnPressDetail() {
		// Does nothing unless a character is currently selected.
		if (this.activeChar != null) {
			CharacterDetailData.BootParam bootParam = new CharacterDetailData.BootParam();
			bootParam.parent = null;
			bootParam.mid = activeChar.data.mid;
			bootParam.cid = activeChar.data.cid;

			SceneManager.instance.AddScene(SceneId.CharacterDetail, bootParam);
		}
	}

	public void OnPressTwEvent() {
		// Example continued: a read list of [5] plus the set {3, 8} becomes [5, 3, 8], which is
		// written back to DataManager, and the badge is set to 0.
		List<int> twEvent = MonoSingleton<DataManager>.instance.readCopSmellEvent;
		foreach (var id in this.twEventIDList) {
			twEvent.Add(id);
		}
		MonoSingleton<DataManager>.instance.readCopSmellEvent = twEvent;
		this.unreadCopSmellNoticeNumPrefab.Init(0);

		SceneManager.instance.AddScene(SceneId.TwEvent, this.presentNoticeNumPrefab);
	}

	public void OnOpenSimulatorWindow() {
		// Builds domain + "debug/runtime/?session=<id>&url=<escaped simulator path>", logs it and
		// opens it outside the app.
		string domain = MonoSingleton<ProtocolManager>.instance.GetDomain();
		string session = MonoSingleton<ProtocolManager>.instance.GetSessionId();
		string url = domain + "debug/runtime/?session=" + session + "&url=" + WWW.EscapeURL("debug/runtime/simulator/");
		Debug.Log(url);
		Application.OpenURL(url);
	}

	public void OnClickNextBanner() {
		// Moves only when a next banner exists, and the setter updates the prev/next buttons
		// before the scroll is centred.
		if(currentBannerIdx + 1 < banners.Count) {
			currentBannerIdx = currentBannerIdx + 1;
			_bannerParent.CenterOn(banners[currentBannerIdx].transform);
		}
	}

	public void OnClickPrevBanner() {
		// Stops at the first banner; the index never goes below 0.
		if(0 <= currentBannerIdx - 1) {
			currentBannerIdx = currentBannerIdx - 1;
			_bannerParent.CenterOn(banners[currentBannerIdx].transform);
		}
	}

	private void OnCenter(GameObject obj) {
		// The centred object's name is its banner index. Example: centring banner "2" sets the
		// index to 2 and switches on toggle 2. Names outside the range are ignored.
		int tapedBatnnerIdx = int.Parse(obj.name);
		if (0 <= tapedBatnnerIdx && tapedBatnnerIdx < this.bannerPageToggles.Count) {
			currentBannerIdx = tapedBatnnerIdx;	// 次と前のボタンに影響するため、scrollで移動した場合も後ろを入れる
			bannerPageToggles[tapedBatnnerIdx].value = true;
		}
	}

	public void OnTapPageToggle(GameObject obj) {
		// A toggle's name is the index of its banner, and the matching banner is centred.
		int tapedBatnnerIdx = int.Parse(obj.name);
		if (0 <= tapedBatnnerIdx && tapedBatnnerIdx < this.banners.Count) {
			_bannerParent.CenterOn(this.banners[tapedBatnnerIdx].gameObject.transform);
		}
	}

	public void OnClickBanner(Banner banner) {
		this.OnOpenSimulatorWindow();
	}

	public void OnPressMenu(GameObject obj) {
		// Dispatches on the tapped object's name; names not listed do nothing.
		switch (obj.name) {
		case "MyChar":
			SceneManager.instance.AddScene(SceneId.CharacterProfile, null);
			break;
		case "Guild":
			SceneManager.instance.ChangeScene(SceneId.GuildEntry, null);
			break;
		case "Ranking":
			SceneManager.instance.AddScene(SceneId.Ranking, null);
			break;
		case "Shinkou":
			// Plays the navigator voice loaded in OnLoadAsset before leaving for the Shinkou
			// scene.
			MonoSingleton<SoundManager>.instance.PlayVoice(this.shinkouVoice, null);
			SceneManager.instance.ChangeScene(SceneId.Shinkou, null);
			break;
		case "LobiChat":
			CommunityBridge.officialCommunityHandler();
			break;
		case "Mission":
			SceneManager.instance.AddScene(SceneId.Mission, null);
			break;
		case "MysteryBag":
			// Opens the bag scene only when the home response supplied a bag id.
			if(!string.IsNullOrEmpty(this.bagID)) {
				SceneManager.instance.AddScene(SceneId.MysteryBag, this.bagID);
			}
			break;
		case "Shinou":
			this.OnPressShinou();
			break;
		}
	}

	private void OnPressShinou() {
		// ENTRY, NOENTRY and NO_BATTALION send an entry request with evid. ENABLE opens Colosseum
		// in SHINOU mode with the event's id, type and subtype, and MyPage as the scene to return
		// to. Any other status does nothing.
		if(this.shinouInfo != null && this.shinouInfo.status != ShinouInfo.Status.NONE) {
			switch(this.shinouInfo.status) {
			case ShinouInfo.Status.ENTRY:
			case ShinouInfo.Status.NOENTRY:
			case ShinouInfo.Status.NO_BATTALION:
				ProtocolService.DefaultService service = new ProtocolService.DefaultService();
				service.url = "colosseum/event/entry/";
				service.onRecieveResponse += this.OnReceiveShinouEntry;
				service.request.param.Add("evid", this.shinouInfo.evid);
				service.isLoading = false;
				ProtocolManager.Request(service);
				SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
				break;
			case ShinouInfo.Status.ENABLE:
				ColosseumData.ColosseumBootParam bootParam = new ColosseumData.ColosseumBootParam(ColosseumData.MODE.SHINOU, this.shinouInfo.evid, SceneId.MyPage);
				bootParam.eventType = this.shinouInfo.evtype;
				bootParam.eventSubtype = this.shinouInfo.evsubtype;
				SceneManager.instance.ChangeScene(SceneId.Colosseum, bootParam);
				break;
			default:
				break;
			}
		}
	}

	public void OnReceiveShinouEntry(ProtocolService.ProtocolServiceBase service) {
		SceneManager.instance.HideLoading(0.0f, false);

		IDictionary<string, object> src = service.responseObject.param;
		// The response replaces shinouInfo. An absent "shinou_info" leaves it null, and
		// UpdateShinouInfo then hides the button.
		this.shinouInfo = null;
		object obj;
		if(src.TryGetValue("shinou_info", out obj)) {
			this.shinouInfo = new MyPage.ShinouInfo(obj as IDictionary<string, object>);
		}

		// ENABLE or ALREADY counts as entered. NO_BATTALION gets its own notice, and any other
		// outcome shows the cannot-enter text.
		if(this.shinouInfo != null && (this.shinouInfo.status == ShinouInfo.Status.ENABLE || this.shinouInfo.status == ShinouInfo.Status.ALREADY)) {
			this.entryConfirmMessage.text = Localization.Get("MYPG_SHINOU_ENTRIED");
		} else {
			this.entryConfirmMessage.text = Localization.Get("MYPG_SHINOU_CANT_ENTRY");
			if(this.shinouInfo != null && this.shinouInfo.status == ShinouInfo.Status.NO_BATTALION) {
				this.entryConfirmMessage.text = Localization.Get("MYPG_SHINOU_ATTENTION");
			}
		}
		this.entryConfirmPopup.Show(null);
		this.UpdateShinouInfo();
	}

	public void OnCloseCharacterProfile(object obj) {
		CharacterIconBase.Data data = obj as CharacterIconBase.Data;
		// Updates only when there is no favorite yet or the chosen character id differs. A new
		// favorite starts from a fresh FavCharData, whose mid becomes oldMid.
		if(this.favCharData == null || this.favCharData.cid != data.cid) {
			if(this.favCharData == null) this.favCharData = new MypageData.FavCharData();
			long oldMid = this.favCharData.mid;
			this.favCharData.cid = data.cid;
			this.favCharData.mid = data.mid;
			this.favCharData.rare = data.rare;
			this.favCharData.attr = data.attr;
			this.favCharData.awake = data.awake;

			// A different mid needs a new icon bundle: the loader queue is cleared, the icon is
			// queued, and OnLoadFavCharIcon replaces OnLoadAsset as the onLoad handler. The same
			// mid just redraws the icon.
			if(oldMid != data.mid) {
				this.loader.Clear();
				this.iconAsset.AddLoadMasterId(this.favCharData.mid);
				EventDelegate.Set(this.loader.onLoad, this.OnLoadFavCharIcon);
				SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
				this.loader.Load(true);
			} else {
				this.myCharIcon.Init(this.favCharData, this.iconAsset, null);
			}
		}
	}

	private void OnLoadFavCharIcon() {
		this.myCharIcon.Init(this.favCharData, this.iconAsset, null);
		SceneManager.instance.HideLoading(0.0f, false);
	}

	public void OnChangeCharacterRarity(object obj) {
		CharacterDetailData.Detail detail = obj as CharacterDetailData.Detail;
		// Updates rarity in three places: the favorite icon if the character matches, the party's
		// copy of the character, and the detail panel.
		if(this.favCharData != null && this.favCharData.cid == detail.cid) {
			this.favCharData.rare = detail.rare;
			this.myCharIcon.Init(this.favCharData, this.iconAsset, null);
		}
		MypageData.Char srcChar = this.parties.GetChar(detail.cid);
		if(srcChar != null) {
			srcChar.rare = detail.rare;
			srcChar.levelmax = detail.maxlevel;
		}
		this._chardata.UpdateParam(this.loader, detail);
	}

	public void UpdateMenuNoticeNum() {
		this.menuButtonNoticeNumPrefab.Init(this.noticeNumData.GetTotalNum());
	}

	//ホームに行く毎のお知らせ通信
	public void RenewHomeNumNoticeBadge(string noticeStr) {
		// Example: "3_5" sets the present badge to 3 and the cleared mission badge to 5. Parts
		// that do not parse, and any parts past the second, are skipped.
		string[] numStrs = noticeStr.Split(new string[]{"_"}, StringSplitOptions.None);
		NoticeNumPrefab[] NoticeNumPrefabs = {presentNoticeNumPrefab,clearedMissionNoticeNumPrefab};
		
		for(int i = 0; i < numStrs.Length; i++) {
			int buf = -1;
			
			if(int.TryParse(numStrs[i],out buf) && NoticeNumPrefabs.Length > i) {
				NoticeNumPrefabs[i].Init(buf);
			}
		}
	}
	
	public void OnPressExit() {
		this.exitPopup.Show(this.OnExitCallback);
	}

	private void OnExitCallback(object obj) {
		// Quits only on the answer "yes"; any other answer just closes the popup.
		if(obj.ToString() == "yes") {
			Application.Quit();
		}
	}
	
	// 招待処理チェック
	public void InvitationCheck(object dummy = null) {
		// Without a stored inviter id there is nothing to report, and no request is sent.
		string inviterHoid = MonoSingleton<DataManager>.instance.invitaterHoid;
		if (string.IsNullOrEmpty(inviterHoid)) {
			return;
		}
		
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "invitation/access/";
		service.request.param.Add("hoid", inviterHoid);
		service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) => {
			var responseData = response.responseObject.param;
			object obj;
			if (responseData.TryGetValue("format", out obj)) {
				// The server's format string receives a line break as {0}; for example "A{0}B"
				// becomes "A", a new line, then "B".
				Alert.cautionDesc = string.Format(obj.ToString(), System.Environment.NewLine);
				SceneManager.instance.HideLoading (0.0f, false);
				SceneManager.instance.AddScene (SceneId.Alert, null);
				// Cleared after the alert so that later checks return early and the server is not
				// asked again.
				MonoSingleton<DataManager>.instance.invitaterHoid = null;
			}
		};
		service.isLoading = false;
		ProtocolManager.Request (service);
		SceneManager.instance.ShowLoading (true, Loading.TYPE.CONNECT, 0f);
	}
}
