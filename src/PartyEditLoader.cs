/*
 * Popup that lets the player pick one party from a response payload using a Commons.PartySelector.
 * Show clears the old state and rebuilds the selector from its prefab. It parses up to 5 parties,
 * adds the non-empty ones to the selector data and queues their character icons, then starts the
 * asset loader. The popup only becomes visible in OnLoadAsset, after loading finishes.
 * OnPressSelect stores the chosen party and closes with the selector index as a string, while the
 * back key closes with an empty string. The tap callbacks open the skill panel or push accessory
 * and character detail scenes.
 */
using System;
using System.Collections.Generic;
using Commons;
using UnityEngine;

public class PartyEditLoader : UIPopup
{
	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private GameObject selectorContainer;

	[SerializeField]
	private GameObject selectorPrefab;

	[SerializeField]
	private UILabel partyNo;

	[SerializeField]
	private PartyEditSkillPanel skillPanel;

	private CharacterIconAsset iconAsset;

	private Commons.PartySelector.Data psData;

	private Commons.PartySelector.Data.Party psPartyData;

	private Commons.PartySelector partySelector;

	public Commons.PartySelector.Data.Party partyData;

	private PartyData.Parties dataparties = new PartyData.Parties();

	/// <summary>
	/// Passing true to Obsolete makes any call to the plain base overload a compile error, so
	/// callers must use the overload that takes data.
	/// </summary>
	[ObsoleteAttribute("cannot use this function.", true)]
	public override void Show(UIPopup.Callback callback)
	{
	}

	private void Awake()
	{
		// When the skill panel finishes closing, the selector's skill highlight is cleared.
		skillPanel.onClose = new PartyEditSkillPanel.OnCloseCallback(this.OnCloseSkillPanel);
	}

	public virtual void Show(IDictionary<string, object> data, UIPopup.Callback callback, int index = 0)
	{
		this.onClose = callback;
		this.partyData = null;
		if (this.iconAsset == null)
		{
			this.iconAsset = new CharacterIconAsset(this.loader);
		}
		// Clears earlier queued or loaded assets before this Show queues its own.
		this.loader.Clear();
		if (this.partySelector != null)
		{
			// Destroys any selector from an earlier Show so the container holds only one.
			UnityEngine.Object.DestroyImmediate(this.partySelector.gameObject);
		}
		this.partySelector = NGUITools.AddChild(this.selectorContainer, this.selectorPrefab).GetComponent<Commons.PartySelector>();
		this.partySelector.activeOnly = true;
		this.partySelector.onChange = new Commons.PartySelector.OnChangePartyCallback(this.OnChangePartyCallback);
		this.partySelector.onTapCharSkills = new Commons.PartySelectorParty.OnTapCharSkillsCallback(this.OnTapCharSkills);
		this.partySelector.onTapAccessary = new Commons.PartySelectorParty.OnTapAccessaryCallback(this.OnTapAccessory);
		this.partySelector.onTapCharacter = new Commons.PartySelectorParty.OnTapCharacterCallback(this.OnTapCharacter);
		this.dataparties.Init(this.loader, data, 5, null);
		this.psData = new Commons.PartySelector.Data();
		foreach (PartyData.Party current in this.dataparties.parties)
		{
			// Skipping empty parties means selector indices count only the non-empty ones, not the
			// positions in dataparties. A mid of 0 means the slot has no character to load.
			if (!current.is_empty)
			{
				Commons.PartySelector.Data.Party party = new Commons.PartySelector.Data.Party();
				PartyEdit.SetPartySelectorPartyData(party, current);
				this.psData.parties.Add(party);
				foreach (PartyData.Char current2 in current.chars)
				{
					if (current2.mid != 0L)
					{
						this.iconAsset.AddLoadMasterId(current2.mid);
					}
				}
			}
		}
		this.partySelector.AddAssets(this.loader, this.psData, 0);
		// NGUI's EventDelegate.Set replaces the onLoad list instead of adding to it, so repeated
		// Show calls do not stack handlers.
		EventDelegate.Set(this.loader.onLoad, this.OnLoadAsset);
		this.loader.Load(true);
	}

	public void OnLoadAsset()
	{
		base.Show(this.onClose);
		this.partySelector.OnLoadAssets(this.loader, this.psData);
	}

	public void OnChangePartyCallback(int index, Commons.PartySelector.Data.Party party)
	{
		// An unnamed party shows a localized "party number" label built from its pid.
		if (string.IsNullOrEmpty(party.name))
		{
			this.partyNo.text = Localization.Format("BTL_PARTY_NO_FORMAT", new object[]
			{
				party.pid
			});
		}
		else
		{
			this.partyNo.text = party.name;
		}
	}

	public void OnPressChange()
	{
		this.partySelector.OnTapSwitch();
	}

	public void OnPressSelect()
	{
		this.partyData = this.partySelector.GetCurrentPartyData();
		// The index is read before the selector is destroyed on the next line.
		string empty = this.partySelector.CurrentIndex.ToString();
		UnityEngine.Object.DestroyImmediate(this.partySelector.gameObject);
		this.partySelector = null;
		base.Close(empty);
	}

	public void OnPressBackKey()
	{
		// An empty string tells the callback that nothing was chosen.
		base.Close(string.Empty);
	}

	private void OnTapCharSkills(bool isDown, Commons.PartySelector.Data.Char data)
	{
		if (isDown)
		{
			this.skillPanel.Show(data.abilis, data.skills);
		}
		else
		{
			this.skillPanel.Hide();
		}
	}

	private void OnCloseSkillPanel()
	{
		this.partySelector.ResetSkillsSelected();
	}

	private void OnTapAccessory(int mid, string eid, int pid, int pos)
	{
		// An accessory id that is empty or "0" means no accessory, so nothing opens.
		if (!string.IsNullOrEmpty(eid))
		{
			if (eid != "0")
			{
				AcceDetail.BootParam bootParam = new AcceDetail.BootParam();
				bootParam.eid = eid;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, bootParam);
			}
		}
	}

	private void OnTapCharacter(int mid, string cid)
	{
		if (!string.IsNullOrEmpty(cid))
		{
			if (cid != "0")
			{
				CharacterDetailData.BootParam bootParam = new CharacterDetailData.BootParam();
				bootParam.mid = mid;
				bootParam.cid = cid;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, bootParam);
			}
		}
	}

	public void OnChangeCharacterAbility(object obj)
	{
		// Objects that are not a CharacterDetailData.Detail are ignored.
		CharacterDetailData.Detail detail = obj as CharacterDetailData.Detail;
		if (detail != null)
		{
			this.partySelector.ChangeCharacterAbility(detail);
		}
	}
}
