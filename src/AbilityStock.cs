/*
 * Shows a character's ability list so the player can pick one, then saves a changed pick to the
 * server. OnStartScene requests the character detail for the cid in the Param. OnReceiveCharDetail
 * fills the item views and remembers which ability was already selected. OnTapAbility moves the
 * highlight, and OnTapDone sends the new slot only if it differs from that remembered one. The
 * parsed result is passed to the caller's onUpdate after the scene is removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityStock : MonoBehaviour
{
	/// <summary>
	/// Receives the skills parsed from the "pskills" array of the save response; the list is empty
	/// if that key is missing.
	/// </summary>
	public delegate void OnUpdateCallback(List<CharacterDetailData.Skill> abilities);
	public class Param
	{
		public OnUpdateCallback onUpdate;
		public string cid = string.Empty;
		public Param(string cid, OnUpdateCallback onUpdate)
		{
			this.cid      = cid;
			this.onUpdate = onUpdate;
		}
	}

	[SerializeField]
	private GameObject selectedView;
	[SerializeField]
	private CharacterDetailAbilitySelectItem selectedItem;
	[SerializeField]
	private UISprite selectedAttr;
	[SerializeField]
	private UILabel selectedDesc;
	[SerializeField]
	private List<CharacterDetailAbilitySelectItem> items = new List<CharacterDetailAbilitySelectItem>();

	[SerializeField]
	private GameObject main;

	/// <summary>
	/// Must be a Param, because OnStartScene and OnTapDone read its cid right away.
	/// </summary>
	private Param bootParam = null;
	private CharacterDetailData.Detail detailData;
	/// <summary>
	/// Holds the ability that was selected when the detail loaded. Tapping does not change it, so
	/// OnTapDone compares the current highlight against it.
	/// </summary>
	private CharacterDetailData.Skill selected = null;

	private void Awake()
	{
		// Stays hidden until OnReceiveCharDetail has data to show.
		main.SetActive(false);
	}

	public void OnStartScene(object param)
	{
		this.bootParam = param as Param;

		var service = new ProtocolService.DefaultService();
		service.url             = "card/carddetail/";
		service.onRecieveResponse
			+= OnReceiveCharDetail;
		service.request.param.Add("uid", "0");
		service.request.param.Add("cid", bootParam.cid);
		service.isLoading       = false;
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		ProtocolManager.Request(service);
	}

	private void OnReceiveCharDetail(ProtocolService.ProtocolServiceBase service)
	{
		SceneManager.instance.HideLoading();

		var response = service.responseObject.param;

		this.detailData = new CharacterDetailData.Detail(response);
		main.SetActive(true);

		this.selected = null;
		for(int i = 0; i < this.items.Count; i++)
		{
			var item = this.items[i];
			// With 6 item views and 4 abilities, views 0 to 3 are bound and tappable, and views 4
			// and 5 are cleared with null.
			if(i < this.detailData.abilities.Count)
			{
				item.onTap = OnTapAbility;
				item.Init(this.detailData.abilities[i]);
				// If more than one item reports Selected, the last one wins.
				if(item.Selected)
				{
					this.selected = item.Data;
				}
			}
			else
			{
				item.Init(null);
			}
		}
		// ベース能力は編成状態を変えない為、ここではリストには表示しない

		SetSelected(this.selected);
	}

	public void Hide()
	{
		SceneManager.instance.RemoveScene(SceneId.AbilityStock);
	}

	public void OnTapDone()
	{
		// With no selection at load time, Done only closes the scene and sends nothing.
		if(this.selected == null)
		{
			Hide();
			return;
		}

		CharacterDetailData.Skill data = null;
		foreach(var item in this.items)
		{
			if(item.Selected)
			{
				data = item.Data;
				break;
			}
		}

		// An unchanged slot needs no request, so the scene just closes.
		if(data == null || data.slot == this.selected.slot)
		{
			Hide();
			return;
		}

		{
			var service = new ProtocolService.DefaultService();
			service.url             = "card/pskillset/";
			service.onRecieveResponse
				+= OnReceiveResponse;
			List<int> slot_list = new List<int>{ data.slot };
			service.request.param.Add("cid", bootParam.cid);
			service.request.param.Add("slot_list", slot_list);
			service.isLoading       = false;
			ProtocolManager.Request(service);
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}
	}

	/// <summary>
	/// アビリティ取得
	/// </summary>
	/// <param name="service"></param>
	void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		var response = service.responseObject.param;
		
		var abilitys = new List<CharacterDetailData.Skill>();
		object data;
		if(response.TryGetValue("pskills", out data)) 
		{
			foreach(var ability in data as object[])
			{
				abilitys.Add(new CharacterDetailData.Skill(ability as IDictionary<string, object>));
			}
		}

		// The scene is removed before onUpdate runs, so the callback sees the closed state.
		SceneManager.instance.HideLoading();
		Hide();
		if(bootParam.onUpdate != null)
			bootParam.onUpdate(abilitys);
	}

	public void OnTapCancel()
	{
		Hide();
	}

	private void OnTapAbility(CharacterDetailAbilitySelectItem target)
	{
		if(target == null)
			return;

		// Clearing every item first keeps the selection exclusive.
		foreach(var item in items)
		{
			item.Selected = false;
		}
		target.Selected = true;

		SetSelected(target.Data);
	}

	private void SetSelected(CharacterDetailData.Skill data)
	{
		// A null skill hides the detail panel instead of showing stale text.
		if(data == null)
		{
			selectedView.SetActive(false);
			return;
		}
		selectedView.SetActive(true);
		selectedItem.Init(data);
		selectedAttr.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(data.master.attr);
		selectedDesc.text       = data.master.info;
	}
}
