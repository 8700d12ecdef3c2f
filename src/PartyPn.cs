/*
 * Edits the parties of one battalion. At start it builds selector data from the battalion's
 * non-empty parties, loads their assets, and then shows the screen. Edit fetches the card and
 * equipment lists for the current party and opens the character picker. The picked cids and eids
 * go through a duplicate check against the other parties before they are saved. The saved party
 * replaces the current one, its assets are reloaded, and the selector is refreshed. Party ids
 * (pid) are 1-based, while partySelector.CurrentIndex and battalion.party.Get use 0-based indexes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PartyPn : MonoBehaviour
{
	#region Serialize

	[SerializeField]
	protected AssetBundleLoader loader;

	/// <summary>カード表示エリア</summary>
	[SerializeField]
	protected GameObject main;

	/// <summary>パーティセレクタ</summary>
	[SerializeField]
	private Commons.PartySelector partySelector;

	/// <summary>スキルパネル</summary>
	[SerializeField]
	private PartyEditSkillPanel skillPanel;

	/// <summary>パーティ名</summary>
	[SerializeField]
	protected UILabel partyName;

	/// <summary>キャラ選択パネル</summary>
	[SerializeField]
	protected PartyEditCharSelect charSelect;

	/// <summary>パーティ名編集パネル</summary>
	[SerializeField]
	protected PartyNameEdit nameEdit;

	/// <summary>
	/// Popup shown when a saved selection has fewer than five entries; HideNonMaxPopup closes it.
	/// </summary>
	[SerializeField]
	private GameObject notMaxMember;

	[SerializeField]
	private ErrorMessageWindow widnow;

	/// <summary>パーティ情報とキャラクターリスト情報のローダー</summary>
	[SerializeField]
	private PartyEditLoader partyLoader;

	#endregion

	#region Value

	/// <summary>パーティ編成クラスパラメータ</summary>
	private PartyPnBootParam bootParam;

	/// <summary>傭兵団データ</summary>
	private PartyBnData.PartyBattalion battalion;

	/// <summary>起動時に選択したパーティ番号</summary>
	private int selectPid;

	/// <summary>
	/// psData is built in LoadStart and read in OnLoadAsset. psPartyData is set in
	/// OnReceivePartySetup and read in OnLoadUpdateAsset, once the reload finishes.
	/// </summary>
	private Commons.PartySelector.Data psData;
	private Commons.PartySelector.Data.Party psPartyData;

	#endregion

	private void Awake()
	{
		// The card area stays hidden until OnLoadAsset runs.
		main.gameObject.SetActive(false);

		charSelect.onSelectCharacters = OnSelectCharacters;

		partySelector.onChange = OnChangeParty;
		partySelector.onTapCharSkills = OnTapCharSkills;
		partySelector.onTapAccessary = OnTapAccessory;

		skillPanel.onClose = OnCloseSkillPanel;
	}

	#region Start Scene

	public void OnStartScene(object param)
	{
		loader.Clear();

		bootParam = param as PartyPnBootParam;
		// Without a boot param, the battalion is fetched from the server, and OnReceiveDebug uses
		// its first battalion with party 1.
		if(bootParam == null) {
			var service = new ProtocolService.DefaultService();
			service.url = "party/battalion/";
			
			service.onRecieveResponse += OnReceiveDebug;
			service.isLoading = false;

			ProtocolManager.Request(service);
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			return;
		}

		LoadStart();
	}

	private void OnReceiveDebug(ProtocolService.ProtocolServiceBase service)
	{
		var response = service.responseObject.param;
		
		var iconAsset = new CharacterIconAsset(loader);
		var battalionData = new PartyBnData(loader, response, iconAsset);
		
		bootParam = new PartyPnBootParam();
		bootParam.battalion = battalionData.bnParties[0];
		bootParam.selectPid = 1;
		
		LoadStart();
	}

	private void LoadStart()
	{
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);

		// パーティーの編成情報を取得
		battalion = bootParam.battalion;
		selectPid = bootParam.selectPid;

		// パーティセレクタ情報をセットアップする前に、Loaderへ全部のアセットを読むように指示
		psData = new Commons.PartySelector.Data();

		// Empty parties get no selector entry.
		foreach (var p in this.battalion.party.parties) 
		{
			// パーティを切っている場合は無視する
			if (p.is_empty) 
			{
				continue;
			}
			var ppd = new Commons.PartySelector.Data.Party ();


			PartyEdit.SetPartySelectorPartyData(ppd, p);
			psData.parties.Add (ppd);
		}

		// selectPid is 1-based and the selector index is 0-based, so pid 1 opens index 0.
		partySelector.AddAssets(loader, psData, selectPid - 1);
		// EventDelegate.Set replaces any handler left from an earlier load, so only OnLoadAsset
		// runs here.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(isRequiredLoad: true);	// 指定されたローダーでのアセット読込を開始
	}

	public void OnLoadAsset()
	{
		main.gameObject.SetActive(true);

		// Loader内のアセットからデータを取得し、セットアップを開始
		partySelector.OnLoadAssets(loader, psData);

		// ローディングを閉じる
		SceneManager.instance.HideLoading(0f, false);
	}

	#endregion

	#region Callback

	private void OnChangeParty(int index, Commons.PartySelector.Data.Party data)
	{
		// The arguments are ignored; the name comes from the selector's current index.
		var p = this.battalion.party.Get (this.partySelector.CurrentIndex);
		if (p != null) 
		{
			this.partyName.text = this.getPartyName (p.pid); 
		}
	}

	private void OnTapCharSkills(bool isDown, Commons.PartySelector.Data.Char data)
	{
		// Pressing shows the skill panel and releasing hides it.
		if (isDown) skillPanel.Show(data.abilis, data.skills);
		else skillPanel.Hide();
	}

	private void OnTapAccessory(int mid, string eid, int pid, int pos)
	{
		// An empty eid or "0" means no accessory is equipped, so no detail scene opens.
		if (!string.IsNullOrEmpty(eid) && eid != "0")
		{
			var bootParam = new AcceDetail.BootParam() { eid = eid };
			SceneManager.instance.AddScene(SceneId.AcceDetail, bootParam);
		}
	}

	#endregion
	
	#region AccessaryEquip

	private void OnChangeAccessory(AcceEquip.OnChangeParam param)
	{
		// 装備データを自分が持ってる情報を更新する
		var party = battalion.party.Get(param.pid - 1);
		if (party != null)
		{
			var charData = party.GetChar(param.pos - 1);
			if (charData != null)
			{
				charData.acce    = param.mid;
				charData.hp      = param.hp;
				charData.offense = param.atk;
				charData.defense = param.def;
				charData.agility = param.agi;
			}
		}

		// キャラクターの更新データを作成
		var c = partySelector.CharData(param.pid, param.pos - 1);
		if (c != null)
		{
			c.acce      = param.mid;
			c.acceEId   = param.eid;
			c.hp        = param.hp;
			c.atk       = param.atk;
			c.def       = param.def;
			c.agi       = param.agi;
		}

		// akc.eidからmidを割り出そうとしていたが、
		// 指示を解除するとeidが更新されないケースが発生している為、
		// そこを防止する為にmidに切り替えた処理を作成
		if (param.mid != 0) 
		{
			loader.Clear();

			AccessaryPlateAsset.AddLoadMasterId(loader, param.mid);
			EventDelegate.Set(loader.onLoad, OnSyncLoad);
			// The coroutine is not awaited, so UpdateCharacter below runs as soon as the load has
			// started.
			SyncLoad();
		}

		// 保存された装備情報を元に、表示関連のアセットを更新する
		partySelector.UpdateCharacter(loader, param.pid, param.pos - 1);
	}

	private YieldInstruction SyncLoad()
	{
		return StartCoroutine(CoSyncLoad());
	}

	private IEnumerator CoSyncLoad()
	{
		yield return this.loader.Load(true);
	}

	private void OnSyncLoad()
	{
	}

	#endregion

	/// <summary>
	/// スキルパネルを閉じるときのコールバック
	/// </summary>
	private void OnCloseSkillPanel()
	{
		// パーティセレクタの表示状態を元に戻す
		partySelector.ResetSkillsSelected();
	}

	#region Event Handler

	/// <summary>
	/// 「戻る」ボタンを押した場合に実行される
	/// </summary>
	public void OnClickReturn()
	{
		// Other scenes get the edited battalion before this scene is removed.
		SceneManager.instance.SendMessageAll("OnPartyEditClose", this.battalion);
		SceneManager.instance.RemoveScene(SceneId.PartyPnEdit);
	}

	/// <summary>
	/// 「編成する」ボタンを押した場合
	/// </summary>
	public void OnClickEditButton()
	{
		var pid = partySelector.CurrentIndex + 1;

		var service             = new ProtocolService.DefaultService();
		service.url             = "party/cardlist/";
		service.request.param.Add("pgid", battalion.pgid);
		service.request.param.Add("pid",  pid);
		service.onRecieveResponse
			+= OnReceivePartyCharList;
		service.isLoading       = false;

		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// キャラクタ選択一覧の取得
	/// </summary>
	/// <param name="service"></param>
	public void OnReceivePartyCharList(ProtocolService.ProtocolServiceBase service)
	{
		SceneManager.instance.HideLoading();
		var part = battalion.party.Get(partySelector.CurrentIndex);
		// Maps the current party's members by cid, so list entries can be matched to party slots.
		var charMap = part.GetCharMap();

		var response = service.responseObject.param;
		object party_cards;
		int maxCardNum = 0, maxEquipNum = 0;
		var cardList = new List<PartyData.ListChar>();
		var equipList = new List<AcceEquipData.Accessory>();
		// equip choicesに入力するときに使用
		var equippedPartyChars = new Dictionary<string, PartyData.Char>();
		// キャラ取得
		if(response.TryGetValue("chars", out party_cards)) 
		{
			// 一旦リストに格納
			foreach(var card in party_cards as object[]) 
			{
				var c = new PartyData.ListChar(card as IDictionary<string, object>);

				// 現在装備しているキャラ枠を特定し、装備キャラクターを保存しておく
				PartyData.Char pc;
				// Cards already in the party get their slot index. Each equipped eid is also
				// recorded, so equipment can be matched below. Dictionary.Add throws if two
				// members report the same eid.
				if (charMap.TryGetValue(c.cid, out pc)) 
				{
					c.select = pc.index;
					if (!string.IsNullOrEmpty(pc.eid) && pc.eid != "0") 
					{
						equippedPartyChars.Add(pc.eid, pc);
					}
				}

				cardList.Add(c);
			}
		}
		// party_cards is reused as the out variable for each response key.
		if(response.TryGetValue("max", out party_cards))
		{
			maxCardNum = int.Parse(party_cards.ToString());
		}
		
		if(response.TryGetValue("equipments", out party_cards)) 
		{
			// 一旦リストに格納
			foreach(var equipment in party_cards as object[]) 
			{
				var e = new AcceEquipData.Accessory(equipment as IDictionary<string, object>);

				// 現在装備しているキャラ枠を特定し、装備キャラクターを保存しておく
				PartyData.Char pc;
				// Equipment worn by a party member gets that member's slot index through the eid
				// map.
				if (equippedPartyChars.TryGetValue(e.eid, out pc))
				{
					e.select = pc.index;
				}

				equipList.Add(e);
			}
		}
		if(response.TryGetValue("maxequipments", out party_cards))
		{
			maxEquipNum = int.Parse(party_cards.ToString());
		}

		// The picker gets the 1-based pid.
		charSelect.Show(partySelector.CurrentIndex + 1, cardList, equipList, maxCardNum, maxEquipNum, partyLoader);
	}

	/// <summary>
	/// OnClickEditButton
	/// キャラクタ選択一覧で[変更]ボタンを押した場合
	/// </summary>
	public void OnSelectCharacters(List<CharacterIcon.Data> chars, List<AcceEquipData.Accessory> accs)
	{
		var pid = partySelector.CurrentIndex + 1;

		// 重複チェック
		for (var i = 0; i < PartyBnData.MAX_PN_PARTY_NUM; i++)
		{
			var party = this.battalion.party.Get (i);
			if (party == null || party.pid == 0) 
				continue;

			if (pid == party.pid)
				continue;
			
			foreach (var cid in party.GetCharMap ().Keys) 
			{
				// If another party already holds cid "12" and the picked chars contain "12", the
				// error window names that character and both parties, and nothing is sent.
				var result = chars.FirstOrDefault (c => {
					return c != null && c.cid == cid;
				});

				if (result != null) 
				{
					var partyName = getPartyName (pid);
					var samePartyName = getPartyName (party.pid);
					var masterCharacter = MonoSingleton<DataManager>.instance.GetCharacter (result.mid);
					this.widnow.Show (
						Localization.Format (
							"PARTY_SAME_ERROR_FORMAT", 
							masterCharacter != null ? masterCharacter.name : string.Empty, 
							samePartyName, 
							partyName)
					);
					return;
				}
			}


			// chars.Count counts null slots too, so this tests list length, not filled slots.
			if (chars.Count < 5) {
				this.notMaxMember.SetActive (true);
			}
		}

		var service           = new ProtocolService.DefaultService();
		service.url           = "party/setup/all/";
		var cids = new List<string>();
		var eids = new List<string>();
		foreach (CharacterIcon.Data d in chars)
		{
			// Empty slots are sent as "0" so that positions in cids and eids stay aligned.
			cids.Add(d != null ? d.cid : "0");
		}
		foreach (AcceEquipData.Accessory d in accs)
		{
			eids.Add(d != null ? d.eid : "0");
		}
		service.request.param.Add("pgid", battalion.pgid);
		service.request.param.Add("pid",  pid);
		service.request.param.Add("cids", cids);
		service.request.param.Add("eids", eids);
		service.onRecieveResponse
		  += this.OnReceivePartySetup;
		service.isLoading     = false;

		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceivePartySetup(ProtocolService.ProtocolServiceBase service)
	{
		var response = service.responseObject.param;

		// 一度破棄
		loader.Clear();

		// アラート表示
		object message;
		// A server message shows an alert and stops here. The loader has already been cleared.
		if(response.TryGetValue("message", out message))
		{
			Alert.cautionDesc = message.ToString();
			SceneManager.instance.AddScene(SceneId.Alert, null);
			return;
		}
		
		// パーティ情報
		object party;
		if (response.TryGetValue("party", out party))
		{
			var data = new PartyData.Party(loader, party as IDictionary<string, object>);
			// The saved party replaces the one at the current selector index.
			this.battalion.party.Set(this.partySelector.CurrentIndex, data);

			// 変更されたパーティ情報の更新
			this.psPartyData = this.partySelector.GetCurrentPartyData();
			PartyEdit.SetPartySelectorPartyData(this.psPartyData, data);
			this.partySelector.AddPartyAssets(loader, this.psPartyData);
		}

		// The selector is updated with the new assets only after the reload finishes.
		EventDelegate.Set(loader.onLoad, OnLoadUpdateAsset);
		loader.Load(true);
	}

	/// <summary>データ更新後のアセット更新</summary>
	public void OnLoadUpdateAsset()
	{
		// Applies the party data prepared in OnReceivePartySetup, using the assets that have now
		// loaded.
		this.partySelector.SetCurrentPartyData(this.loader, this.psPartyData);

		// 画面更新
		charSelect.Hide();
		SceneManager.instance.HideLoading();
	}

	public void HideNonMaxPopup()
	{
		this.notMaxMember.SetActive(false);
	}

	private string getPartyName(int pid) 
	{
		var result = string.Empty;
		// Any pid other than 1, 2 or 3 returns an empty string.
		switch (pid) 
		{
		case 1:
			result = Localization.Get ("PARTY_NAME_1");
			break;
		case 2:
			result = Localization.Get ("PARTY_NAME_2");
			break;
		case 3:
			result = Localization.Get ("PARTY_NAME_3");
			break;
		}
		return result;
	}

	#endregion
}
