/*
 * Shows a player's profile, either the local player's or another player's given by uid.
 * OnStartScene picks the uid and RequestProfileData sends it to the profile endpoint.
 * OnReceiveProfile then fills the labels, parties, favorite character, guild and friend state,
 * queues icon and illustration assets on the shared loader and starts the load. OnLoadAsset
 * reveals the panel and sets up the icons. Edit popups, the character selector and the guild popup
 * report back through callbacks that request the whole profile again, while friend actions change
 * friend_type and friend_status locally and redraw the friend button.
 */
using System.Collections.Generic;
using CharacterProfileData;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class CharacterProfile : MonoBehaviour
{
	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private GameObject mainPanel;

	[SerializeField]
	private GameObject selfPanel;

	[SerializeField]
	private GameObject otherPanel;

	[SerializeField]
	private GameObject adjustFooter;

	[SerializeField]
	private UILabel userName;

	[SerializeField]
	private Commons.UserTitlePrefab userTitle;

	[SerializeField]
	private UILabel totalPower;

	[SerializeField]
	private UILabel guildName;

	[SerializeField]
	private UILabel userLevel;

	[SerializeField]
	private UISlider levelSlider;

	[SerializeField]
	private UILabel nextLevel;

	[SerializeField]
	private List<UILabel> userTrophy = new List<UILabel>();

	[SerializeField]
	private List<CharacterIconBase> characters = new List<CharacterIconBase>();

	[SerializeField]
	private CharacterIconBase favIcon;

	[SerializeField]
	private UITexture favTexture;

	[SerializeField]
	private UILabel commentLabel;

	[SerializeField]
	private UILabel commentUpdateLabel;

	[SerializeField]
	private PopupProfileNameEdit nameEditPopup;

	[SerializeField]
	private PopupProfileCommentEdit commentEditPopup;

	[SerializeField]
	private PopupGuildConfirm guildConfirmPopup;

	[SerializeField]
	private UILabel friendBtnLabel;

	[SerializeField]
	private UIButton guildBtn;

	[SerializeField]
	private GameObject messageBtn;

	[SerializeField]
	private UISprite heartSprite;

	[SerializeField]
	private GameObject removeConfirmPopup;

	[SerializeField]
	private UITable gpgsTable;

	[SerializeField]
	private GameObject gpgsAchievementBtn;

	/// <summary>
	/// Parties parsed from the last profile response; cleared at the start of each OnReceiveProfile
	/// and indexed by mainpid - 1 in OnLoadAsset.
	/// </summary>
	private List<CharacterProfileData.Party> parties = new List<CharacterProfileData.Party>();

	/// <summary>
	/// Set only when a response has a favorite key and never cleared, so a later response without
	/// that key keeps the earlier value.
	/// </summary>
	private Char favoriteChara;

	/// <summary>
	/// Collects character master ids so their icons load through loader; built once in Awake and
	/// shared with every icon and popup.
	/// </summary>
	private CharacterIconAsset iconAsset;

	private string userID;

	/// <summary>
	/// One-based index of the party shown, e.g. 3 selects parties[2]; 0 or below falls back to the
	/// first party.
	/// </summary>
	private int mainpid;

	private CharacterProfileData.Guild guildInfo;

	private User userInfo;

	private bool is_same_guild_member;

	/// <summary>
	/// Nonzero means already friends (1 and 2 show the release label). At 0, friend_status picks
	/// the request step: 0 sends friend/appreq/, 1 sends friend/appreqremove/ and adds a pending
	/// suffix, 2 sends friend/appok/.
	/// </summary>
	private int friend_type;

	private int friend_status;

	private void Awake()
	{
		// Stays hidden until OnLoadAsset runs after the assets finish loading.
		mainPanel.gameObject.SetActive(value: false);
		iconAsset = new CharacterIconAsset(loader);
	}

	public void OnStartScene(object param)
	{
		// A non-string or empty param falls back to the local player's uid.
		userID = param as string;
		if (string.IsNullOrEmpty(userID))
		{
			userID = MonoSingleton<DataManager>.instance.playerData.uid;
		}
		RequestProfileData();
	}

	/// <summary>
	/// Every refresh path (title, name, comment, favorite, guild) calls this, and the reply is
	/// handled by OnReceiveProfile.
	/// </summary>
	public void RequestProfileData()
	{
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "home/profile/";
		defaultService.onRecieveResponse += OnReceiveProfile;
		defaultService.request.param.Add("uid", userID);
		// The connect overlay is shown by hand here and hidden in OnLoadAsset, after the assets
		// load, not when the response arrives.
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveProfile(ProtocolService.ProtocolServiceBase service)
	{
		// Resets the asset queue and party list so a repeated request does not pile onto the
		// previous one.
		loader.Clear();
		parties.Clear();
		IDictionary<string, object> param = service.responseObject.param;
		if (param.TryGetValue("parties", out object value))
		{
			// Master ids of every party's characters are queued on iconAsset so their icons load
			// in the same loader pass.
			foreach (object item in value as object[])
			{
				CharacterProfileData.Party party = new CharacterProfileData.Party(item as IDictionary<string, object>);
				foreach (Char @char in party.chars)
				{
					iconAsset.AddLoadMasterId(@char.mid);
				}
				parties.Add(party);
			}
		}
		if (param.TryGetValue("favorite", out value))
		{
			favoriteChara = new Char(value as IDictionary<string, object>);
			iconAsset.AddLoadMasterId(favoriteChara.mid);
			// Illustration bundle for the favorite; OnLoadAsset reads L.png back from the same
			// path.
			loader.Add("char_illust/" + favoriteChara.mid);
		}
		if (param.TryGetValue("comment", out value))
		{
			commentLabel.text = value.ToString();
		}
		// An empty comment shows the localized placeholder. The label keeps its text between
		// calls, so a response without the key leaves the previous comment.
		if (string.IsNullOrEmpty(commentLabel.text))
		{
			commentLabel.text = Localization.Get("CHR_PROFILE_COMMENT");
		}
		commentUpdateLabel.text = string.Empty;
		// A null cmtupdated leaves the update label blank.
		if (param.TryGetValue("cmtupdated", out value) && value != null)
		{
			commentUpdateLabel.text = value.ToString() + " " + Localization.Get("CMN_UPDATE");
		}
		if (param.TryGetValue("uid", out value))
		{
			// A uid of 0 in the response marks the viewer's own profile: selfPanel shows and
			// otherPanel hides. Otherwise the footer moves to y = -40.
			selfPanel.gameObject.SetActive(long.Parse(value.ToString()) == 0);
			otherPanel.gameObject.SetActive(!selfPanel.activeSelf);
			if (otherPanel.activeSelf)
			{
				adjustFooter.transform.localPosition = new Vector3(0f, -40f);
			}
			gpgsAchievementBtn.SetActive(value: false);
		}
		// Runs after the achievement button is hidden so the table lays out only its active
		// children.
		gpgsTable.Reposition();
		if (param.TryGetValue("uname", out value))
		{
			userName.text = value.ToString();
		}
		if (param.TryGetValue("guild", out value))
		{
			guildName.text = value.ToString();
		}
		if (param.TryGetValue("level", out value))
		{
			userLevel.text = value.ToString();
		}
		int title1 = 0;
		int title2 = 0;
		if (param.TryGetValue("title1", out value))
		{
			title1 = int.Parse(value.ToString());
		}
		if (param.TryGetValue("title2", out value))
		{
			title2 = int.Parse(value.ToString());
		}
		// Missing titles stay 0. The resolved TitleData is kept for userInfo.
		TitleData title = TitleData.GetTitle(title1, title2);
		userTitle.Init(title1, title2);
		if (param.TryGetValue("trophy", out value))
		{
			object[] trophies = value as object[];
			if (trophies != null)
			{
				// Labels drive the loop: extra entries are ignored, missing or unparsable ones
				// show 0, negatives clamp to 0 and counts above 999 show 999. E.g. [5, -2, 1500]
				// gives 5, 0 and 999 after the CMN_CROSS prefix.
				for (int j = 0; j < userTrophy.Count; j++)
				{
					int trophyCount = 0;
					UILabel trophyLabel = userTrophy[j];
					if (j < trophies.Length)
					{
						int.TryParse(trophies[j].ToString(), out trophyCount);
					}
					if (trophyCount < 0)
					{
						trophyCount = 0;
					}
					if (trophyCount > 999)
					{
						trophyLabel.text = Localization.Get("CMN_CROSS") + 999;
						continue;
					}
					trophyLabel.text = Localization.Get("CMN_CROSS") + trophyCount;
				}
			}
		}
		long exp = 0L;
		long expMax = 0L;
		if (param.TryGetValue("exp", out value))
		{
			exp = long.Parse(value.ToString());
		}
		if (param.TryGetValue("expmax", out value))
		{
			expMax = long.Parse(value.ToString());
		}
		// E.g. exp 300 of expMax 1200 gives a slider of 0.25 and 900 to the next rank. An expMax
		// of 0, or exp above it, is shown as max rank with a full slider.
		if (expMax > 0 && exp <= expMax)
		{
			levelSlider.value = Mathf.Clamp01((float)exp / (float)expMax);
			nextLevel.text = Localization.Format("CHR_PROFILE_NEXT_RANK_FORMAT", expMax - exp);
		}
		else
		{
			levelSlider.value = 1f;
			nextLevel.text = Localization.Get("CHR_PROFILE_MAX_RANK");
		}
		if (param.TryGetValue("mainpid", out value))
		{
			mainpid = int.Parse(value.ToString());
		}
		if (param.TryGetValue("guildinfo", out value))
		{
			guildInfo = new CharacterProfileData.Guild(value as IDictionary<string, object>);
		}
		// ctrlType 1 to 4 picks the guild action label; any other value hides the guild button.
		switch (guildInfo.ctrlType)
		{
		case 1:
			guildBtn.GetComponentInChildren<UILabel>().text = Localization.Get("GLD_GUILD_INVITE");
			break;
		case 2:
			guildBtn.GetComponentInChildren<UILabel>().text = Localization.Get("GLD_GUILD_APPROVAL");
			break;
		case 3:
			guildBtn.GetComponentInChildren<UILabel>().text = Localization.Get("GLD_GUILD_DROP");
			break;
		case 4:
			guildBtn.GetComponentInChildren<UILabel>().text = Localization.Get("GLD_CANCEL_INVITE");
			break;
		default:
			guildBtn.gameObject.SetActive(value: false);
			break;
		}
		// Built from the label texts just set, so the level label must hold an integer at this
		// point.
		userInfo = new User(userID, userName.text, int.Parse(userLevel.text), title);
		if (param.TryGetValue("g_member", out value))
		{
			is_same_guild_member = int.Parse(value.ToString()) == 1;
		}
		if (param.TryGetValue("f_type", out value))
		{
			friend_type = int.Parse(value.ToString());
		}
		if (param.TryGetValue("f_status", out value))
		{
			friend_status = int.Parse(value.ToString());
		}
		// Must come after the g_member, f_type and f_status reads, because the button is drawn
		// from those fields.
		changeFriendBtn();
		// Set replaces any earlier onLoad handler, so repeated refreshes run OnLoadAsset once per
		// load.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load();
	}

	/// <summary>
	/// Types 1 and 2 show the heart and the release label. Any other type shows the request label,
	/// with a CMN_WHILE suffix when friend_status is 1. The message button shows for guild mates or
	/// any positive friend_type.
	/// </summary>
	private void changeFriendBtn()
	{
		switch (friend_type)
		{
		case 1:
			heartSprite.gameObject.SetActive(value: true);
			friendBtnLabel.text = Localization.Get("FRND_RELEASE");
			break;
		case 2:
			heartSprite.gameObject.SetActive(value: true);
			friendBtnLabel.text = Localization.Get("FRND_RELEASE");
			break;
		default:
			heartSprite.gameObject.SetActive(value: false);
			friendBtnLabel.text = Localization.Get("FRND_REQUEST") + ((friend_status == 1) ? Localization.Get("CMN_WHILE") : string.Empty);
			break;
		}
		messageBtn.SetActive(is_same_guild_member || friend_type > 0);
	}

	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading();
		mainPanel.gameObject.SetActive(value: true);
		if (favoriteChara != null)
		{
			favIcon.Init(favoriteChara, iconAsset);
			favIcon.onClickCallback = OnClickIcon;
			favTexture.mainTexture = (loader.LoadObject("char_illust/" + favoriteChara.mid, "L.png") as Texture2D);
		}
		if (parties.Count > 0)
		{
			// mainpid is one-based, so 0 or a negative value maps to the first party.
			int partyIndex = mainpid - 1;
			if (partyIndex < 0)
			{
				partyIndex = 0;
			}
			CharacterProfileData.Party party = parties[partyIndex];
			for (int i = 0; i < characters.Count; i++)
			{
				CharacterIconBase characterIconBase = characters[i];
				// Slots beyond the party size are left as they are, not hidden.
				if (i < party.chars.Count)
				{
					characterIconBase.gameObject.SetActive(value: true);
					characterIconBase.Init(party.chars[i], iconAsset);
					characterIconBase.onClickCallback = OnClickIcon;
				}
			}
			totalPower.text = party.bpt.ToString();
		}
	}

	private void OnClickIcon(CharacterIconBase icon)
	{
		// Icons without a cid do not open the detail scene.
		if (!string.IsNullOrEmpty(icon.data.cid))
		{
			CharacterDetailData.BootParam bootParam = new CharacterDetailData.BootParam();
			bootParam.parent = null;
			bootParam.mid = icon.data.mid;
			bootParam.cid = icon.data.cid;
			bootParam.uid = userID;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, bootParam);
		}
	}

	public void OnPressTitleEdit()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterTitle);
	}

	public void OnTitleChange(object obj)
	{
		// Only an "update" result triggers a refresh.
		if (obj != null && obj.ToString() == "update")
		{
			RequestProfileData();
		}
	}

	public void OnPressNameEdit()
	{
		nameEditPopup.Show(this, OnNameEditFinished, userName.text);
	}

	private void OnNameEditFinished(object obj)
	{
		if (obj.ToString() == "ok")
		{
			RequestProfileData();
		}
	}

	public void OnPressMessage()
	{
	}

	public void OnPressTextEdit()
	{
		commentEditPopup.Show(this, OnCommentEditFinished, commentLabel.text);
	}

	public void OnPressFavoriteBattle()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.PopupFavoriteBattle, new PopupFavoriteBattle.BootParam
		{
			userID = userID
		});
	}

	/// <summary>
	/// Receives the CharacterSelect result. An empty cid, which CharacterSelect sends on cancel,
	/// sends no request.
	/// </summary>
	public void OnCharacterSelected(object obj)
	{
		string cid = obj as string;
		if (!string.IsNullOrEmpty(cid))
		{
			ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
			defaultService.url = "home/profile/favorite/";
			defaultService.onRecieveResponse += OnReceiveProfileFavorite;
			defaultService.request.param.Add("cid", cid);
			defaultService.isLoading = false;
			ProtocolManager.Request(defaultService);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}
	}

	/// <summary>
	/// Hides the overlay from OnCharacterSelected; RequestProfileData shows it again until the
	/// refreshed assets load.
	/// </summary>
	public void OnReceiveProfileFavorite(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading();
		RequestProfileData();
	}

	private void OnCommentEditFinished(object obj)
	{
		if (obj.ToString() == "ok")
		{
			RequestProfileData();
		}
	}

	private void OnFavoriteBattleFinished(object obj)
	{
	}

	public void OnPressCharaChange()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterSelect);
	}

	public void OnPressGuild()
	{
		guildConfirmPopup.Show(this, OnGuildFinished, iconAsset, guildInfo, userInfo, favoriteChara, friend_type);
	}

	public void OnGuildFinished(object obj)
	{
		if (obj != null && obj.ToString() == "OkBtn")
		{
			RequestProfileData();
		}
	}

	public void OnPressFriend()
	{
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.request.param.Add("friendid", userID);
		// An existing friend gets the removal confirmation instead; the service built above is
		// then never sent.
		if (friend_type != 0)
		{
			removeConfirmPopup.SetActive(value: true);
			return;
		}
		// friend_status picks the endpoint for a non-friend.
		switch (friend_status)
		{
		case 0:
			defaultService.url = "friend/appreq/";
			break;
		case 1:
			defaultService.url = "friend/appreqremove/";
			break;
		case 2:
			defaultService.url = "friend/appok/";
			break;
		}
		defaultService.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response)
		{
			IDictionary<string, object> param = response.responseObject.param;
			int status = 0;
			if (param.TryGetValue("status", out object value))
			{
				status = int.Parse(value.ToString());
			}
			// friend_status is read when the response arrives. Only a new request answered with
			// status 0 moves it to 1 (pending). Accepting (status 2) sets friend_type 1, so the
			// button switches to release.
			switch (friend_status)
			{
			case 0:
				switch (status)
				{
				case 0:
					Alert.cautionDesc = Localization.Format("FRND_APPLY_FORMAT", userInfo.userName, System.Environment.NewLine);
					friend_status = 1;
					break;
				case 1:
					Alert.cautionDesc = Localization.Get("FRND_REGISTER_ALREADY");
					break;
				case 2:
					Alert.cautionDesc = Localization.Get("FRND_MAX_MYSELF");
					break;
				case 3:
					Alert.cautionDesc = Localization.Get("FRND_MAX_OTHER");
					break;
				case 4:
					Alert.cautionDesc = Localization.Get("FRND_APPLY_PERIOD");
					break;
				default:
					Alert.cautionDesc = Localization.Get("FRND_APPLY_ERROR");
					break;
				}
				break;
			case 1:
				Alert.cautionDesc = Localization.Get("FRND_CANCELED_APPLY");
				friend_type = 0;
				friend_status = 0;
				break;
			case 2:
				Alert.cautionDesc = Localization.Get("FRND_APPLIED_EACH_OTHER");
				friend_type = 1;
				friend_status = 0;
				break;
			}
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
			changeFriendBtn();
		};
		ProtocolManager.Request(defaultService);
	}

	public void OnConfirmRemove()
	{
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "friend/remove/";
		defaultService.request.param.Add("friendid", userID);
		defaultService.onRecieveResponse += delegate
		{
			Alert.cautionDesc = Localization.Get("FRND_CANCELED_REGISTER");
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
			HideRemoveConfirmPopup();
			// After removal the state is reset to type 0 with status 0, which shows the
			// request label.
			friend_type = 0;
			friend_status = 0;
			changeFriendBtn();
		};
		ProtocolManager.Request(defaultService);
	}

	public void HideRemoveConfirmPopup()
	{
		removeConfirmPopup.SetActive(value: false);
	}

	public void OnClose()
	{
		// Only the local player's profile broadcasts its favorite on close.
		if (userID == MonoSingleton<DataManager>.instance.playerData.uid)
		{
			MonoSingleton<SceneManager>.instance.SendMessageAll("OnCloseCharacterProfile", favoriteChara);
		}
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CharacterProfile);
	}

	/// <summary>
	/// Copies the new rarity to the favorite and to every party member with detail.cid, then
	/// re-inits the first shown icon with that cid. obj must be a Detail.
	/// </summary>
	public void OnChangeCharacterRarity(object obj)
	{
		CharacterDetailData.Detail detail = obj as CharacterDetailData.Detail;
		if (favoriteChara != null && favoriteChara.cid == detail.cid)
		{
			favoriteChara.rare = detail.rare;
			favIcon.Init(favoriteChara, iconAsset);
		}
		Char updatedChar = null;
		foreach (CharacterProfileData.Party party in parties)
		{
			foreach (Char partyChar in party.chars)
			{
				if (partyChar.cid == detail.cid)
				{
					partyChar.rare = detail.rare;
					updatedChar = partyChar;
					// Breaks out of the current party only; matching members of later parties are
					// updated too, and updatedChar ends up as the last match.
					break;
				}
			}
		}
		if (updatedChar == null)
		{
			return;
		}
		foreach (CharacterIconBase character in characters)
		{
			if (character.data != null && updatedChar.cid == character.data.cid)
			{
				character.Init(updatedChar, iconAsset);
				break;
			}
		}
	}

	public void ShowGoogleAchievement()
	{
		// When already signed in, the UI opens at once. Otherwise Play Games is configured and
		// activated, the user is authenticated, and the UI opens only on success.
		if (Social.localUser.authenticated)
		{
			Social.ShowAchievementsUI();
			return;
		}
		PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance(configuration);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate(delegate(bool success)
		{
			Debug.Log("login: " + success);
			if (success)
			{
				Social.ShowAchievementsUI();
			}
		});
	}

	public void OnClickMessageRoom()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CharacterProfile);
		// userID must parse as a long here.
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.MessageRoom, new MessageRoomData.MessageRoomBootParam
		{
			uid = long.Parse(userID)
		});
	}
}
