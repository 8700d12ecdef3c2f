using UnityEngine;

/// <summary>
/// Detail of one guild of a list: name, level, average level, policy and master. Its entry button
/// applies to join the guild. Closing returns to the list it was opened from, or closes the entry
/// popup.
/// </summary>
public class GuildPopupDetail : GuildPopup
{
	[SerializeField] private UILabel guildName;
	[SerializeField] private UILabel guildLevel;
	[SerializeField] private UILabel averageLevel;
	[SerializeField] private UILabel policyParam;
	[SerializeField] private UILabel policyBattle;
	[SerializeField] private UILabel policyTension;
	[SerializeField] private UILabel policyChat;
	[SerializeField] private UILabel masterName;
	[SerializeField] private CharacterIconBase masterIcon;
	[SerializeField] private GuildMessageDialog msgDialog;

	private GuildData.SearchList data;
	private GuildEntry parent;
	private GuildPopupSearchList list;
	private bool returnToList;

	public void Show(GuildData.SearchList data, GuildEntry parent, GuildPopupSearchList list, bool returnToList)
	{
		this.data = data;
		this.parent = parent;
		this.list = list;
		this.returnToList = returnToList;
		guildName.text = data.guildName;
		guildLevel.text = data.guildLevel;
		averageLevel.text = data.averageLevel.ToString();
		policyParam.text = data.policy.GetPolicyParamText();
		policyBattle.text = data.policy.GetPolicyBattleText();
		policyTension.text = data.policy.GetPolicyTensText();
		policyChat.text = data.policy.GetPolicyChatText();
		masterName.text = data.guildMaster.userName;
		masterIcon.Init(data.guildMaster, parent.loaders.iconAsset, null);
		gameObject.SetActive(true);
	}

	public void OnClickEntry()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/apply/";
		service.request.param.Add("gid", data.guildId);
		service.onRecieveResponse += OnReceiveEntry;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	/// <summary>
	/// appstatus 0: applied, and the guild leaves the list's rows; any other value, or none, shows
	/// the generic error. OK returns to the list.
	/// </summary>
	public void OnReceiveEntry(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		object value;
		int status = -1;
		if (service.responseObject.param.TryGetValue("appstatus", out value))
		{
			status = int.Parse(value.ToString());
		}
		if (status == 0)
		{
			list.RemoveGuildData(data.guildId);
			list.OnLoadAsset();
			msgDialog.Init(Localization.Get("GLD_FIND_GUILD"), Localization.Get("GLD_APPLIED"));
		}
		else
		{
			msgDialog.Init(Localization.Get("GLD_FIND_GUILD"), Localization.Get("GLD_ERROR"));
		}
		msgDialog.onOkBtn.Clear();
		msgDialog.onOkBtn.Add(new EventDelegate(this, "OnClickDialogOk"));
		msgDialog.gameObject.SetActive(true);
	}

	public void OnClickDialogOk()
	{
		msgDialog.gameObject.SetActive(false);
		OnClickCancel();
	}

	public void OnClickCancel()
	{
		gameObject.SetActive(false);
		if (returnToList && list != null)
		{
			list.gameObject.SetActive(true);
		}
		else
		{
			parent.ClosePopup();
		}
	}
}
