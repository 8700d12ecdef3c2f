/*
 * Shows a popup for picking the party to bring into a multi battle. Show sends the party request.
 * OnReceiveProtocol builds a new party selector from the response and queues character icons.
 * OnLoadAsset then hides the loading indicator, displays the popup and gives the loaded assets to
 * the selector. Pressing select closes the popup with the current party's pid as a string.
 * Character and accessory taps open detail scenes, and pressing a character's skill area shows the
 * skill panel until it is released.
 */
using UnityEngine;

namespace MultiBattle
{
	public class MultiBattlePopupParty : MultiBattlePopupBase
	{
		[SerializeField] private AssetBundleLoader loader;
		[SerializeField] private GameObject selectorContainer;
		[SerializeField] private GameObject selectorPrefab;
		[SerializeField] private UILabel partyNo;
		[SerializeField] private PartyEditSkillPanel skillPanel;

		private CharacterIconAsset	iconAsset	= null;
		private Commons.PartySelector.Data psData = null;
		private Commons.PartySelector.Data.Party psPartyData = null;
		private Commons.PartySelector partySelector = null;

		private PartyData.Parties dataparties = new PartyData.Parties();

		//-----------------------------------------------------------------

		private void Awake()
		{
			// Hooked once in Awake, so each time the skill panel closes the selector's skill
			// highlight is reset.
			skillPanel.onClose = this.OnCloseSkillPanel;
		}

		//-----------------------------------------------------------------
		public override void Show(object param, UIPopup.Callback callback)
		{
			// Only the callback is stored here; the popup becomes visible later, when OnLoadAsset
			// calls Show(onClose) after the response and asset load.
			onClose = callback;

			var service = new ProtocolService.DefaultService();
			service.url = "multibattle/party/";
			service.onRecieveResponse += this.OnReceiveProtocol;
			service.isLoading = false;
			ProtocolManager.Request(service);
			// The connect indicator stays up until OnLoadAsset hides it.
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// The icon helper is made once and reused, while the loader is cleared so each
			// response starts from an empty load queue.
			if (iconAsset == null) {
				iconAsset = new CharacterIconAsset(loader);
			}
			loader.Clear();
			// Any selector from an earlier response is destroyed before a fresh one is added, so
			// only one exists under the container.
			if (partySelector != null) {
				GameObject.DestroyImmediate(partySelector.gameObject);
			}

			partySelector = NGUITools.AddChild(selectorContainer, selectorPrefab).GetComponent<Commons.PartySelector>();
			partySelector.activeOnly = true;
			partySelector.onChange = this.OnChangePartyCallback;
			partySelector.onTapCharSkills = this.OnTapCharSkills;
			partySelector.onTapAccessary = this.OnTapAccessory;
			partySelector.onTapCharacter = this.OnTapCharacter;

			dataparties.Init(this.loader, service.responseObject.param, 5, null);
			psData = new Commons.PartySelector.Data();

			var parties = this.dataparties.parties;
			var len = parties.Count;
			for (int i = 0; i < len; ++i)
			{
				var partyData = parties[i];
				// Empty parties are skipped, so psData.parties can be shorter than
				// dataparties.parties and the indexes can differ; if party 1 of 0..4 is empty,
				// psData index 1 holds data party 2.
				if (partyData.is_empty)
				{
					continue;
				}

				var psParty = new Commons.PartySelector.Data.Party();
				PartyEdit.SetPartySelectorPartyData(psParty, partyData);
				psData.parties.Add(psParty);
				var charListLen = partyData.chars.Count;
				for (int j = 0; j < charListLen; ++j)
				{
					var ch = partyData.chars[j];
					// A mid of 0 is never queued for icon loading; only nonzero master ids are.
					if (ch.mid != 0)
						this.iconAsset.AddLoadMasterId(ch.mid);
				}
			}

			partySelector.AddAssets(this.loader, this.psData, 0);
			// NGUI's EventDelegate.Set replaces earlier onLoad handlers, so repeated responses
			// don't stack OnLoadAsset calls.
			EventDelegate.Set(this.loader.onLoad, OnLoadAsset);
			this.loader.Load(true);
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
			Show(onClose);

			partySelector.OnLoadAssets(this.loader, this.psData);
		}

		public void OnChangePartyCallback(int index, Commons.PartySelector.Data.Party party)
		{
			// A custom party name takes priority; otherwise the label is formatted from the pid.
			if (!(string.IsNullOrEmpty(party.name)))
				partyNo.text = party.name;
			else
				partyNo.text = Localization.Format("BTL_PARTY_NO_FORMAT", party.pid);
		}

		public void OnPressChange()
		{
			partySelector.OnTapSwitch();
		}

		public void OnPressSelect()
		{
			// The pid is read before the selector is destroyed, then handed to Close as a string.
			var partyId = partySelector.GetCurrentPartyData().pid.ToString();
			GameObject.DestroyImmediate(partySelector.gameObject);
			partySelector = null;
			Close(partyId);
		}

		private void OnTapCharSkills(bool isDown, Commons.PartySelector.Data.Char data)
		{
			if (isDown)
				skillPanel.Show(data.abilis, data.skills);
			else
				skillPanel.Hide();
		}

		private void OnCloseSkillPanel()
		{
			partySelector.ResetSkillsSelected();
		}


		private void OnTapAccessory(int mid, string eid, int pid, int pos)
		{
			// An empty eid or "0" opens nothing; any other eid opens the accessory detail scene.
			if (!(string.IsNullOrEmpty(eid) || eid == "0"))
			{
				var param = new AcceDetail.BootParam();
				param.eid = eid;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
			}
		}

		private void OnTapCharacter(int mid, string cid)
		{
			if (!(string.IsNullOrEmpty(cid) || cid == "0"))
			{
				var param = new CharacterDetailData.BootParam();
				param.mid = mid;
				param.cid = cid;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
			}
		}

		public void OnChangeCharacterAbility(object obj)
		{
			// Objects that are not a CharacterDetailData.Detail are ignored.
			var detail = obj as CharacterDetailData.Detail;
			if (detail == null)
				return;
			partySelector.ChangeCharacterAbility(detail);
		}
	}
}
