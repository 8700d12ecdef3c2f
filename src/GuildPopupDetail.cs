using UnityEngine;

/// <summary>
/// Detail of one guild of a list: name, level, average level, policy and master. Closing returns to
/// the list it was opened from, or closes the entry popup.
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

	private GuildEntry parent;
	private GuildPopupSearchList list;
	private bool returnToList;

	public void Show(GuildData.SearchList data, GuildEntry parent, GuildPopupSearchList list, bool returnToList)
	{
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
