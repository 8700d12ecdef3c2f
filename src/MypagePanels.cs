/*
 * Drives the home-screen panels: event banners and ranking buttons, the selected character's
 * stats, a party carousel, a pop-in menu, skill rows, and a sub-menu with notice counts, book and
 * debug views and account transfer data. The event panels read loosely typed server dictionaries,
 * parsing each value from its string form with int.Parse and falling back to defaults when a key
 * is absent. MypageProtectEventInfo needs AddAsset before Init, because AddAsset queues the banner
 * bundle on the loader and records the asset name that Init later loads from. Navigation goes
 * through SceneManager.instance, and server calls go through ProtocolManager with a response
 * callback that hides the loading overlay or switches scene. Party and sub-menu buttons are told
 * apart by their GameObject names, which are parsed as list indexes or matched against switch
 * cases.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ralvero;
using System;
using UnitySocialNetwork;

/// <summary>
/// Shows an event's banner, the player's point total and rank, and up to two ranking buttons; Init
/// must run before the press handlers, since they read the event type, sub type and id that Init
/// stores.
/// </summary>
public class MypageEventInfo : MonoBehaviour {

	[SerializeField] ImageLoader imageLoader;
	[SerializeField] UITexture banner;
	[SerializeField] UILabel eventPoint;
	[SerializeField] UILabel eventRanking;
	[SerializeField] GameObject singlePersonalButton;
	[SerializeField] GameObject singleGuildButton;
	[SerializeField] GameObject doubleButtons;

	/// <summary>
	/// Set true only at the end of an Init whose info is non-null and enabled; it stays false when
	/// the panel is hidden.
	/// </summary>
	private bool _inited = false;
	public bool inited { get { return _inited; } }

	private int eventType;
	private string eventSubType;
	private string guildRankingEventId;

	/// <summary>
	/// Hides the panel when info is null or its "enable" value is not 1; otherwise it parses each
	/// optional key, picks the banner source and toggles the buttons. Values go through ToString
	/// and int.Parse, so a non-numeric value throws FormatException.
	/// </summary>
	public void Init(AssetBundleLoader loader, IDictionary<string, object> info) {
		if(info != null) {
			bool enable = false;
			object value;
			if(info.TryGetValue("enable", out value)) {
				enable = (int.Parse(value.ToString()) == 1);
			}
			if(!enable) {
				gameObject.SetActive(false);
				return;
			}

			int point = 0;
			if(info.TryGetValue("point", out value)) {
				point = int.Parse(value.ToString());
			}
			int rank = 0;
			if(info.TryGetValue("rank", out value)) {
				rank = int.Parse(value.ToString());
			}
			if(info.TryGetValue("type", out value)) {
				this.eventType = int.Parse(value.ToString());
			}
			if(info.TryGetValue("sub_type", out value)) {
				this.eventSubType = value.ToString();
			}

			// isind defaults to true while isguild defaults to false, so info with neither key
			// shows only the personal ranking button.
			bool isind = true;
			if(info.TryGetValue("isind", out value)) {
				isind = (int.Parse(value.ToString()) == 1);
			}

			bool isguild = false;
			if(info.TryGetValue("isguild", out value)) {
				isguild = (int.Parse(value.ToString()) == 1);
			}

			if(info.TryGetValue("eventid", out value)) {
				this.guildRankingEventId = value.ToString();
			}

			// With "banner_url" the texture is fetched by ImageLoader; otherwise the banner comes
			// from the asset bundle named from eventid, which must then be present and numeric for
			// int.Parse to succeed.
			if(info.TryGetValue("banner_url", out value)) {
				imageLoader.LoadTexture(banner, value.ToString());
			} else {
				banner.mainTexture = loader.LoadObject (Commons.AssetBundleNameUtility.GetEventLargeBanner (int.Parse (this.guildRankingEventId), 0), this.guildRankingEventId) as Texture2D;
				banner.MakePixelPerfect();
			}

			//ランキング有効はどちらか片方でもtrue
			doubleButtons.SetActive(isind&&isguild);
			// Both flags true shows only doubleButtons; exactly one true shows the matching single
			// button; both false shows none. Reading doubleButtons.activeSelf relies on the
			// SetActive call just above.
			singlePersonalButton.SetActive(isind&&!doubleButtons.activeSelf);
			singleGuildButton.SetActive(isguild&&!doubleButtons.activeSelf);

			// Example: point 12345 renders as "12,345pt" under comma grouping; 0 or below shows "-
			// pt", and a rank of 0 or below shows the no-rank text.
			eventPoint.text = point > 0 ? string.Format ("{0:#,0}pt", point) : "- pt";
			eventRanking.text = rank > 0 ? Localization.Format ("CMN_RANK_COMMA_UNIT_FORMAT", rank) : Localization.Get ("CMN_NO_RANK");

			gameObject.SetActive(true);

			this._inited = true;
		} else {
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Opens the personal event ranking with the type and sub type stored by Init; before Init they
	/// are 0 and null.
	/// </summary>
	public void OnPressEventRanking() {
		SceneManager.instance.AddScene(SceneId.RankingCommon, new Ranking.CommonRanking.Param(Ranking.AddSceneParam.EVENT_PERSONAL, this.eventType, this.eventSubType, null));
	}
		
	/// <summary>
	/// Does nothing until Init has stored an eventid; the id string travels in the sub-type slot of
	/// the ranking param, next to a fixed type.
	/// </summary>
	public void OnPressGuildEventRanking() {
		if (String.IsNullOrEmpty (this.guildRankingEventId))
			return;
		
		var evType = 4;//ギルド戦

		var param = new Ranking.CommonRanking.Param (Ranking.AddSceneParam.EVENT_GUILD, evType, this.guildRankingEventId, null);
		SceneManager.instance.AddScene (SceneId.RankingCommon, param);
	}
}

/// <summary>
/// Fills a character's name, level, stats and icon. One icon Data instance is reused, so
/// UpdateParam can compare against the cid last passed to Set.
/// </summary>
public class MypageInfoChar : MonoBehaviour {
	public UILabel _namePrefix, _name;
	public CharacterIconBase _icon;
	public UILabel _level, _levelMax;
	public UILabel _hp, _atk, _def, _agi;

	private CharacterIconBase.Data iconData = new CharacterIconBase.Data();

	public void Set(AssetBundleLoader loader, MypageData.Char data)
	{
		_name.text = data.master.name;
		_namePrefix.text = data.master.byword;
		_level.text = data.level.ToString();
		_levelMax.text = "/" + data.levelmax.ToString();
		_hp.text = data.hp.ToString();
		_atk.text = data.atk.ToString();
		_def.text = data.def.ToString();
		_agi.text = data.agi.ToString();
		// Copies the icon fields into the shared Data object; UpdateParam later reads cid from it
		// and overwrites rare.
		iconData.mid = data.mid;
		iconData.cid = data.cid;
		iconData.attr = data.attr;
		iconData.rare = data.rare;
		iconData.awake = data.awake;
		_icon.Init(iconData,null,loader);
		_icon.enbableCollider = false;
	}

	/// <summary>
	/// Returns the element at idx, or null when the list is null or idx is out of range, because
	/// any exception is caught.
	/// </summary>
	private MasterData.Skill GetSkill(List<MasterData.Skill> data, int idx)
	{
		try { return data[idx]; }
		catch (System.Exception) { return null; }
	}

	/// <summary>
	/// Ignores details for any character other than the one last shown by Set; on a match it
	/// redraws the icon with the new rarity and shows the new level cap, leaving the other labels
	/// as they were.
	/// </summary>
	public void UpdateParam(AssetBundleLoader loader, CharacterDetailData.Detail data)
	{
		if(iconData.cid != data.cid) { return; }
		iconData.rare = data.rare;
		_icon.Init(iconData,null,loader);
		_levelMax.text = "/" + data.maxlevel.ToString();
	}
}

/// <summary>
/// Party carousel. Each item's and toggle's GameObject name is its index, so the name of a centered
/// child selects both the toggle and the party. Centering events arrive from UICenterOnChild
/// through the callbacks wired in Awake.
/// </summary>
public class MypageInfoParty : MonoBehaviour {
	public UILabel _name;
	public List<UIToggle> _partytoggles = new List<UIToggle>();
	public List<MypageInfoPartyItem> _partyitems = new List<MypageInfoPartyItem>();
	public MyPage _parent;
	public UICenterOnChild _child;
	private GameObject center;

	/// <summary>
	/// Plain assignment replaces any onCenter or onFinished callback already set on the
	/// UICenterOnChild.
	/// </summary>
	private void Awake() {
		_child.onCenter = OnCenter;
		_child.onFinished = OnFinished;
	}

	public void Init(MypageData.Parties parties)
	{
		foreach(MypageInfoPartyItem item in _partyitems)
		{
			// Each item's GameObject name must parse as an int; that number is the key passed to
			// parties.Get.
			item.Set(parties.Get(int.Parse(item.name)));
		}
	}

	public void SetPartyName(MypageData.Party data)
	{
		// An empty name falls back to the localized no-name text followed by the pid; for example,
		// pid 3 gives that text with "3" appended.
		if(data.name.Length != 0) {
			_name.text = data.name;
		} else {
			string temp = Localization.Get("NONAMEPARTY");
			_name.text = temp + data.pid.ToString();
		}
	}

	/// <summary>
	/// The clicked object's name indexes _partyitems, so toggle names and item order must line up.
	/// The carousel then scrolls, and OnCenter and OnFinished follow.
	/// </summary>
	public void OnClick(GameObject obj)
	{
		int index = int.Parse(obj.name);
		_child.CenterOn(_partyitems[index].gameObject.transform);
	}

	/// <summary>
	/// Runs when centering stops and reads the center recorded by OnCenter, so OnCenter must have
	/// run first; only here is the party change committed on the parent.
	/// </summary>
	public void OnFinished()
	{
		int index = int.Parse(center.name);
		_partytoggles[index].value = true;
		_parent.ChangeParty(index);
	}

	public void OnCenter(GameObject obj)
	{
		// Only a newly centered child updates the toggle, so repeated callbacks for the same item
		// do nothing.
		if(center == null || center.name != obj.name) {
			center = obj;
			int index = int.Parse(center.name);
			_partytoggles[index].value = true;
		}
	}
}

public class MypageInfoPartyItem :  MonoBehaviour {
	public UILabel _bpt;

	public void Set(MypageData.Party data)
	{
		// A battle point value of 0 shows "-" instead of a number.
		if(data.bpt == 0) {
			_bpt.text = "-";
		} else {
			_bpt.text = data.bpt.ToString();
		}
	}
}

/// <summary>
/// Any press event, down or up, clears the parent's character selection, since isDown is not
/// checked.
/// </summary>
public class MypageMask : MonoBehaviour {
	public MyPage _parent;

	public void OnPress(bool isDown)
	{
		_parent.DeselectCharacter();
	}
}

/// <summary>
/// Fades a pop-up menu in at a given local position and out on click. The same TweenAlpha serves
/// both directions, and its to value tells OnAnimationEnd which fade just finished.
/// </summary>
public class MypageMenu : MonoBehaviour {
	public UISprite menu, button;
	public TweenAlpha alpha;

	private bool show = false;

	public void Show(Vector3 pos)
	{
		gameObject.SetActive(true);
		menu.transform.localPosition = pos;
		var button_pos = button.transform.localPosition;
		// Moves the button a third of its width away from the side the menu sits on. An x below
		// -100 shifts it to positive x, above 100 to negative x, and anything between centers it.
		// Example: width 90 and pos.x -150 give x 30.
		if(pos.x < -100) {
			button.transform.localPosition = new Vector3(button.width/3, button_pos.y, button_pos.z);
		} else if(pos.x > 100) {
			button.transform.localPosition = new Vector3(-(button.width/3), button_pos.y, button_pos.z);
		} else {
			button.transform.localPosition = new Vector3(0, button_pos.y, button_pos.z);
		}
		alpha.from = 0;
		alpha.to = 1;
		alpha.ResetToBeginning();
		alpha.PlayForward();
	}

	public void OnAnimationEnd()
	{
		// Only a finished fade-out (to is 0) deactivates the menu; the end of a fade-in leaves it
		// shown.
		if(alpha.to == 0) { gameObject.SetActive(false); }
	}

	/// <summary>
	/// Starts the fade-out from full opacity; the object stays active until OnAnimationEnd sees the
	/// tween end.
	/// </summary>
	public void OnClick()
	{
		alpha.from = 1;
		alpha.to = 0;
		alpha.ResetToBeginning();
		alpha.PlayForward();
	}
}

/// <summary>
/// Shows a protect event's banner, battle and target names, HP gauge, scores, wave and a countdown
/// that Update ticks every frame from a deadline computed in Init.
/// </summary>
public class MypageProtectEventInfo : MonoBehaviour {

	[SerializeField] ImageLoader imageLoader;
	[SerializeField] UITexture banner;

	[SerializeField] UILabel battleName;
	[SerializeField] VSGauge gauge;
	[SerializeField] UILabel targetName;
	[SerializeField] UILabel score;
	[SerializeField] UILabel totalName;
	[SerializeField] UILabel total;

	[SerializeField] UILabel wave;
	[SerializeField] UILabel remain;

	private bool _inited = false;
	public bool inited { get { return _inited; } }

	/// <summary>
	/// Both are set by AddAsset. Init loads from imgUrl when it is non-empty and otherwise from
	/// assetName, which stays empty if AddAsset never queued a bundle.
	/// </summary>
	private string imgUrl = string.Empty;
	private string assetName = string.Empty;

	private int bannerNumberId;

	public void AddAsset(AssetBundleLoader loader, IDictionary<string, object> info) {
		if(info == null) {
			return;
		}

		object value;
		if(info.TryGetValue("imgurl", out value)) {
			this.imgUrl = value.ToString();
		}

		var collaboID = 0;
		if (info.TryGetValue ("collaboid", out value)) {
			collaboID = int.Parse (value.ToString ());
		}

		if (info.TryGetValue ("numbering", out value)) {
			this.bannerNumberId = int.Parse (value.ToString ());
		}
			
		// The template uses {1} for the numbering and uses {0} for the collabo id only in the
		// collabo form, so collaboID is ignored when it is 0. Example: collaboid 5 and numbering
		// 12 give "collabo/5/banner/protect/12".
		if(string.IsNullOrEmpty(this.imgUrl)) {
			var path = "event/banner/protect/{1}";
			if (collaboID > 0) {
				path = "collabo/{0}/banner/protect/{1}";
			}
			this.assetName = string.Format (path, collaboID, this.bannerNumberId);
			loader.Add(this.assetName);
		}
	}

	/// <summary>
	/// Null info marks the panel uninitialised and hides it. Otherwise every key is optional, and
	/// any label whose key is absent keeps its current text.
	/// </summary>
	public void Init(AssetBundleLoader loader, IDictionary<string, object> info) {
		if(info == null) {
			this._inited = false;
			gameObject.SetActive(false);
			return;
		}

		object value;
		int mhp = 0;
		int chp = 0;
		if(info.TryGetValue("mhp", out value)) {
			mhp = int.Parse(value.ToString());
		}
		if(info.TryGetValue("chp", out value)) {
			chp = int.Parse(value.ToString());
		}
		// The rate is current over maximum HP, with 0 when mhp is 0 to avoid dividing by zero.
		// Example: chp 750 and mhp 1000 give 0.75.
		gauge.rate = mhp != 0 ? (float)chp / (float)mhp : 0;

		if(info.TryGetValue("bname", out value)) {
			battleName.text = value.ToString();
		}
		if(info.TryGetValue("targetname", out value)) {
			targetName.text = value.ToString();
		}
		if(info.TryGetValue("totalname", out value)) {
			totalName.text = value.ToString();
		}
		if(info.TryGetValue("score", out value)) {
			score.text = value.ToString();
		}
		if(info.TryGetValue("total", out value)) {
			total.text = value.ToString();
		}
		if(info.TryGetValue("wave", out value)) {
			wave.text = string.Format("WAVE{0}", value);
		}

		// remain is in seconds. It is turned into an absolute UTC deadline so Update can recompute
		// the time left each frame without new server data.
		if(info.TryGetValue("remain", out value)) {
			var remainTime = int.Parse(value.ToString());
			var now = System.DateTime.UtcNow;
			timeLimit = now.AddSeconds(remainTime);
		}
		if (info.TryGetValue ("evid", out value)) {
			this.evid = int.Parse (value.ToString ());
		}

		if(!string.IsNullOrEmpty(this.imgUrl)) {
			imageLoader.LoadTexture(banner, this.imgUrl);
		} else {
			// The bundle entry is the numbering with ".png" appended; for example, numbering 12
			// loads "12.png" from assetName.
			banner.mainTexture = loader.LoadObject (assetName, string.Format ("{0}.png",this.bannerNumberId)) as Texture2D;
			banner.MakePixelPerfect();
		}

		this._inited = true;
		gameObject.SetActive(true);
	}

	private int evid;
	/// <summary>
	/// Opens the history for the evid stored by Init, which is 0 if Init never saw one.
	/// </summary>
	public void OnPressShowHistory() {
		SceneManager.instance.AddScene (SceneId.ProtectHistory, this.evid);
	}

	/// <summary>
	/// Replaces the current scene with regular event quest selection instead of stacking a scene on
	/// top of it.
	/// </summary>
	public void OnPressGoToQuest() {
		var param = new EventQuestBootParam();
		param.isSpecialQuest = false;
		SceneManager.instance.ChangeScene(SceneId.EventQuestSelect, param);
	}

	public void OnPressHelpButton() {
		SceneManager.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.PROTECT));
	}

	private System.DateTime timeLimit;
	private int beforeSecond;
	/// <summary>
	/// Runs every frame, but UpdateRemainTimeLabel skips its work unless the whole-second count
	/// changed. The int cast truncates toward zero, so 59.9 seconds left becomes 59.
	/// </summary>
	void Update() {
		var now = System.DateTime.UtcNow;
		var diff = timeLimit - now;
		UpdateRemainTimeLabel((int)diff.TotalSeconds);
	}

	void UpdateRemainTimeLabel(int second) {
		if(second < 0) { second = 0; }
		// beforeSecond starts at 0, so a first value of 0 leaves the label as it is.
		if(beforeSecond == second) { return; }
		beforeSecond = second;
		string remainTime = string.Empty;
		// Picks the largest unit that fits and truncates: 59 shows seconds, 3599 shows 59 minutes,
		// 3600 shows one hour and 90000 shows one day.
		if(second < 60) { remainTime = Localization.Format("CMN_REMAIN_SECONDS_FORMAT", second); }
		else if(second < 60 * 60) { remainTime = Localization.Format("CMN_REMAIN_MINUTES_FORMAT", second / 60); }
		else if(second < 60 * 60 * 24) { remainTime = Localization.Format("CMN_REMAIN_HOURS_FORMAT", second / (60 * 60)); }
		else { remainTime = Localization.Format("CMN_REMAIN_DAYS_FORMAT", second / (60 * 60 * 24)); }
		if(remain.text != remainTime) { remain.text = remainTime; }
	}
}

public class MypageSkillInfo : MonoBehaviour {
	public UISprite _attr;
	public UILabel _name;

	public void Init(int attr, string name)
	{
		// Attribute 0 uses the blank sprite; any other value is passed on to look up its attribute
		// sprite.
		if(attr == 0) { _attr.spriteName = CommonAtlasSprite.SkillAttrBlankSpriteName(); }
		else { _attr.spriteName = CommonAtlasSprite.SkillAttrSpriteName(attr); }
		_name.text = name;
	}
}

public class MypageSubMenu : PopupParentInterface {
	/// <summary>
	/// Mutable counts shared with scene callbacks that change them in place; GetTotalNum sums both.
	/// </summary>
	public class NoticeNumData {
		public int friendNoticeNum;
		public int messageUnreadNum;

		public NoticeNumData(int friendNoticeNum, int messageUnreadNum) {
			this.friendNoticeNum = friendNoticeNum;
			this.messageUnreadNum = messageUnreadNum;
		}

		public int GetTotalNum() {
			return friendNoticeNum + messageUnreadNum;
		}
	}
	public delegate void CallBackChangeNoticeNum();

	/// <summary>
	/// Invoked after a child scene changes a count so the owner can refresh; it may be null and is
	/// checked before each call.
	/// </summary>
	public CallBackChangeNoticeNum callbackChangeNoticeNum;

	public GameObject mainMenu;
	public GameObject handOver;
	public GameObject bookMenu;
	public GameObject debugMenu;
	[SerializeField] UITable subMenuButtonTable;
	[SerializeField] GameObject invitationButton;
	[SerializeField] GameObject cacheUpdateButton;
	[SerializeField] UIPopup cacheUpdatePopup;
	[SerializeField] List<GameObject> hideIfReviewServer;

	public UIInputEx userId, passwd;
	public TweenScale okMark;
	public GameObject debugMenuBtn;

	[SerializeField] NoticeNumPrefab friendApprovalNum;
	[SerializeField] NoticeNumPrefab messageNoticeNum;

	private NoticeNumData data;

	/// <summary>
	/// Resets to the main view on every call and disables the BoxColliders on the ID and password
	/// inputs. It hides the listed buttons when the SystemSetting server flag is on, then
	/// repositions the table after those visibility changes.
	/// </summary>
	public void Show(NoticeNumData data, bool isActivateInvitation)
	{
		Collider c1 = userId.gameObject.GetComponent<BoxCollider>();
		c1.enabled = false;
		Collider c2 = passwd.gameObject.GetComponent<BoxCollider>();
		c2.enabled = false;
		handOver.SetActive(false);
		bookMenu.SetActive(false);
		debugMenu.SetActive(false);
		mainMenu.SetActive(true);
		cacheUpdateButton.SetActive(false);

		if (MonoSingleton<SystemSetting>.instance.m_bReviewServer)
		{
			foreach (var o in hideIfReviewServer)
			{
				o.SetActive(false);
			}
		}
		subMenuButtonTable.Reposition();

		debugMenuBtn.SetActive(ProtocolManager.instance.debugMode);

		// Keeps the caller's own object, so counts changed later by the Friend and Message
		// callbacks are seen by the caller too.
		this.data = data;
		friendApprovalNum.Init(data.friendNoticeNum);
		messageNoticeNum.Init(data.messageUnreadNum);

		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Most entries show the connect loading overlay before stacking their scene. Book, Serial,
	/// Inquiry, OfficialSite, GotoTitle and CacheUpdate do not, Help does nothing, and unknown
	/// names fall through without effect.
	/// </summary>
	public void OnPressSubMenu(GameObject go)
	{
		switch(go.name) {
		case "Book":
			this.ShowBookMenu();
			break;
		case "UserProfile":
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			SceneManager.instance.AddScene(SceneId.CharacterProfile);
			break;
		case "ItemList":
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			SceneManager.instance.AddScene(SceneId.ItemList);
			break;
		case "Serial":
			// Hides the main menu and passes that hidden object to the Serial scene as its
			// parameter.
			mainMenu.SetActive(false);
			SceneManager.instance.AddScene(SceneId.Serial, mainMenu);
			break;
		case "Friend":
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			// The Friend scene reports the new approval count through del, which overwrites the
			// stored count, refreshes the badge and notifies callbackChangeNoticeNum.
			SceneManager.instance.AddScene(SceneId.Friend, new Friend.BootParam()
				{
					del = ((int num) => { data.friendNoticeNum = num; friendApprovalNum.Init(num); if(callbackChangeNoticeNum != null) { callbackChangeNoticeNum(); } })
				}
			);
			break;
		case "FriendInvitation":
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			SceneManager.instance.AddScene(SceneId.FriendInvitation);
			break;
		case "Config":
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			SceneManager.instance.AddScene(SceneId.ConfigMenu);
			break;
		case "Message":
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			// Each del call from the message list lowers the unread count by one, counting one
			// read message per call rather than receiving a total.
			SceneManager.instance.AddScene(SceneId.MessageList, new MessageList.BootParam()
				{
					del = (() => { data.messageUnreadNum--; messageNoticeNum.Init(data.messageUnreadNum); if(callbackChangeNoticeNum != null) { callbackChangeNoticeNum(); } })
				}
			);
			break;
		case "Inquiry":
			Application.OpenURL("http://www.support-portal.example/mobile/app_service/QAList.aspx");
			break;
		case "Help":
			break;
		case "OfficialSite":
			Application.OpenURL("https://www.facebook.com/ExampleGameOfficial");
			break;
		case "GotoTitle":
			SceneManager.instance.ChangeScene(SceneId.Title);
			break;
		case "CacheUpdate":
                // Returns to the title only when the popup result's string form is "yes"; any
                // other answer leaves the menu as it is.
                cacheUpdatePopup.Show(res =>
                {
                    if (res.ToString() == "yes")
                    {
                    SceneManager.instance.ChangeScene(SceneId.Title);
                    }
                });
                break;
		case "SearchGameData":
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			SceneManager.instance.AddScene (SceneId.SearchGameData);
			break;
		}
	}

	public void OnPressDebugMenu(GameObject go)
	{
		// Re-checks debug mode so these handlers do nothing outside it, even if a debug button
		// gets pressed.
		if(!ProtocolManager.instance.debugMode) return;

		switch(go.name) {
		case "CharDebug":
			SceneManager.instance.ChangeScene(SceneId.DebugChara);
			break;
		case "StoryDebug":
			SceneManager.instance.ChangeScene(SceneId.StoryDebug);
			break;
		case "SpineDebug":
			SceneManager.instance.ChangeScene(SceneId.DebugSpine);
			break;
		case "SceneDebug":
			SceneManager.instance.ChangeScene(SceneId.DebugScene);
			break;
		case "BattleMock":
			SceneManager.instance.ChangeScene(SceneId.BattleMock);
			break;
		case "EffectDebug":
			SceneManager.instance.ChangeScene(SceneId.DebugEffect);
			break;
		case "QuestReset":
			QuestReset();
			break;
		case "QuestAreaOpen":
			QuestAreaOpen();
			break;
		case "UnlockAll":
			UnlockAll();
			break;
		case "UnlockMikoAll":
			UnlockMikoAll();
			break;
		case "Simulator":
			OnOpenSimulatorWindow();
			break;
		case "iOSReview":
			break;
		case "BattleShip":
			SceneManager.instance.ChangeScene(SceneId.BattleShip);
			break;
		case "MultiBattle":
			SceneManager.instance.ChangeScene(SceneId.MultiBattle);
			break;
		}
	}

	public void OnClickCancel()
	{
		Hide();
	}

	public void OnClickReturn(GameObject obj)
	{
		obj.SetActive(false);
		mainMenu.SetActive(true);
	}

	/// <summary>
	/// QuestReset, QuestAreaOpen and UnlockMikoAll each post to a debug endpoint with the loading
	/// overlay shown. All three share OnReceiveQuesetReset, which plays the OK mark and hides the
	/// overlay.
	/// </summary>
	public void QuestReset()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "debug/reset/quest/";
		service.onRecieveResponse += OnReceiveQuesetReset;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void QuestAreaOpen()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "debug/open/quest/area/";
		service.onRecieveResponse += OnReceiveQuesetReset;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void UnlockMikoAll()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "debug/unlock/miko/";
		service.onRecieveResponse += OnReceiveQuesetReset;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveQuesetReset(ProtocolService.ProtocolServiceBase service)
	{
		ShowOKMark();
        SceneManager.instance.HideLoading(0,false);
	}

	/// <summary>
	/// Unlike the other debug requests, its response sends the game back to the title scene instead
	/// of showing the OK mark.
	/// </summary>
	void UnlockAll()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "debug/unlock/";
		service.onRecieveResponse += OnReceiveUnlock;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	void OnReceiveUnlock(ProtocolService.ProtocolServiceBase service)
	{
		SceneManager.instance.ChangeScene(SceneId.Title);
	}

	/// <summary>
	/// Sets the scale to zero before reading it as the tween's start, so the mark grows from
	/// nothing to full size while its TweenPosition moves it; the object must carry a TweenPosition
	/// component.
	/// </summary>
	public void ShowOKMark()
	{
		okMark.transform.localScale = new Vector3(0, 0, 1);
		okMark.gameObject.SetActive(true);

		okMark.from = okMark.gameObject.transform.localScale;
		okMark.to = Vector3.one;
		okMark.enabled = true;
		okMark.ResetToBeginning();
		okMark.PlayForward();

		TweenPosition tp = okMark.gameObject.GetComponent<TweenPosition>();
		tp.enabled = true;
		tp.ResetToBeginning();
		tp.PlayForward();
	}

	/// <summary>
	/// Schedules EndOKMark one second later through Invoke by method name, so renaming EndOKMark
	/// would silently stop the mark from hiding.
	/// </summary>
	public void OnEndTween()
	{
		Invoke("EndOKMark", 1);
	}

	public void EndOKMark()
	{
		okMark.gameObject.SetActive(false);
	}

	/// <summary>
	/// Requests the transfer credentials; the view switches only when OnReceiveHandOver runs.
	/// </summary>
	public void ShowHandOver()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "home/handover/";
		service.onRecieveResponse += OnReceiveHandOver;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveHandOver(ProtocolService.ProtocolServiceBase service)
	{
		handOver.SetActive(true);
		mainMenu.SetActive(false);

		IDictionary<string, object> param = service.responseObject.param;
		object o;
		// A missing key gives an empty string for that field.
		if(param.TryGetValue("hoid", out o)) {
			userId.value = o.ToString();
		} else {
			userId.value = string.Empty;
		}
		if(param.TryGetValue("pass", out o)) {
			passwd.value = o.ToString();
		} else {
			passwd.value = string.Empty;
		}

		// Pins each field's character limit to the length of the value it now holds.
		userId.characterLimit = userId.value.Length;
		passwd.characterLimit = passwd.value.Length;
		SceneManager.instance.HideLoading(0, false);
	}

	public void OnClickCopy()
	{
		// Copies both values to the clipboard as two lines, ID first, joined by the platform
		// newline.
		ClipBoard.value = string.Format("ID:{0}{1}Pass:{2}", userId.value, Environment.NewLine, passwd.value);
	}

	public void ShowDebugMenu()
	{
		debugMenu.SetActive(true);
		mainMenu.SetActive(false);
	}

	public void ShowBookMenu()
	{
		bookMenu.SetActive(true);
		mainMenu.SetActive(false);
	}

	/// <summary>
	/// The character, story and accessory books take this menu as their scene parameter. Skills and
	/// abilities share the SkillBook scene and are told apart by BootParam.type.
	/// </summary>
	public void OnPressBookMenu(GameObject go)
	{
		switch(go.name)
		{
			case "CharacterBook":
				SceneManager.instance.AddScene( SceneId.CharacterBook, this );
				break;
			case "SkillBook":
				SkillBook.BootParam param = new SkillBook.BootParam();
				param.type = SkillBook.TYPE.SKILL;
				param.parent = this;
				SceneManager.instance.AddScene( SceneId.SkillBook, param );
				break;
			case "AbilityBook":
				SkillBook.BootParam param2 = new SkillBook.BootParam();
				param2.type = SkillBook.TYPE.ABILITY;
				param2.parent = this;
				SceneManager.instance.AddScene( SceneId.SkillBook, param2 );
				break;
			case "StoryBook":
				SceneManager.instance.AddScene( SceneId.StoryBook, this );
				break;
			case "AcceBook":
				SceneManager.instance.AddScene( SceneId.AcceBook, this );
				break;
		}
	}

	/// <summary>
	/// Opening and closing need no work; a cancel hides the menu, the same as OnClickCancel.
	/// </summary>
	override public void OnOpenPopup() 
	{
	}
	override public void OnClosePopup() 
	{
	}
	override public void OnCancelPopup() 
	{
		this.Hide();
	}

	/// <summary>
	/// Builds a debug URL from the protocol domain and session id, escaping the inner path so it
	/// travels as a single query value, then logs the URL and opens it externally.
	/// </summary>
	public void OnOpenSimulatorWindow() {
		string domain, sessionId;
		domain = ProtocolManager.instance.GetDomain ();
		sessionId = ProtocolManager.instance.GetSessionId ();

		var url = domain+"debug/runtime/?session="+ sessionId + "&url=" + WWW.EscapeURL("debug/runtime/simulator/");
		Debug.Log(url);
		Application.OpenURL(url);
	}
}
