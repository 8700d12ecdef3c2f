/*
 * Approves or denies one guild applicant and reports the server's answer. InitAndShow fills the
 * member info and stats and remembers the parent member list. OK and Cancel both send
 * guild/approval, with ctrl_flg 1 or 0, and OnReceiveOk picks the dialog text and the OK action.
 * After the answer this panel hides and the dialog shows; its OK returns to the parent list or,
 * after a non-zero status, goes to guild entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildHomeApprovalConfirm : MonoBehaviour
{
	[SerializeField]
	private Guild.GuildMemberUserInfo memberInfo;

	[SerializeField]
	private UILabel favHp;

	[SerializeField]
	private UILabel favAtk;

	[SerializeField]
	private UILabel favDef;

	[SerializeField]
	private UILabel favSpd;

	[SerializeField]
	private GuildMessageDialog msgDialog;

	public string userId;

	public int ctrlFlag;

	private GuildHomeMemberList parent;

	public void InitAndShow(GuildHomeMemberList parent, CharacterIconAsset asset, GuildData.GuildMember data)
	{
		this.parent = parent;
		// Clearing first keeps one OK handler per response, since OnReceiveOk adds another each
		// time. A null member leaves the panel hidden.
		msgDialog.onOkBtn.Clear();
		if (data != null)
		{
			memberInfo.Init(asset, data);
			userId = data.uid;
			ctrlFlag = 0;
			favHp.text = data.hp.ToString();
			favAtk.text = data.atk.ToString();
			favDef.text = data.def.ToString();
			favSpd.text = data.spd.ToString();
			base.gameObject.SetActive(true);
		}
	}

	public void OnClickOk()
	{
		ctrlFlag = 1;
		RequestApproval();
	}

	public void OnClickCancel()
	{
		// Cancel still sends a request, with ctrl_flg 0, as a denial; OnClickClose only closes.
		ctrlFlag = 0;
		RequestApproval();
	}

	public void RequestApproval()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/approval/";
		service.request.param.Add("uid", userId);
		service.request.param.Add("ctrl_flg", ctrlFlag);
		service.onRecieveResponse += OnReceiveOk;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveOk(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		IDictionary<string, object> param = service.responseObject.param;
		object value;
		int status = 0;
		if (param.TryGetValue("status", out value))
		{
			status = int.Parse(value.ToString());
		}
		// Stays -1 when "appstatus" is missing, which falls through to the generic error text.
		int appStatus = -1;
		if (param.TryGetValue("appstatus", out value))
		{
			appStatus = int.Parse(value.ToString());
		}
		if (status != 0)
		{
			msgDialog.onOkBtn.Add(new EventDelegate(this, "OnClickDialogOkToEntry"));
			msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_IS_DROPPED"));
		}
		else
		{
			msgDialog.onOkBtn.Add(new EventDelegate(this, "OnClickDialogOk"));
			// A locked guild shows the lock message and skips the appStatus texts.
			bool isLocked = false;
			if (param.TryGetValue("guildlock", out value))
			{
				GuildData.LockStatus lockStatus = new GuildData.LockStatus(value as IDictionary<string, object>);
				if (lockStatus.locked)
				{
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), lockStatus.message);
					isLocked = true;
				}
			}
			if (!isLocked)
			{
				switch (appStatus)
				{
				// Codes 0, 2, 3, 4 and 6 drop the applicant from the parent list; codes 1 and 5
				// keep the applicant listed.
				case 0:
					parent.RemoveMemberData(userId);
					// ctrlFlag tells approval from denial: after OK (1) the applicant is reported
					// as joined, and after Cancel (0) as denied.
					if (0 < ctrlFlag)
					{
						msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), memberInfo.Name + Localization.Get("GLD_MEMBER_JOINED"));
					}
					else
					{
						msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), memberInfo.Name + Localization.Get("GLD_MEMBER_DENY"));
					}
					break;
				case 1:
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_UNAUTHORIZED"));
					break;
				case 2:
					parent.RemoveMemberData(userId);
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_APPLY_CANCELD"));
					break;
				case 3:
					parent.RemoveMemberData(userId);
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_BELONG_ALREADY"));
					break;
				case 4:
					parent.RemoveMemberData(userId);
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_BELONG_ALREADY_OTHER"));
					break;
				case 5:
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_CANT_APPROVAL_MEMBER_MAX"));
					break;
				case 6:
					parent.RemoveMemberData(userId);
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_USER_NOT_FOUND"));
					break;
				default:
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"), Localization.Get("GLD_ERROR"));
					break;
				}
			}
		}
		// Every path reaches this, so the dialog always replaces this panel.
		msgDialog.gameObject.SetActive(true);
		base.gameObject.SetActive(false);
	}

	public void OnClickDialogOk()
	{
		msgDialog.gameObject.SetActive(false);
		parent.gameObject.SetActive(true);
	}

	public void OnClickDialogOkToEntry()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry, null);
	}

	/// <summary>
	/// Closes without any request and shows the parent list again.
	/// </summary>
	public void OnClickClose()
	{
		base.gameObject.SetActive(false);
		parent.gameObject.SetActive(true);
	}
}
