using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of the guild's members, or (type other than 0) of its applicants. Tapping a member
/// opens the member's profile; tapping an applicant opens the approval popup in place of the list.
/// </summary>
public class GuildHomeMemberList : MonoBehaviour
{
	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UIGrid grid;

	/// <summary>
	/// Row prefab: a Guild.GuildMemberUserInfo with a LongTap.
	/// </summary>
	[SerializeField]
	private GameObject memberPrefab;

	[SerializeField]
	private GuildHomeApprovalConfirm approvalConfirm;

	private BonusData.Loaders loaders;

	private int type;

	private List<GuildData.GuildMember> members = new List<GuildData.GuildMember>();

	private List<Guild.GuildMemberUserInfo> rows = new List<Guild.GuildMemberUserInfo>();

	public void Init(BonusData.Loaders loaders, GuildData.GuildHomeData homeData, int type)
	{
		this.loaders = loaders;
		this.type = type;
		members = new List<GuildData.GuildMember>(homeData.guildMembers);
		gameObject.SetActive(true);
		UpdateList();
	}

	private void UpdateList()
	{
		NGUITools.DestroyChildren(grid.transform);
		rows.Clear();
		foreach (GuildData.GuildMember member in members)
		{
			Guild.GuildMemberUserInfo row = NGUITools.AddChild(grid.gameObject, memberPrefab).GetComponent<Guild.GuildMemberUserInfo>();
			row.Init(loaders.iconAsset, member);
			EventDelegate onTap = new EventDelegate(this, "OnClickMember");
			onTap.parameters[0].obj = row;
			row.GetComponent<Commons.LongTap>().onTap.Add(onTap);
			rows.Add(row);
		}
		grid.Reposition();
		scrollView.ResetPosition();
	}

	public void OnClickMember(Guild.GuildMemberUserInfo row)
	{
		GuildData.GuildMember member = members[rows.IndexOf(row)];
		if (type == 0)
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, member.uid);
		}
		else
		{
			gameObject.SetActive(false);
			approvalConfirm.InitAndShow(this, loaders.iconAsset, member);
		}
	}

	/// <summary>
	/// Drops the user whose request was settled and rebuilds the rows.
	/// </summary>
	public void RemoveMemberData(string uid)
	{
		members.RemoveAll(m => m.uid == uid);
		UpdateList();
	}
}
