/*
 * Runs the colosseum top screen. OnStartScene stores the boot parameter and requests
 * colosseum/top/ with the event id. OnReceiveColosseum builds MyData, plus ShinouData in SHINOU
 * mode, and queues the background, navigator, popup and guide assets on one shared
 * AssetBundleLoader. OnLoadAsset then fills the panel that matches the mode and plays the opening
 * animation, and OnFinishedOpening unlocks input. The entry buttons check tickets or energy before
 * switching to the team scene or offering a ticket purchase. The record popups clear and reuse the
 * same loader and re-point its onLoad callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Colosseum : MonoBehaviour
{
	/// <summary>
	/// Fallback that bootParam returns when DataManager holds no colosseum parameter: normal mode,
	/// event 0, and the return button leads to BattleTop.
	/// </summary>
	private static ColosseumData.ColosseumBootParam defaultParam = new ColosseumData.ColosseumBootParam(ColosseumData.MODE.NORMAL, 0, SceneId.BattleTop);

	/// <summary>
	/// Backed by DataManager rather than a field, so the value outlives this scene object. The
	/// getter never yields null: when the stored value is null it returns the static defaultParam,
	/// so writes made through it, such as uid, then land on that shared instance.
	/// </summary>
	public static ColosseumData.ColosseumBootParam bootParam
	{
		get
		{
			return MonoSingleton<DataManager>.instance.colosseumParam ?? defaultParam;
		}
		private set
		{
			MonoSingleton<DataManager>.instance.colosseumParam = value;
		}
	}

	/// <summary>
	/// Main content stays hidden until OnLoadAsset. loaders wraps the single AssetBundleLoader so
	/// the data and popup classes can queue assets on it.
	/// </summary>
	private void Awake()
	{
		this.main.gameObject.SetActive(false);
		this.loaders = new BonusData.Loaders(this.loader);
		this.bgPanel.gameObject.SetActive(true);
		this.uiPanel.gameObject.SetActive(true);
		this.battleList.gameObject.SetActive(false);
	}

	public void OnStartScene(object param)
	{
		// The cast uses 'as', so an argument of any other type stores null and later reads fall
		// back to defaultParam.
		Colosseum.bootParam = (param as ColosseumData.ColosseumBootParam);
		// Cleared so that a top-user target from an earlier visit cannot be challenged; SetTopUser
		// assigns it again when the SHINOU panel is filled.
		Colosseum.bootParam.uid = 0L;
		MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton(Footer.TYPE.BATTLE);
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "colosseum/top/";
		defaultService.onRecieveResponse += this.OnReceiveColosseum;
		defaultService.request.param.Add("evid", Colosseum.bootParam.eventID.ToString());
		// The request does not show its own loading screen; the next line shows one, and
		// OnLoadAsset hides it.
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	/// <summary>
	/// Handles the top response. The loader is cleared first so only this screen's bundles are
	/// queued, then every helper adds its assets before a single Load call.
	/// </summary>
	public void OnReceiveColosseum(ProtocolService.ProtocolServiceBase service)
	{
		this.loader.Clear();
		IDictionary<string, object> param = service.responseObject.param;
		this.myData = new ColosseumData.MyData(this.loaders, param);
		if (Colosseum.bootParam.mode == ColosseumData.MODE.SHINOU)
		{
			// SHINOU mode also needs the rank image bundle, which SetParam_Shinou reads by event
			// group name.
			this.shinouData = new ColosseumData.ShinouData(this.loaders, param);
			this.backgroundID = Colosseum.shinouBackgroundID;
			this.loader.Add("colosseum/shinou/rank");
		}
		else
		{
			this.shinouData = null;
			this.backgroundID = Colosseum.defaultBackgroundID;
		}
		object value;
		// A server bgid overrides the mode default. For example, bgid "12" makes the next lines
		// queue common_bg/common_bg_12, and OnLoadAsset builds the same name to fetch bg.png.
		if (param.TryGetValue("bgid", out value))
		{
			this.backgroundID = int.Parse(value.ToString());
		}
		this.battleList.Init(this.myData);
		this.loader.Add("common_bg/common_bg_" + this.backgroundID.ToString());
		if (!string.IsNullOrEmpty(this.myData.navi_pos))
		{
			// navi_pos sets only the Y coordinate; X is fixed at -160. int.Parse throws on a
			// non-numeric value.
			this.naviChar.transform.localPosition = new Vector3(-160f, int.Parse(this.myData.navi_pos), 0f);
		}
		this.naviChar.AddAssets(this.loader, this.myData.navi_id, this.myData.naviActions);
		this.buyConfirmPopup.AddAssets(this.loader);
		this.tutorialGuide.ParseFirstGuide(this.loader, param);
		// Set replaces any earlier onLoad callbacks, so only OnLoadAsset fires for this load. The
		// record handlers replace it the same way.
		EventDelegate.Set(this.loader.onLoad, new EventDelegate.Callback(this.OnLoadAsset));
		this.loader.Load(true);
	}

	/// <summary>
	/// Runs once the queued bundles are loaded. It fills the shared widgets first, then switches on
	/// the panel for the mode, and finally starts the opening animation under an input mask.
	/// </summary>
	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		this.bgTexture.mainTexture = (this.loader.LoadObject("common_bg/common_bg_" + this.backgroundID.ToString(), "bg.png") as Texture2D);
		this.tutorialGuide.OnLoadFirstGuide(this.loader, false);
		this.main.gameObject.SetActive(true);
		// The banner is fetched from a URL through ImageLoader, not through the bundle loader, and
		// it stays hidden when no URL is sent.
		if (!string.IsNullOrEmpty(this.myData.treasureBannerUrl))
		{
			this.treasureDrawBanner.gameObject.SetActive(true);
			this.imageLoader.LoadTexture(this.treasureDrawBanner, this.myData.treasureBannerUrl, false);
		}
		this.naviChar.LoadAssets(this.loader, "001");
		this.myData.LoadVoiceData(this.loader);
		// The streak label appears only from two straight wins; swins of 1 or 0 hides it.
		if (this.myData.swins > 1)
		{
			this.winsLabel.gameObject.SetActive(true);
			this.winsLabel.text = Localization.Format("BTL_HOT_STRAIGH_FORMAT", new object[]
			{
				this.myData.swins
			});
		}
		else
		{
			this.winsLabel.gameObject.SetActive(false);
		}
		string evname;
		switch (Colosseum.bootParam.mode)
		{
		// Handles every mode except SHINOU. The special flag chooses between the special and
		// normal panels.
		default:
			this.helpButton.helpID = HelpButton.HelpId.COLOSSEUM;
			// A random_pt of zero or less shows the plain label; a positive value shows the point
			// cost, for example 5 fills CLSM_RANDOM_MATCH_PT_FORMAT with 5.
			this.randomButtonLabel.text = ((this.myData.random_pt <= 0) ? Localization.Get("CLSM_RANDOM_MATCH") : Localization.Format("CLSM_RANDOM_MATCH_PT_FORMAT", new object[]
			{
				this.myData.random_pt
			}));
			this.randomButton.isEnabled = true;
			this.ruledBtn.gameObject.SetActive(false);
			if (this.special)
			{
				this.normalPanel.SetActive(false);
				this.specialPanel.SetActive(true);
				this.shinouPanel.SetActive(false);
				this.rewardBtn.gameObject.SetActive(true);
				this.SetParam_Special();
				evname = "Top_opening_spec";
			}
			else
			{
				this.normalPanel.SetActive(true);
				this.specialPanel.SetActive(false);
				this.shinouPanel.SetActive(false);
				this.rewardBtn.gameObject.SetActive(false);
				this.SetParam_Normal();
				evname = "Top_opening";
			}
			break;
		case ColosseumData.MODE.SHINOU:
			this.helpButton.helpID = HelpButton.HelpId.SHINOU;
			this.randomButtonLabel.text = ((this.myData.random_pt <= 0) ? Localization.Get("CLSM_RANDOM_MATCH") : Localization.Format("CLSM_RANDOM_MATCH_EP_FORMAT", new object[]
			{
				this.myData.random_pt
			}));
			this.normalPanel.SetActive(false);
			this.specialPanel.SetActive(false);
			this.shinouPanel.SetActive(true);
			this.ruledBtn.gameObject.SetActive(true);
			this.rewardBtn.gameObject.SetActive(false);
			this.SetParam_Shinou();
			// In SHINOU mode random matching needs a ticket; there is no energy fallback or buy
			// popup, which matches OnClickRandomEntry.
			this.randomButton.isEnabled = (this.myData.ticket_num > 0);
			evname = "Top_opening_shinou";
			break;
		}
		// Reposition runs after the buttons are toggled so the grid lays out only the active
		// entries.
		this.menuGrid.gameObject.SetActive(true);
		this.menuGrid.Reposition();
		// The mask blocks input while the opening plays; OnFinishedOpening removes it.
		this.uiMask.SetActive(true);
		this.openingAnim.Play(evname, true, false);
	}

	/// <summary>
	/// Fills the normal panel from myData: class, rank-up bonus items, energy and tickets.
	/// </summary>
	private void SetParam_Normal()
	{
		this.classInfo.Init(this.myData);
		this.itemInfo.Init(this.loaders, this.myData.rankup_bonus);
		// Energy is shown against a fixed 100. The gradient turns on at 100 or above, so 100 shows
		// "100/100" with the gradient and 99 shows it without.
		this.energyLabel.text = string.Format("{0}/100", this.myData.energy);
		this.energyLabel.applyGradient = (this.myData.energy >= 100);
		this.ticketInfo.Init(this.myData.ticket_num);
		// The bonus button is only switched on here; otherwise it keeps the state set in the
		// scene.
		if (this.myData.bonusListInfo != null)
		{
			this.bonusInfoBtn.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Opens the bonus list either in the device browser, with the URL passed through
	/// CommonURL.Filter, or in the in-app web view scene, depending on bonusListInfo.browser.
	/// </summary>
	public void OnTapBonusInfo()
	{
		if (this.myData.bonusListInfo == null)
		{
			return;
		}
		if (this.myData.bonusListInfo.browser)
		{
			Application.OpenURL(CommonURL.Filter(this.myData.bonusListInfo.url));
		}
		else
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, new AnnounceWebView.BootParam
			{
				url = this.myData.bonusListInfo.url
			});
		}
	}

	/// <summary>
	/// Fills the special panel with fixed literal values; nothing here is read from myData.
	/// </summary>
	private void SetParam_Special()
	{
		this.specInfo.classSprite.spriteName = string.Format("rank_{0}", "S");
		this.specInfo.groupLabel.text = Localization.Format("CMN_GROUP_NO_FORMAT", new object[]
		{
			"S"
		});
		this.specInfo.towerSprite.spriteName = string.Format("text_tower_{0}", "s");
		this.specInfo.rankLabel.text = "123456789";
		this.specInfo.pointLabel.text = "123";
		this.specInfo.totalPointLabel.text = Localization.Format("CLSM_TOTALPOINT_FORMAT", new object[]
		{
			9999999
		});
		this.specInfo.winsLabel.text = Localization.Format("CLSM_VICTORY_WINRATE_FORMAT", new object[]
		{
			987,
			99.8f
		});
		this.specInfo.wstreakLabel.text = Localization.Format("CLSM_MAX_STRAIGH_FORMAT", new object[]
		{
			99998
		});
	}

	/// <summary>
	/// Fills the SHINOU panel. The ticket, win and rate labels come from myData, and the event
	/// round, term, points, rank, class image and top user come from shinouData.
	/// </summary>
	private void SetParam_Shinou()
	{
		this.shinouInfo.ticketInfo.Init(this.myData.ticket_num);
		this.shinouInfo.winsLabel.text = Localization.Format("CLSM_VICTORY_FORMAT", new object[]
		{
			this.myData.win
		});
		this.shinouInfo.rateLabel.text = Localization.Format("CLSM_WINRATE_FORMAT", new object[]
		{
			this.myData.win_rate
		});
		// Same rule as the random button: zero or less shows the plain challenge text, and a
		// positive select_pt shows its cost.
		this.shinouInfo.top.buttonLabel.text = ((this.myData.select_pt <= 0) ? Localization.Get("CLSM_TOP_CHALLENGE") : Localization.Format("CLSM_TOP_CHALLENGE_EP_FORMAT", new object[]
		{
			this.myData.select_pt
		}));
		if (this.shinouData != null)
		{
			this.shinouInfo.roundLabel.text = Localization.Format("CMN_ORDINAL_TIMES_FORMAT", new object[]
			{
				this.shinouData.ev_num
			});
			this.shinouInfo.termLabel.text = this.shinouData.ev_period;
			this.shinouInfo.pointLabel.text = this.shinouData.ev_point.ToString();
			// An event rank of zero or less is shown as "--".
			this.shinouInfo.rankLabel.text = ((this.shinouData.ev_rank <= 0) ? "--" : this.shinouData.ev_rank.ToString());
			if (!string.IsNullOrEmpty(this.shinouData.evgname))
			{
				// The rank image is looked up by evgname inside the bundle queued in
				// OnReceiveColosseum. It is sized pixel-perfect and then scaled to 0.4 only when
				// the texture was found.
				this.shinouInfo.classTexture.mainTexture = (this.loader.LoadObject("colosseum/shinou/rank", this.shinouData.evgname + ".png") as Texture2D);
				if (this.shinouInfo.classTexture.mainTexture != null)
				{
					this.shinouInfo.classTexture.MakePixelPerfect();
					this.shinouInfo.classTexture.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
				}
			}
			this.SetTopUser(this.shinouData.top_user);
		}
		else
		{
			this.shinouInfo.roundLabel.text = string.Empty;
			this.shinouInfo.termLabel.text = string.Empty;
			this.shinouInfo.pointLabel.text = "--";
			this.shinouInfo.rankLabel.text = "--";
			this.shinouInfo.classTexture.mainTexture = null;
			this.SetTopUser(null);
		}
	}

	/// <summary>
	/// Shows the event's top user. An empty uid or "0" counts as no top user. Otherwise the uid is
	/// stored in bootParam.uid, which OnClickSelectEntry checks in SHINOU mode before allowing a
	/// challenge; long.Parse throws on a non-numeric uid.
	/// </summary>
	private void SetTopUser(ColosseumData.TopUser top)
	{
		if (top != null && !string.IsNullOrEmpty(top.uid) && top.uid != "0")
		{
			Colosseum.bootParam.uid = long.Parse(top.uid);
			this.shinouInfo.top.icon.Init(top.favcard, this.loaders.iconAsset, null);
			this.shinouInfo.top.icon.profile = CharacterIconBase.PROFILE.TAP;
			this.shinouInfo.top.icon.userID = top.uid;
			this.shinouInfo.top.pointLabel.text = top.point.ToString();
			this.shinouInfo.top.titlePrefab.Init(top.title1, top.title2);
			this.shinouInfo.top.nameLabel.text = top.name;
			this.shinouInfo.top.rankLabel.text = top.rank.ToString();
			// A missing guild name shows the localized "not in a guild" text instead of a blank.
			this.shinouInfo.top.guildnameLabel.text = ((!string.IsNullOrEmpty(top.gname)) ? top.gname : Localization.Get("GLD_NOT_BELONG"));
			// The challenge button is enabled only when challenges remain, player data exists, and
			// the top user is not the player. For example, count 3 shows the remaining-times label
			// filled with "3".
			if (top.count > 0 && MonoSingleton<DataManager>.instance.playerData != null && top.uid != MonoSingleton<DataManager>.instance.playerData.uid)
			{
				this.shinouInfo.top.challengeButton.isEnabled = true;
				this.shinouInfo.top.countLabel.gameObject.SetActive(top.count > 0);
				this.shinouInfo.top.countLabel.text = Localization.Format("CMN_MORE_TIMES_FORMAT", new object[]
				{
					top.count.ToString()
				});
			}
			else
			{
				this.shinouInfo.top.challengeButton.isEnabled = false;
				this.shinouInfo.top.countLabel.gameObject.SetActive(false);
			}
		}
		else
		{
			// Resets every top-user widget so no data from an earlier top user remains.
			this.shinouInfo.top.icon.Init(null, this.loaders.iconAsset, null);
			this.shinouInfo.top.icon.profile = CharacterIconBase.PROFILE.NONE;
			this.shinouInfo.top.pointLabel.text = "--";
			this.shinouInfo.top.titlePrefab.Init(0, 0);
			this.shinouInfo.top.nameLabel.text = string.Empty;
			this.shinouInfo.top.rankLabel.text = "--";
			this.shinouInfo.top.guildnameLabel.text = string.Empty;
			this.shinouInfo.top.challengeButton.isEnabled = false;
			this.shinouInfo.top.countLabel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Removes the input mask set in OnLoadAsset, starts both gear tweens, and starts the first
	/// tutorial guide when the guide reports one.
	/// </summary>
	public void OnFinishedOpening()
	{
		this.uiMask.SetActive(false);
		this.gear1.enabled = true;
		this.gear2.enabled = true;
		if (this.tutorialGuide.isFirstGuide)
		{
			this.tutorialGuide.StartFirstGuide(0, false, null);
		}
	}

	public void OnPressReward()
	{
		// The object initializer overrides the constructor's NONE type with HELP and opens help
		// page 1.
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CommonWebView, new CommonWebView.BootParam(CommonWebView.TYPE.NONE, 0, 0, null, null)
		{
			type = CommonWebView.TYPE.HELP,
			urlid = 1
		});
	}

	public void OnPressRule()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.SHINOU, null, false));
	}

	public void OnPressBattleButton()
	{
		// The battle button takes the same path as random matching.
		this.OnClickRandomEntry();
	}

	public void OnPressTicket()
	{
		this.ticketInfoPopup.Show(null);
	}

	public void OnPressChara()
	{
	}

	public void OnClickReturn()
	{
		// Returns to the scene named in the boot parameter; with defaultParam that is BattleTop.
		MonoSingleton<SceneManager>.instance.ChangeScene(Colosseum.bootParam.sceneID, null);
	}

	/// <summary>
	/// Select-opponent entry. Outside SHINOU, a select_pt of 0 shows the notice popup. Otherwise a
	/// ticket, or energy when energy_flg allows it, leads to the team scene, and failing both the
	/// buy popup opens. In SHINOU the entry goes ahead only when SetTopUser stored a top user's
	/// uid; otherwise nothing happens.
	/// </summary>
	public void OnClickSelectEntry()
	{
		switch (Colosseum.bootParam.mode)
		{
		default:
			if (this.myData.select_pt == 0)
			{
				this.noticePopup.Show(null);
			}
			else if (this.myData.ticket_num > 0 || (this.myData.energy_flg && this.myData.energy > 0))
			{
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleTeam, new ColosseumData.EntryBootParam(ColosseumData.ENTRYTYPE.SELECT, false, 1, this.backgroundID));
			}
			else
			{
				this.ShowBuyConfirmPopup();
			}
			break;
		case ColosseumData.MODE.SHINOU:
			if (Colosseum.bootParam.uid != 0L)
			{
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleTeam, new ColosseumData.EntryBootParam(ColosseumData.ENTRYTYPE.SELECT, false, 1, this.backgroundID));
			}
			break;
		}
	}

	/// <summary>
	/// Random entry uses the same ticket-or-energy rule as select entry outside SHINOU. SHINOU
	/// requires a ticket and does nothing without one.
	/// </summary>
	public void OnClickRandomEntry()
	{
		switch (Colosseum.bootParam.mode)
		{
		default:
			if (this.myData.ticket_num > 0 || (this.myData.energy_flg && this.myData.energy > 0))
			{
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleTeam, new ColosseumData.EntryBootParam(ColosseumData.ENTRYTYPE.RANDOM, false, 1, this.backgroundID));
			}
			else
			{
				this.ShowBuyConfirmPopup();
			}
			break;
		case ColosseumData.MODE.SHINOU:
			if (this.myData.ticket_num > 0)
			{
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleTeam, new ColosseumData.EntryBootParam(ColosseumData.ENTRYTYPE.RANDOM, false, 1, this.backgroundID));
			}
			break;
		}
	}

	/// <summary>
	/// Shows the ticket price against the player's coin. Yes buys a ticket; No and Cancel both
	/// close the popup. popupBase is the backdrop that ClosePopup hides again.
	/// </summary>
	public void ShowBuyConfirmPopup()
	{
		this.buyConfirmPopup.IconInitPopup(this.loaders.itemAsset, this.myData.ticket_price, MonoSingleton<DataManager>.instance.playerData.coin);
		this.buyConfirmPopup.onClickYes = new ShopConfirmPopup.OnClickCallback(this.OnClickBuyTicket);
		this.buyConfirmPopup.onClickNo = new ShopConfirmPopup.OnClickCallback(this.ClosePopup);
		this.buyConfirmPopup.onClickCancel = new ShopConfirmPopup.OnClickCallback(this.ClosePopup);
		this.popupBase.SetActive(true);
		this.buyConfirmPopup.gameObject.SetActive(true);
	}

	/// <summary>
	/// Sends the purchase with no parameters; OnReceiveColosseumBuyTicket reads the new ticket
	/// count.
	/// </summary>
	public void OnClickBuyTicket()
	{
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.url = "colosseum/buy_ticket/";
		defaultService.onRecieveResponse += this.OnReceiveColosseumBuyTicket;
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveColosseumBuyTicket(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		object value;
		// A missing status stays 1 and is treated as failure; only 0 counts as success.
		int status = 1;
		if (param.TryGetValue("status", out value))
		{
			status = int.Parse(value.ToString());
		}
		if (status == 0)
		{
			if (param.TryGetValue("ticket_num", out value))
			{
				this.myData.ticket_num = int.Parse(value.ToString());
			}
			// Only the normal panel's ticket display is refreshed; shinouInfo.ticketInfo keeps its
			// old count.
			this.ticketInfo.Init(this.myData.ticket_num);
			this.ClosePopup();
		}
		else
		{
			// On failure the shop popup opens and the buy popup is hidden. The buy popup comes
			// back when the shop closes, and its coin figure is refreshed after a reload.
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show(string.Empty);
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onFinish = delegate
			{
				this.buyConfirmPopup.gameObject.SetActive(true);
			};
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onReloadStone = delegate
			{
				this.buyConfirmPopup.IconInitPopup(this.loaders.itemAsset, this.myData.ticket_price, MonoSingleton<DataManager>.instance.playerData.coin);
			};
			this.buyConfirmPopup.gameObject.SetActive(false);
		}
		// The loading screen is hidden on both paths.
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
	}

	/// <summary>
	/// SHINOU opens the event ranking, using the event type from shinouData and falling back to the
	/// boot parameter when it is absent. Other modes open the monthly colosseum ranking.
	/// </summary>
	public void OnClickRanking()
	{
		this.PlayVoice("ranking");
		if (Colosseum.bootParam.mode == ColosseumData.MODE.SHINOU)
		{
			if (this.shinouData != null)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, new Ranking.CommonRanking.Param(Ranking.AddSceneParam.EVENT_PERSONAL, this.shinouData.ev_type, this.shinouData.ev_subtype, null));
			}
			else
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, new Ranking.CommonRanking.Param(Ranking.AddSceneParam.EVENT_PERSONAL, Colosseum.bootParam.eventType, Colosseum.bootParam.eventSubtype, null));
			}
		}
		else
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, new Ranking.CommonRanking.Param(Ranking.AddSceneParam.COLOSSEUM_MONTHLY));
		}
	}

	/// <summary>
	/// Both modes follow the same chain: request, then the response queues the popup's assets on
	/// the shared loader, then the popup is shown once loading ends. The loading screen shown here
	/// is hidden in OnLoadRecordAsset or OnLoadShinouRecordAsset.
	/// </summary>
	public void OnClickRecord()
	{
		this.PlayVoice("record");
		ProtocolService.DefaultService defaultService;
		if (Colosseum.bootParam.mode == ColosseumData.MODE.SHINOU)
		{
			defaultService = this.shinouRecordPopup.CreateRequest();
			defaultService.onRecieveResponse += this.OnReceiveShinouRecord;
		}
		else
		{
			defaultService = this.recordPopup.CreateRequest();
			defaultService.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response)
			{
				// The loader is cleared and its onLoad re-pointed, so the top screen's OnLoadAsset
				// does not run again for this load.
				this.loader.Clear();
				this.popupBase.SetActive(true);
				this.recordPopup.AddAssets(this.loader, response.responseObject.param);
				EventDelegate.Set(this.loader.onLoad, new EventDelegate.Callback(this.OnLoadRecordAsset));
				this.loader.Load(true);
			};
		}
		defaultService.isLoading = false;
		ProtocolManager.Request(defaultService);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnLoadRecordAsset()
	{
		this.recordPopup.Show(this);
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
	}

	public void OnReceiveShinouRecord(ProtocolService.ProtocolServiceBase service)
	{
		this.loader.Clear();
		this.popupBase.SetActive(true);
		IDictionary<string, object> param = service.responseObject.param;
		this.shinouRecordPopup.AddAssets(this.loader, param);
		EventDelegate.Set(this.loader.onLoad, new EventDelegate.Callback(this.OnLoadShinouRecordAsset));
		this.loader.Load(true);
	}

	public void OnLoadShinouRecordAsset()
	{
		this.shinouRecordPopup.Show(this);
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
	}

	/// <summary>
	/// Slides between two popup pages over 0.3 seconds. With next true, the shown page enters from
	/// x=640 and the hidden one leaves to x=-640; with next false the directions reverse.
	/// </summary>
	public void ChangePopup(TweenPosition hide, TweenPosition show, bool next)
	{
		float hideToX;
		float showFromX;
		if (next)
		{
			hideToX = -640f;
			showFromX = 640f;
		}
		else
		{
			hideToX = 640f;
			showFromX = -640f;
		}
		show.from = new Vector3(showFromX, 0f, 0f);
		show.to = Vector3.zero;
		show.duration = 0.3f;
		// The page is placed at its start point before activation so it does not appear at its old
		// position for a frame.
		show.gameObject.transform.localPosition = show.from;
		show.gameObject.SetActive(true);
		hide.from = Vector3.zero;
		hide.to = new Vector3(hideToX, 0f, 0f);
		hide.duration = 0.3f;
		EventDelegate eventDelegate = new EventDelegate();
		eventDelegate.target = this;
		// The method is bound by name, so renaming OnFinishedHide breaks this callback. The hidden
		// tween is passed as its argument, and the delegate is added as one-shot so it fires once
		// per call.
		eventDelegate.methodName = "OnFinishedHide";
		eventDelegate.parameters[0].obj = hide;
		EventDelegate.Add(hide.onFinished, eventDelegate, true);
		hide.ResetToBeginning();
		hide.PlayForward();
		show.ResetToBeginning();
		show.PlayForward();
	}

	/// <summary>
	/// Deactivates the page that slid out once its tween ends, and hides the loading screen.
	/// </summary>
	public void OnFinishedHide(TweenPosition hide)
	{
		hide.gameObject.SetActive(false);
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
	}

	/// <summary>
	/// Closes both the backdrop and the buy popup, whichever of them is open.
	/// </summary>
	public void ClosePopup()
	{
		this.popupBase.SetActive(false);
		this.buyConfirmPopup.gameObject.SetActive(false);
	}

	/// <summary>
	/// The background and UI panels are hidden while the battle list covers the screen;
	/// OnCloseBattleList restores them. The SHINOU history passes the event id and true, plain
	/// history passes false, and the movie list passes event 0.
	/// </summary>
	public void OnClickShinouHistory()
	{
		this.bgPanel.gameObject.SetActive(false);
		this.uiPanel.gameObject.SetActive(false);
		this.battleList.Show(ColosseumBattleList.TYPE.HISTORY, Colosseum.bootParam.eventID, true, new EventDelegate.Callback(this.OnCloseBattleList));
	}

	public void OnPressHistory()
	{
		this.bgPanel.gameObject.SetActive(false);
		this.uiPanel.gameObject.SetActive(false);
		this.battleList.Show(ColosseumBattleList.TYPE.HISTORY, Colosseum.bootParam.eventID, false, new EventDelegate.Callback(this.OnCloseBattleList));
	}

	public void OnPressMovie()
	{
		this.bgPanel.gameObject.SetActive(false);
		this.uiPanel.gameObject.SetActive(false);
		this.battleList.Show(ColosseumBattleList.TYPE.MOVIE, 0, false, new EventDelegate.Callback(this.OnCloseBattleList));
	}

	private void OnCloseBattleList()
	{
		this.bgPanel.gameObject.SetActive(true);
		this.uiPanel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Does nothing when the key is absent or its clip was not loaded by LoadVoiceData in
	/// OnLoadAsset.
	/// </summary>
	private void PlayVoice(string key)
	{
		if (this.myData.voice.ContainsKey(key))
		{
			ColosseumData.VoiceData voiceData = this.myData.voice[key];
			if (voiceData.clip != null)
			{
				MonoSingleton<SoundManager>.instance.PlayVoice(voiceData.clip, null);
			}
		}
	}

	public void OnRemoveScene()
	{
		// Stops any navigator voice still playing when this scene is removed.
		MonoSingleton<SoundManager>.instance.StopVoice();
	}

	/// <summary>
	/// Steps towerDebug to the next class, redraws classInfo with it, and schedules itself again
	/// after 3 seconds, so it repeats until the Invoke is cancelled.
	/// </summary>
	public void TowerDebugInvoke()
	{
		this.towerDebug.Next();
		this.classInfo.Init(this.towerDebug);
		base.Invoke("TowerDebugInvoke", 3f);
	}

	public void OnTapBanner()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.TreasureDraw, null);
	}

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private GameObject main;

	[SerializeField]
	private ColosseumClassInfo classInfo;

	[SerializeField]
	private ColosseumItemInfo itemInfo;

	[SerializeField]
	private ColosseumNavi naviChar;

	[SerializeField]
	private UITexture bgTexture;

	[SerializeField]
	private GameObject popupBase;

	[SerializeField]
	private ColosseumPopupRecord recordPopup;

	[SerializeField]
	private ColosseumShinouRecord shinouRecordPopup;

	[SerializeField]
	private ColosseumPopupBuyConfirm buyConfirmPopup;

	[SerializeField]
	private UIPopup ticketInfoPopup;

	[SerializeField]
	private UIAnimation openingAnim;

	[SerializeField]
	private TweenRotation gear1;

	[SerializeField]
	private TweenRotation gear2;

	[SerializeField]
	private GameObject uiMask;

	[SerializeField]
	private Commons.LongTap randomButton;

	[SerializeField]
	private UILabel randomButtonLabel;

	[SerializeField]
	private UIPanel bgPanel;

	[SerializeField]
	private UIPanel uiPanel;

	[SerializeField]
	private ColosseumBattleList battleList;

	[SerializeField]
	private UILabel winsLabel;

	[SerializeField]
	private GameObject normalPanel;

	[SerializeField]
	private GameObject specialPanel;

	[SerializeField]
	private GameObject shinouPanel;

	[SerializeField]
	private UIGrid menuGrid;

	[SerializeField]
	private Commons.LongTap rewardBtn;

	[SerializeField]
	private Commons.LongTap ruledBtn;

	[SerializeField]
	private TutorialGuide tutorialGuide;

	[SerializeField]
	private Colosseum.SpecialClassInfo specInfo;

	[SerializeField]
	private Colosseum.ShinouPanelInfo shinouInfo;

	[SerializeField]
	private UIPopup noticePopup;

	[SerializeField]
	private Commons.LongTap bonusInfoBtn;

	[SerializeField]
	private HelpButton helpButton;

	[SerializeField]
	private ColosseumTicketInfo ticketInfo;

	[SerializeField]
	private UILabel energyLabel;

	[SerializeField]
	private UITexture treasureDrawBanner;

	[SerializeField]
	private ImageLoader imageLoader;

	/// <summary>
	/// Built in OnReceiveColosseum. ticket_num is updated in place after a successful purchase.
	/// </summary>
	private ColosseumData.MyData myData;

	private ColosseumData.ShinouData shinouData;

	/// <summary>
	/// Background bundle suffixes: normal modes load common_bg/common_bg_7 and SHINOU loads
	/// common_bg_17, unless the response sends bgid.
	/// </summary>
	public static int defaultBackgroundID = 7;

	public static int shinouBackgroundID = 17;

	private BonusData.Loaders loaders;

	private BonusData.Item presents;

	/// <summary>
	/// Starts at the normal default and is replaced in each top response; the entry buttons pass it
	/// on to the team scene.
	/// </summary>
	private int backgroundID = Colosseum.defaultBackgroundID;

	private bool special;

	private Colosseum.TowerDebug towerDebug;

	/// <summary>
	/// Serializable group of the special panel's widgets, filled by SetParam_Special.
	/// </summary>
	[Serializable]
	public class SpecialClassInfo
	{
		public UISprite floorBase;

		public UISprite classSprite;

		public UILabel groupLabel;

		public UISprite towerSprite;

		public UILabel rankLabel;

		public UILabel pointLabel;

		public UILabel totalPointLabel;

		public UILabel winsLabel;

		public UILabel wstreakLabel;

		public List<UISprite> floor = new List<UISprite>();
	}

	/// <summary>
	/// Widgets for the SHINOU top user. SetTopUser fills most of them, and SetParam_Shinou sets
	/// buttonLabel.
	/// </summary>
	[Serializable]
	public class ShinouCharaInfo
	{
		public CharacterIconBase icon;

		public UILabel pointLabel;

		[SerializeField]
		internal Commons.UserTitlePrefab titlePrefab;

		public UILabel nameLabel;

		public UILabel rankLabel;

		public UILabel guildnameLabel;

		public Commons.LongTap challengeButton;

		public UILabel buttonLabel;

		public UILabel countLabel;

		public Commons.LongTap historyButton;
	}

	/// <summary>
	/// SHINOU panel widgets filled by SetParam_Shinou; top holds the top-user slot.
	/// </summary>
	[Serializable]
	public class ShinouPanelInfo
	{
		public UILabel roundLabel;

		public UILabel termLabel;

		public UILabel winsLabel;

		public UILabel rateLabel;

		public UILabel rankLabel;

		public UILabel pointLabel;

		public UITexture classTexture;

		public Colosseum.ShinouCharaInfo top;

		public ColosseumTicketInfo ticketInfo;
	}

	/// <summary>
	/// MyData subclass that cycles through every group and class for the class display, driven by
	/// TowerDebugInvoke.
	/// </summary>
	private class TowerDebug : ColosseumData.MyData
	{
		public TowerDebug(ColosseumData.MyData data)
		{
			// Maps the current class to a linear index with five classes per group. For example,
			// group_id 103 and class_id 12 give groupIndex 2, classIndex 11 % 5 = 1, and current
			// 11.
			int groupIndex = data.group_id - 101;
			int classIndex = (data.class_id - 1) % 5;
			this.current = groupIndex * 5 + classIndex;
			this.class_id = data.class_id;
			this.group_name = data.group_name;
			this.class_name = data.class_name;
			this.win = data.win;
			this.now_pt = data.now_pt;
			this.need_pt = data.need_pt;
		}

		/// <summary>
		/// Group letters in index order; its 7 entries match the 35 positions (7 × 5) that Next
		/// cycles through.
		/// </summary>
		private static readonly List<string> groupNameTable = new List<string>
		{
			"F",
			"E",
			"D",
			"C",
			"B",
			"A",
			"S"
		};

		private int current;

		/// <summary>
		/// Advances the index and wraps after 35. From current 11 it moves to 12, giving groupIndex
		/// 2 and classIndex 2.
		/// </summary>
		public void Next()
		{
			this.current = (this.current + 1) % 35;
			int groupIndex = this.current / 5;
			int classIndex = this.current % 5;
			// For current 12 this gives class_id 3 + 103 × 10 = 1033 and class_name "D3". Wrapping
			// from 34 to 0 gives class_id 1011 and "F1".
			this.class_id = classIndex + 1 + (101 + groupIndex) * 10;
			this.group_name = Colosseum.TowerDebug.groupNameTable[groupIndex];
			this.class_name = this.group_name + (classIndex + 1).ToString();
		}
	}
}
