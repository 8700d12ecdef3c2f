using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Member select of the party edit. The character page and then the accessory page list the cards
/// (IconDragPanelContainer); a card lifted off the list is dragged onto a member slot. OK on the
/// character page goes on to the accessories, OK there opens the confirmation, and its OK hands the
/// slots to onSelectCharacters, one entry per slot (null for an empty one).
/// </summary>
public class PartyEditCharSelect : MonoBehaviour
{
	public delegate void OnSelectCharactersCallback(List<CharacterIcon.Data> chars, List<AcceEquipData.Accessory> accs);
	public delegate void OnEventCallback();

	public OnSelectCharactersCallback onSelectCharacters;
	/// <summary>A card was put in a slot.</summary>
	public OnEventCallback onSelect;
	/// <summary>The select was closed.</summary>
	public OnEventCallback onClose;
	/// <summary>A page (or the confirmation) has come up.</summary>
	public OnEventCallback onFinishedShow;

	public enum PAGE
	{
		CHARACTER,
		ACCESSORY,
	}

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private GameObject charPage;
	[SerializeField]
	private GameObject accsPage;

	[SerializeField]
	private IconDragPanelContainer charContainer;
	[SerializeField]
	private IconDragPanelContainer accsContainer;
	[SerializeField]
	private GameObject charPanelPrefab;
	[SerializeField]
	private GameObject accsPanelPrefab;

	[SerializeField]
	private PartyDragCharacter dragCharacter;
	[SerializeField]
	private PartyDragAccessory dragAccessory;

	/// <summary>Accessory page: each slot's character with the bonuses of its accessory.</summary>
	[SerializeField]
	private List<PartyCharaInfo> charaInfos = new List<PartyCharaInfo>();

	[SerializeField]
	private UILabel countLabel;
	[SerializeField]
	private UILabel pageLabel;

	[SerializeField]
	private PartyConfirmPopup confirmPopup;

	[SerializeField]
	private GameObject loadPartyButton;

	[SerializeField]
	public GameObject okButtonObj;

	private PartyEditLoader partyLoader;

	private CharacterIconAsset charAsset;
	private AccessoryIconAsset accsAsset;

	private int pid;
	private List<PartyData.ListChar> charList = new List<PartyData.ListChar>();
	private List<AcceEquipData.Accessory> accsList = new List<AcceEquipData.Accessory>();
	private int maxChar;
	private int maxAccessory;
	private PAGE page;

	public GameObject confirmOkButtonObj
	{
		get { return confirmPopup.okButtonObj; }
	}

	void Awake()
	{
		dragCharacter.onDrop = OnDrop;
		dragCharacter.onRemove = OnRemove;
		dragAccessory.onDrop = OnDrop;
		dragAccessory.onRemove = OnRemove;
	}

	/// <summary>
	/// Opens the select for party pid with the cards that can be chosen. A card's select (1-based
	/// slot) puts it in that slot to begin with. With a party loader, another party's members can be
	/// taken over.
	/// </summary>
	public void Show(int pid, List<PartyData.ListChar> chars, List<AcceEquipData.Accessory> accs, int maxChar, int maxAccessory, PartyEditLoader partyLoader = null)
	{
		this.pid = pid;
		this.charList = chars;
		this.accsList = accs;
		this.maxChar = maxChar;
		this.maxAccessory = maxAccessory;
		this.partyLoader = partyLoader;

		gameObject.SetActive(true);
		loadPartyButton.SetActive(partyLoader != null);

		loader.Clear();
		if (charAsset == null)
		{
			charAsset = new CharacterIconAsset(loader);
			accsAsset = new AccessoryIconAsset(loader);
		}
		foreach (var c in charList)
		{
			charAsset.AddLoadMasterId(c.mid);
		}
		foreach (var a in accsList)
		{
			accsAsset.AddLoadMasterId(a.mid);
		}
		StartCoroutine(CoShow());
	}

	IEnumerator CoShow()
	{
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		yield return loader.Load();
		SceneManager.instance.HideLoading();

		dragCharacter.SetAsset(charAsset);
		dragAccessory.SetAsset(accsAsset);
		for (int i = 0; ; i++)
		{
			PartyDropCharacter target = dragCharacter.GetTarget<PartyDropCharacter>(i);
			if (target == null) break;
			target.SetData(charList.Find(c => c.select == i + 1));
		}
		for (int i = 0; ; i++)
		{
			PartyDropAccessory target = dragAccessory.GetTarget<PartyDropAccessory>(i);
			if (target == null) break;
			target.SetData(accsList.Find(a => a.select == i + 1));
		}

		charContainer.Setup(charPanelPrefab);
		charContainer.onInit = OnInitChar;
		charContainer.onDrag = OnDragChar;
		charContainer.onPage = OnPage;
		charContainer.Init(charList.Count);

		accsContainer.Setup(accsPanelPrefab);
		accsContainer.onInit = OnInitAccs;
		accsContainer.onDrag = OnDragAccs;
		accsContainer.onPage = OnPage;
		accsContainer.Init(accsList.Count);

		SetPage(PAGE.CHARACTER);
	}

	public void Hide()
	{
		confirmPopup.gameObject.SetActive(false);
		gameObject.SetActive(false);
		if (onClose != null)
		{
			onClose();
		}
	}

	public CharacterIcon GetCharIcon(int index)
	{
		IconInterface icon = charContainer.GetIcon(index);
		return (icon != null) ? icon.GetComponent<CharacterIcon>() : null;
	}

	public AccessoryIcon GetAcceIcon(int index)
	{
		IconInterface icon = accsContainer.GetIcon(index);
		return (icon != null) ? icon.GetComponent<AccessoryIcon>() : null;
	}

	public PartyDragCharacter GetDragCharacter()
	{
		return dragCharacter;
	}

	public PartyDragAccessory GetDragAccessory()
	{
		return dragAccessory;
	}

	void SetPage(PAGE page)
	{
		this.page = page;
		charPage.SetActive(page == PAGE.CHARACTER);
		accsPage.SetActive(page == PAGE.ACCESSORY);
		UpdateSelect();
		OnPage();
		if (onFinishedShow != null)
		{
			onFinishedShow();
		}
	}

	void OnPage()
	{
		if (page == PAGE.CHARACTER)
		{
			countLabel.text = string.Format("{0}/{1}", charList.Count, maxChar);
			pageLabel.text = string.Format("{0}/{1}", charContainer.currentPage + 1, charContainer.maxPage);
		}
		else
		{
			countLabel.text = string.Format("{0}/{1}", accsList.Count, maxAccessory);
			pageLabel.text = string.Format("{0}/{1}", accsContainer.currentPage + 1, accsContainer.maxPage);
		}
		UpdateMarks();
	}

	void OnInitChar(int index, IconInterface icon)
	{
		icon.GetComponent<CharacterIcon>().Init(charList[index], charAsset);
		SetMark(icon, charList[index].select);
	}

	void OnInitAccs(int index, IconInterface icon)
	{
		icon.GetComponent<AccessoryIcon>().Init(accsList[index], accsAsset);
		SetMark(icon, accsList[index].select);
	}

	void OnDragChar(IconInterface icon)
	{
		CharacterIcon ci = icon.GetComponent<CharacterIcon>();
		if (ci == null || ci.data == null || icon.IsDisable())
		{
			return;
		}
		dragCharacter.iconData = ci.data;
		dragCharacter.BeginDrag(icon.transform.position);
	}

	void OnDragAccs(IconInterface icon)
	{
		AccessoryIcon ai = icon.GetComponent<AccessoryIcon>();
		if (ai == null || ai.data == null || icon.IsDisable())
		{
			return;
		}
		dragAccessory.iconData = ai.data;
		dragAccessory.BeginDrag(icon.transform.position);
	}

	void OnDrop(PartyDropIcon target)
	{
		UpdateSelect();
		if (onSelect != null)
		{
			onSelect();
		}
	}

	void OnRemove(PartyDropIcon target)
	{
		UpdateSelect();
	}

	/// <summary>
	/// Numbers the listed cards with the slot they sit in (0 for none) and redraws the marks and the
	/// accessory page's member info.
	/// </summary>
	void UpdateSelect()
	{
		foreach (var c in charList)
		{
			c.select = 0;
		}
		foreach (var a in accsList)
		{
			a.select = 0;
		}
		for (int i = 0; ; i++)
		{
			PartyDropCharacter target = dragCharacter.GetTarget<PartyDropCharacter>(i);
			if (target == null) break;
			if (target.iconData != null) target.iconData.select = i + 1;
		}
		for (int i = 0; ; i++)
		{
			PartyDropAccessory target = dragAccessory.GetTarget<PartyDropAccessory>(i);
			if (target == null) break;
			if (target.iconData != null) target.iconData.select = i + 1;
		}
		for (int i = 0; i < charaInfos.Count; i++)
		{
			PartyDropCharacter c = dragCharacter.GetTarget<PartyDropCharacter>(i);
			PartyDropAccessory a = dragAccessory.GetTarget<PartyDropAccessory>(i);
			charaInfos[i].Init(c != null ? c.iconData : null, charAsset, a != null ? a.iconData : null);
		}
		UpdateMarks();
	}

	void UpdateMarks()
	{
		IconDragPanelContainer container = (page == PAGE.CHARACTER) ? charContainer : accsContainer;
		for (int i = 0; ; i++)
		{
			IconInterface icon = container.GetIcon(i);
			if (icon == null) break;
			CharacterIcon ci = icon.GetComponent<CharacterIcon>();
			AccessoryIcon ai = icon.GetComponent<AccessoryIcon>();
			if (ci != null && ci.data != null) SetMark(icon, ci.data.select);
			if (ai != null && ai.data != null) SetMark(icon, ai.data.select);
		}
	}

	void SetMark(IconInterface icon, int select)
	{
		if (select > 0)
		{
			icon.SelectMark(select);
		}
		else
		{
			icon.DeselectMark();
		}
	}

	public void OnTapOk()
	{
		if (page == PAGE.CHARACTER)
		{
			SetPage(PAGE.ACCESSORY);
			return;
		}
		confirmPopup.Show(pid, dragCharacter, charAsset, dragAccessory, accsAsset, OnCloseConfirm, null);
		if (onFinishedShow != null)
		{
			onFinishedShow();
		}
	}

	void OnCloseConfirm(object obj)
	{
		// Only the confirmation's "ok" button sets the party; any other close goes back to the select.
		if (obj == null || obj.ToString() != "ok")
		{
			return;
		}
		var chars = new List<CharacterIcon.Data>();
		var accs = new List<AcceEquipData.Accessory>();
		for (int i = 0; ; i++)
		{
			PartyDropCharacter target = dragCharacter.GetTarget<PartyDropCharacter>(i);
			if (target == null) break;
			chars.Add(target.iconData);
		}
		for (int i = 0; ; i++)
		{
			PartyDropAccessory target = dragAccessory.GetTarget<PartyDropAccessory>(i);
			if (target == null) break;
			accs.Add(target.iconData);
		}
		if (onSelectCharacters != null)
		{
			onSelectCharacters(chars, accs);
		}
	}

	/// <summary>
	/// Opens the party loader on the player's parties, to take one's members over.
	/// </summary>
	public void OnTapLoadParty()
	{
		if (partyLoader == null)
		{
			return;
		}
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "party/";
		service.onRecieveResponse += OnReceiveParties;
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	void OnReceiveParties(ProtocolService.ProtocolServiceBase service)
	{
		SceneManager.instance.HideLoading();
		partyLoader.Show(service.responseObject.param, OnClosePartyLoader);
	}

	/// <summary>
	/// The loader closes with the chosen party's index, or an empty string on back. The chosen
	/// party's cards and accessories that are in the lists fill the slots in its order.
	/// </summary>
	void OnClosePartyLoader(object obj)
	{
		if (obj == null || string.IsNullOrEmpty(obj.ToString()) || partyLoader.partyData == null)
		{
			return;
		}
		var chars = partyLoader.partyData.chars;
		for (int i = 0; ; i++)
		{
			PartyDropCharacter ct = dragCharacter.GetTarget<PartyDropCharacter>(i);
			PartyDropAccessory at = dragAccessory.GetTarget<PartyDropAccessory>(i);
			if (ct == null && at == null) break;
			Commons.PartySelector.Data.Char pc = i < chars.Count ? chars[i] : null;
			if (ct != null)
			{
				ct.SetData(pc != null ? charList.Find(c => c.cid == pc.cid) : null);
			}
			if (at != null)
			{
				at.SetData(pc != null ? accsList.Find(a => a.eid == pc.acceEId) : null);
			}
		}
		UpdateSelect();
	}
}
