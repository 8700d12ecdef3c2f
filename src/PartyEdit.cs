/*
 * Drives a party-editing screen: it fetches the player's parties from the server, converts each
 * non-empty one into the party selector's display model, loads the needed assets and then shows
 * the screen. Later edits follow the same cycle: the screen sends a request, the response rebuilds
 * the local party, the asset loader runs again, and a load callback refreshes the view. The screen
 * keeps two models in step: dataparties holds server-side party data, and the selector's Data
 * holds what is drawn, and most handlers update both. In tutorial mode the requests use tutorial
 * URLs and TutorialNavi walks a numbered script. When a pack party is supplied, the edit button
 * submits that pack's lineup directly instead of opening character selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PartyEdit : PopupParentInterface {

	[SerializeField]
	private AssetBundleLoader	loader		= null;
	[SerializeField]
	private GameObject			main		= null;
	[SerializeField]
	private Commons.PartySelector
								partySelector	= null;
	[SerializeField]
	private PartyEditSkillPanel	skillPanel		= null;
	[SerializeField]
	private PartyEditCharSelect	charSelect		= null;
	[SerializeField]
	private PartyNameEdit		nameEdit		= null;
	[SerializeField]
	private GameObject			notMaxMember	= null;

	[SerializeField]
	private UILabel				_partyname	= null;
	[SerializeField]
	private Commons.LongTap		mainPartyBtn	= null;

	[SerializeField]
	private Commons.LongTap		dfnsPartyBtn	= null;

	[SerializeField]
	private UITexture			bgTexture		= null;

	[SerializeField]
	private TutorialGuide		tutorialGuide	= null;

	[SerializeField]
	private GameObject			editBtn			= null;

	[SerializeField]
	private GameObject			popupCancel		= null;

	[SerializeField]
	private Commons.LongTap		expandBtn		= null;

	[SerializeField]
	private UILabel				editBtnLabel	= null;

	/// <summary>
	/// Display model handed to the selector; it is rebuilt on every party-list response and only
	/// holds non-empty parties.
	/// </summary>
	private Commons.PartySelector.Data	psData				= null;
	/// <summary>
	/// Selector party refreshed by the last setup response; OnLoadUpdateAsset pushes it back into
	/// the selector once assets finish loading.
	/// </summary>
	private Commons.PartySelector.Data.Party	psPartyData = null;
	/// <summary>
	/// Server-side view of all parties, read by selector index in OnChangeParty,
	/// OnReceivePartyCharList and the main/defense handlers.
	/// </summary>
	private PartyData.Parties	dataparties	= new PartyData.Parties();
	/// <summary>
	/// When non-null, the screen is in pack mode: the edit button reads as a decision and submits
	/// the pack's cids and eids; it is cleared after the first successful setup.
	/// </summary>
	private PartyData.PackParty	packParty	= null;


	/// <summary>
	/// Wires every child callback before any data arrives, and hides the main panel until
	/// OnLoadAsset has assets to show.
	/// </summary>
	void Awake()
	{
		main.gameObject.SetActive(false);
		charSelect.onSelectCharacters = OnSelectCharacters;
		charSelect.onSelect = OnSelectChar;
		charSelect.onClose = OnCloseCharacterSelect;

		partySelector.onChange	= OnChangeParty;
		partySelector.onTapCharSkills = OnTapCharSkills;
		partySelector.onTapAccessary = OnTapAccessory;
		partySelector.onTapCharacter = OnTapCharacter;

		skillPanel.onClose		= OnCloseSkillPanel;
	}

	public void OnStartScene(object param)
	{
		// Any param that is not a PackParty leaves packParty null, so the screen opens in normal
		// edit mode.
		this.packParty = param as PartyData.PackParty;

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		if (ProtocolManager.instance.isTutorial) {
			SceneManager.instance.HideFooter(true);
			service.url = "tutorial/party/";
		} else {
			service.url  = "party/";
		}

		service.onRecieveResponse += OnReceivePartyEdit;
		service.isLoading = false;
		ProtocolManager.Request(service);
		// The loading overlay shown here stays up until OnLoadAsset hides it after the assets
		// arrive.
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// Copies a server party into a selector party, replacing its whole character list. Master-data
	/// fields are filled only when the character's mid is found; otherwise the entry keeps its
	/// defaults plus the accessory id, so slot positions still line up with the server list.
	/// </summary>
	public static void SetPartySelectorPartyData(Commons.PartySelector.Data.Party p, PartyData.Party pdata)
	{
		p.pid	= pdata.pid;
		p.name	= pdata.name;
		p.bpt	= pdata.bpt;
		p.chars.Clear();

		foreach (PartyData.Char ch in pdata.chars) {
			Commons.PartySelector.Data.Char pc = new Commons.PartySelector.Data.Char();
			MasterData.Character mc = DataManager.instance.GetCharacter(ch.mid);
			if (mc != null) {
				pc.cid			= ch.cid;
				pc.mid			= (int) ch.mid;
				pc.name			= mc.name;
				pc.level		= ch.level;
				pc.attr			= ch.attr;
				pc.rarity		= ch.rare;
				pc.awake		= ch.cawake;
				pc.hp			= ch.hp;
				pc.atk			= ch.offense;
				pc.def			= ch.defense;
				pc.agi			= ch.agility;
				pc.abilis		= ch.pskills;
				pc.skills		= ch.skills;
				pc.acceEId 		= ch.eid;
				pc.acceAwake	= ch.acceAwake;
			}
			pc.acce			= ch.acce;
			p.chars.Add(pc);
		}
	}

	/// <summary>
	/// Shared response handler for the first load and for reloads after expansion. It clears the
	/// loader, so assets from earlier loads are queued again from scratch.
	/// </summary>
	public void OnReceivePartyEdit(ProtocolService.ProtocolServiceBase service)
	{
		var res = service.responseObject.param;

		loader.Clear();
		dataparties.Init(loader, res, 5, null);

		//パーティ拡張ボタン
		expandBtn.isEnabled = dataparties.isEnableExpandParty;

		psData = new Commons.PartySelector.Data();
		foreach (PartyData.Party dataparty in dataparties.parties) {
			// Empty parties are not passed to the selector at all.
			if (dataparty.is_empty) {
				continue;
			}

			Commons.PartySelector.Data.Party p = new Commons.PartySelector.Data.Party();
			SetPartySelectorPartyData(p, dataparty);
			psData.parties.Add(p);
		}
		partySelector.AddAssets(loader, psData, 0);

		loader.Add("common_bg/common_bg_9");

		if (ProtocolManager.instance.isTutorial) {
			object val;
			if (res.TryGetValue("tutorial", out val)) {
				tutorialGuide.LoadCharScenario(val as IDictionary<string, object>);
			}
			tutorialGuide.AddAssets(loader);
		}

		if(packParty != null) {
			packParty.AddAsset(loader);
			editBtnLabel.text = Localization.Get("CMN_DECISION");
		}

		// EventDelegate.Set replaces any earlier onLoad handler, so only OnLoadAsset runs for this
		// load.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load();
	}

	public void OnLoadAsset()
	{
		// The asset path must match the one queued in OnReceivePartyEdit, or the background stays
		// empty.
		bgTexture.mainTexture = (loader.LoadObject("common_bg/common_bg_9", "bg.png") as Texture2D);

		main.gameObject.SetActive(true);
		partySelector.OnLoadAssets(loader, psData);

		if (ProtocolManager.instance.isTutorial) {
			tutorialGuide.OnLoadAssets(loader);
			tutorialGuide.mainNaviHandler = TutorialNavi;
			tutorialGuide.gameObject.SetActive(true);
			// Starts the tutorial chain; each later step is reached through the callback handed to
			// the guide.
			TutorialNavi();
		}

		if(packParty != null) {
			// The pack's caution alert opens on top once the screen is visible.
			Alert.cautionTitle	= packParty.caution_title;
			Alert.cautionDesc	= packParty.caution_desc;
			SceneManager.instance.AddScene(SceneId.Alert);
		}

		SceneManager.instance.HideLoading();
	}

	/// <summary>
	/// Runs the tutorial script one step at a time, using the value NextStep returns. Most steps
	/// pass TutorialNavi as the completion callback, so the guide calls back in when that step
	/// ends. Steps 2 to 4 point at character icons 0, 1 and 2 and allow dragging only onto the
	/// matching slot. If an icon is missing, the method recurses at once to the next step.
	/// </summary>
	void TutorialNavi()
	{
		switch (tutorialGuide.NextStep()) {
		case 0:
			tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario(0), TutorialNavi);
			break;

		case 1:
		{
			List<TutorialGuide.UIParts> guideTargets = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts(editBtn )};
			tutorialGuide.UINavigate(guideTargets, TutorialNavi);
			break;
		}

		case 2:
		{
			var cicon = charSelect.GetCharIcon (0);
			PartyDragCharacter dragChar = charSelect.GetDragCharacter();
			dragChar.SetOnlyActiveTarget(0);

			if (cicon == null) {
				TutorialNavi();
			} else {
				// Disabling the long tap keeps a press on the guided icon from opening character
				// detail in the middle of the step.
				cicon.disableLongTap = true;
				List<TutorialGuide.UIParts> guideTargets = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts(cicon.gameObject, dragChar.gameObject )};
				tutorialGuide.UINavigate(guideTargets, TutorialNavi);
			}
			break;
		}
		case 3:
		{
			var cicon = charSelect.GetCharIcon (1);
			PartyDragCharacter dragChar = charSelect.GetDragCharacter();
			dragChar.SetOnlyActiveTarget(1);

			if (cicon == null) {
				TutorialNavi();
			} else {
				cicon.disableLongTap = true;
				List<TutorialGuide.UIParts> guideTargets = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts(cicon.gameObject, dragChar.gameObject )};
				tutorialGuide.UINavigate(guideTargets, TutorialNavi);
			}
			break;
		}
		case 4:
		{
			var cicon = charSelect.GetCharIcon (2);
			PartyDragCharacter dragChar = charSelect.GetDragCharacter();
			dragChar.SetOnlyActiveTarget(2);

			if (cicon == null) {
				TutorialNavi();
			} else {
				cicon.disableLongTap = true;
				List<TutorialGuide.UIParts> guideTargets = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts(cicon.gameObject, dragChar.gameObject )};
				tutorialGuide.UINavigate(guideTargets, TutorialNavi);
			}
			break;
		}

		case 5:
		{
			List<TutorialGuide.UIParts> guideTargets = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts(charSelect.okButtonObj)};
			tutorialGuide.UINavigate(guideTargets, TutorialNavi);
			break;
		}

		case 6:
			tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario(1), TutorialNavi);
			break;

		case 7:
		{
			var accIcon = charSelect.GetAcceIcon (0);
			PartyDragAccessory dragAcc = charSelect.GetDragAccessory ();
			dragAcc.SetOnlyActiveTarget(0);

			if (accIcon == null) {
				TutorialNavi();
			} else {
				List<TutorialGuide.UIParts> gt = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts(accIcon.gameObject, dragAcc.gameObject )};
				tutorialGuide.UINavigate(gt, TutorialNavi);
			}
			break;
		}

		case 8:
		{
			List<TutorialGuide.UIParts> guideTargets = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts(charSelect.okButtonObj)};
			tutorialGuide.UINavigate(guideTargets, TutorialNavi);
			break;
		}

		case 9:
		{
			List<TutorialGuide.UIParts> guideTargets = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts(charSelect.confirmOkButtonObj)};
			tutorialGuide.UINavigate(guideTargets, TutorialNavi);
			break;
		}

		case 10:
			// No callback is passed here, so the script only moves on when something else calls
			// TutorialNavi, such as OnSelectCharacters during the tutorial.
			tutorialGuide.ResetUI();
			break;

		case 11:
			tutorialGuide.CharNavigate(tutorialGuide.GetCharScenario(2), TutorialNavi);
			break;

		case 12:
			// Final step: it broadcasts the finish to every scene instead of continuing the chain.
			SceneManager.instance.SendMessageAll("OnFinishedTutorialScene", this);
			break;
		}

	}

	/// <summary>
	/// Both arguments are ignored; the party is looked up again from the selector's current index.
	/// If that index has no party, the buttons and the name label keep their previous state.
	/// </summary>
	private void OnChangeParty(int index, Commons.PartySelector.Data.Party data)
	{
		PartyData.Party partyData = dataparties.Get(partySelector.CurrentIndex);
		if (partyData != null) {
			if(partyData.is_charaEmpty) {
				//キャラがいない時はメインパーティーを非表示
				mainPartyBtn.gameObject.SetActive(false);
				dfnsPartyBtn.gameObject.SetActive(false);
			} else {
				
				if (partyData.is_main) {
					//既にメインになっている時は「メインパーティー」ボタンをグレーアウトにして選択中表示
					mainPartyBtn.gameObject.SetActive(true);
					mainPartyBtn.isEnabled = false;
				} else {
					//メインではないので「メインパーティー」ボタンは通常表示
					mainPartyBtn.gameObject.SetActive(true);
					mainPartyBtn.isEnabled = true;
				}

				if (partyData.is_defense) {
					//既に防衛になっている時は「防衛パーティー」ボタンをグレーアウトにして選択中表示
					dfnsPartyBtn.gameObject.SetActive(true);
					dfnsPartyBtn.isEnabled = false;
				} else {
					//防衛ではないので「防衛パーティー」ボタンは通常表示
					dfnsPartyBtn.gameObject.SetActive(true);
					dfnsPartyBtn.isEnabled = true;
				}
			}
			_partyname.text = partyData.GetName ();
		}
	}

	/// <summary>
	/// Press-and-hold behaviour: the panel is visible only while the finger is down.
	/// </summary>
	private void OnTapCharSkills(bool isDown, Commons.PartySelector.Data.Char data)
	{
		if (isDown)	{ skillPanel.Show(data.abilis, data.skills); }
		else		{ skillPanel.Hide(); 				}
	}

	private void OnTapAccessory(int mid, string eid, int pid, int pos)
	{
		// An empty eid or "0" marks a slot with no accessory, the same marker OnSelectCharacters
		// sends for empty slots, so nothing opens for it.
		if (!string.IsNullOrEmpty(eid) && eid != "0")
		{
			AcceDetail.BootParam param = new AcceDetail.BootParam();
			param.eid = eid;
			param.parent = this;
			SceneManager.instance.AddScene(SceneId.AcceDetail, param);
		}
	}

	private void OnTapCharacter(int mid , string cid)
	{
		if (!string.IsNullOrEmpty(cid) && cid != "0")
		{
			CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
			param.mid = mid;
			param.cid = cid;
			SceneManager.instance.AddScene(SceneId.CharacterDetail, param);
		}
	}

	/// <summary>
	/// Only a CharacterDetailData.Detail is acted on; any other object, or null, is ignored.
	/// </summary>
	public void OnChangeCharacterAbility(object obj)
	{
		CharacterDetailData.Detail cdd = obj as CharacterDetailData.Detail;
		if (cdd != null)
		{
			partySelector.ChangeCharacterAbility(cdd);
		}
	}

	private void OnChangeAccessory(AcceEquip.OnChangeParam param)
	{
		StartCoroutine(CoSyncLoad(param));
	}

	/// <summary>
	/// Applies an accessory change to both models, then redraws the slot. pid and pos are 1-based:
	/// pid 2 and pos 3 update dataparties index 1, slot 2, and the selector's CharData receives pid
	/// 2 with slot 2.
	/// </summary>
	private IEnumerator CoSyncLoad(AcceEquip.OnChangeParam param)
	{
		PartyData.Party dataParty = dataparties.Get(param.pid - 1);
		if (dataParty != null) {
			PartyData.Char dataChar = dataParty.GetChar(param.pos - 1);
			if (dataChar != null) {
				dataChar.acce = param.mid;
			}
		}

		Commons.PartySelector.Data.Char psChar = partySelector.CharData(param.pid, param.pos - 1);
		if (psChar != null) {
			psChar.acce		= param.mid;
			psChar.acceEId	= param.eid;
			psChar.hp		= param.hp;
			psChar.atk		= param.atk;
			psChar.def		= param.def;
			psChar.agi		= param.agi;
		}

		// A mid of 0 means no accessory, so nothing is loaded and UpdateCharacter uses the loader
		// as it stands.
		if (param.mid != 0) {
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			loader.Clear();
			// Clearing onLoad stops OnLoadAsset or OnLoadUpdateAsset from firing when this
			// coroutine-driven load completes.
			loader.onLoad.Clear();
			AccessaryPlateAsset.AddLoadMasterId(loader, param.mid);

			yield return loader.Load();

			SceneManager.instance.HideLoading();
		}

		partySelector.UpdateCharacter(loader, param.pid, param.pos - 1);
	}

	private void OnCloseSkillPanel()
	{
		partySelector.ResetSkillsSelected();
	}

	public void OnClickReturn()
	{
		// Opened over another screen (the tournament's party setup), it closes back to that screen.
		if (SceneManager.instance.sceneIds.IndexOf(SceneId.PartyEdit) > 0)
		{
			SceneManager.instance.RemoveScene(SceneId.PartyEdit);
			return;
		}
		SceneManager.instance.ChangeScene(SceneId.Party);
	}

	/// <summary>
	/// Server pids are 1-based while the selector index is 0-based: index 0 sends pid 1.
	/// </summary>
	public void OnClickEditButton()
	{
		int pid = partySelector.CurrentIndex + 1;

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		// In pack mode the character picker is skipped and the pack lineup is saved directly;
		// otherwise the card list is fetched to fill the picker.
		if(packParty != null) {
			service.url	= "party/setup/all/";
			service.request.param.Add("pid", pid);
			service.request.param.Add("cids", packParty.cids);
			service.request.param.Add("eids", packParty.eids);
			service.onRecieveResponse += OnReceivePartySetup;
		} else {
			service.url		= ProtocolManager.instance.isTutorial ? "tutorial/party/cardlist/" : "party/cardlist/";
			service.request.param.Add("pid", pid);
			service.onRecieveResponse += OnReceivePartyCharList;
		}

		service.isLoading = false;

		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// Builds the picker lists from the card-list response and marks what the current party already
	/// uses. A character whose cid is in the party gets select set to its slot index. Its accessory
	/// eid is recorded so the matching equipment entry can get the same index. Missing max keys
	/// leave the limits at 0.
	/// </summary>
	public void OnReceivePartyCharList(ProtocolService.ProtocolServiceBase service)
	{
		SceneManager.instance.HideLoading();

		var partyData = dataparties.Get(partySelector.CurrentIndex);
		var partyCharsMap = partyData.GetCharMap();

		var res = service.responseObject.param;
		object val;
		int maxChar = 0;
		int maxAccessory = 0;

		List<PartyData.ListChar> icharList = new List<PartyData.ListChar>();
		List<AcceEquipData.Accessory> accList = new List<AcceEquipData.Accessory>();
		Dictionary<string, PartyData.Char> eidMap = new Dictionary<string, PartyData.Char>();

		if (res.TryGetValue("chars", out val))
		{
			foreach(var o in (val as object[]))
			{
				var sdata = new PartyData.ListChar(o as IDictionary<string, object>);
				PartyData.Char char_data;
				if(partyCharsMap.TryGetValue(sdata.cid, out char_data)) {
					sdata.select = char_data.index;
					if (!string.IsNullOrEmpty(char_data.eid) && char_data.eid != "0") {
						// Dictionary.Add throws if two party members report the same eid.
						eidMap.Add(char_data.eid, char_data);
					}
				}
				icharList.Add(sdata);
			}
		}

		if (res.TryGetValue("max", out val))
		{
			// int.Parse throws if the value is not an integer string.
			maxChar = int.Parse(val.ToString());
		}

		if (res.TryGetValue("equipments", out val))
		{
			foreach(var o in (val as object[]))
			{
				var acc = new AcceEquipData.Accessory(o as IDictionary<string, object>);
				PartyData.Char char_data;
				if (eidMap.TryGetValue(acc.eid, out char_data)) {
					acc.select = char_data.index;
				}
				accList.Add(acc);
			}
		}

		if (res.TryGetValue("maxequipments", out val))
		{
			maxAccessory = int.Parse(val.ToString());
		}

		// The tutorial marks its step finished only after the picker has finished showing.
		charSelect.onFinishedShow = OnFinishedShow;
		charSelect.Show(partySelector.CurrentIndex + 1, icharList, accList, maxChar, maxAccessory);
	}

	private void OnFinishedShow()
	{
		if (ProtocolManager.instance.isTutorial) {
			tutorialGuide.FinishedStep();
		}
	}

	private void OnCloseCharacterSelect()
	{
		if (ProtocolManager.instance.isTutorial) {
			tutorialGuide.FinishedStep();
		}
	}

	/// <summary>
	/// Converts the picker result into parallel slot-ordered lists for the setup request. Empty
	/// slots become "0", so [A, null, B, null, null] sends cids ["A","0","B","0","0"] and counts 2
	/// members.
	/// </summary>
	void OnSelectCharacters(List<CharacterIcon.Data> chids, List<AcceEquipData.Accessory> accs)
	{
		if (ProtocolManager.instance.isTutorial) {
			// Advances the tutorial script before the request goes out.
			TutorialNavi();
		}

		int   pid	  = partySelector.CurrentIndex + 1;

		List<string> list = new List<string>();
		List<string> acce = new List<string>();

		int setCount = 0;
		foreach (CharacterIcon.Data d in chids)
		{
			if (d != null)
			{
				list.Add(d.cid);
				setCount++;
			}
			else
			{
				list.Add("0");
			}
		}

		foreach(AcceEquipData.Accessory a in accs)
		{
			acce.Add( (a != null ) ? a.eid : "0");
		}

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url     = ProtocolManager.instance.isTutorial ? "tutorial/party/setup/all/" : "party/setup/all/";
		service.request.param.Add("pid", pid);
		service.request.param.Add("cids", list);
		service.request.param.Add("eids", acce);
		service.onRecieveResponse += OnReceivePartySetup;
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);

		// With fewer than five filled slots outside the tutorial, the under-strength notice
		// appears; HideNonMaxPopup closes it.
		if(setCount < 5 && !ProtocolManager.instance.isTutorial)
		{
			notMaxMember.SetActive(true);
		}
	}

	private void OnSelectChar()
	{
		if (ProtocolManager.instance.isTutorial) {
			tutorialGuide.FinishedStep();
		}
	}

	/// <summary>
	/// Handles the result of a full setup. A message key means the server refused, so the alert is
	/// shown and nothing is rebuilt. Otherwise the returned party replaces the local one at the
	/// current index and its assets are queued.
	/// </summary>
	public void OnReceivePartySetup(ProtocolService.ProtocolServiceBase service)
	{
		var res = service.responseObject.param;

		this.loader.Clear();

		object val;

		if (res.TryGetValue("message", out val))
		{
			Alert.cautionDesc = val.ToString();
			SceneManager.instance.AddScene(SceneId.Alert);
			return;
		}

		if (res.TryGetValue("party", out val))
		{
			PartyData.Party p = new PartyData.Party(loader, val as IDictionary<string, object>, null);
			this.dataparties.Set(this.partySelector.CurrentIndex, p);


			this.psPartyData = partySelector.GetCurrentPartyData();
			SetPartySelectorPartyData(this.psPartyData, p);
			partySelector.AddPartyAssets(this.loader, this.psPartyData);
		}

		// The pack alert shows its description, with the manual text on a new line if present.
		// packParty is then cleared, so the next edit goes through the normal card-list path.
		if(packParty != null)
		{
			Alert.cautionDesc	= packParty.desc;
			if(!string.IsNullOrEmpty(packParty.manual_desc)) {
				Alert.cautionDesc = Alert.cautionDesc + System.Environment.NewLine + packParty.manual_desc;
			}
			SceneManager.instance.AddScene(SceneId.Alert);
			packParty = null;
			editBtnLabel.text = Localization.Get("PARTY_MAKE_UP");
		}

		EventDelegate.Set(this.loader.onLoad, OnLoadUpdateAsset);
		this.loader.Load();
	}

	/// <summary>
	/// Runs after the setup assets load: it applies the refreshed party to the selector, closes the
	/// picker and drops the overlay opened by the request.
	/// </summary>
	public void OnLoadUpdateAsset()
	{
		this.partySelector.SetCurrentPartyData(this.loader, this.psPartyData);
		this.charSelect.Hide();
		SceneManager.instance.HideLoading();
	}

	public void OnTapPartyName()
	{
		int pid = this.partySelector.CurrentIndex + 1;
		// The party's pid is 1-based, from the selector index plus one.
		this.nameEdit.Show(OnNameEditFinished, pid , _partyname.text, 0);
	}

	/// <summary>
	/// Only the "ok" status updates anything, and then only the local model and label; no request
	/// is sent from here.
	/// </summary>
	private void OnNameEditFinished(object obj)
	{
		string status = obj.ToString();
		if(status == "ok")
		{
			PartyData.Party p = this.dataparties.Get(this.partySelector.CurrentIndex);
			p.name = this.nameEdit.pname;
			_partyname.text = this.nameEdit.pname;
		}
	}

	public void OnTapMainPartyButton()
	{
		PartyData.Party p = this.dataparties.Get(this.partySelector.CurrentIndex);
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "party/setmain/";
		service.onRecieveResponse += OnReceivePartySetMain;
		// Sends the party's own pid from its data, not the selector index plus one.
		service.request.param.Add("pid", p.pid);
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnTapDefensePartyButton()
	{
		PartyData.Party p = this.dataparties.Get(this.partySelector.CurrentIndex);
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "party/setdefense/";
		service.onRecieveResponse += OnReceivePartySetDefense;
		service.request.param.Add("pid", p.pid);
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnTapPartyExpand()
	{
		PartyExpandLimit.BootParam param = new PartyExpandLimit.BootParam ();
		param.onFinish = OnRelodeParties;
		SceneManager.instance.AddScene (SceneId.PartyExpandLimit, param);
	}

	/// <summary>
	/// Always uses the non-tutorial URL and reuses OnReceivePartyEdit, which rebuilds the selector
	/// model from the fresh response.
	/// </summary>
	public void OnRelodeParties()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url  = "party/";
		service.onRecieveResponse += OnReceivePartyEdit;
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// The button is disabled at once to show the party as current main; the pid comes from the
	/// response and stays 0 if the key is absent.
	/// </summary>
	public void OnReceivePartySetMain(ProtocolService.ProtocolServiceBase service)
	{
		this.mainPartyBtn.gameObject.SetActive(true);
		this.mainPartyBtn.isEnabled = false;

		var res = service.responseObject.param;
		object val;
		int pid = 0;
		if (res.TryGetValue("pid", out val))
		{
			pid = int.Parse(val.ToString());
		}
		dataparties.UpdateMainParty(pid);
		SceneManager.instance.HideLoading();
	}

	/// <summary>
	/// Mirrors OnReceivePartySetMain for the defense party, with the pid taken from the response.
	/// </summary>
	public void OnReceivePartySetDefense(ProtocolService.ProtocolServiceBase service)
	{
		this.dfnsPartyBtn.gameObject.SetActive(true);
		this.dfnsPartyBtn.isEnabled = false;

		var res = service.responseObject.param;
		object val;
		int pid = 0;
		if (res.TryGetValue("pid", out val))
		{
			pid = int.Parse(val.ToString());
		}
		dataparties.UpdateDefenseParty(pid);
		SceneManager.instance.HideLoading();
	}

	public void HideNonMaxPopup () {
		notMaxMember.SetActive (false);
	}
}
