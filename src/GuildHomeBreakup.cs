/*
 * Asks to disband the guild and reports the result. Show resets the state, OK sends guild/delete
 * with no parameters, and OnReceiveOk picks the dialog text. Only delstatus 0 sets delFlag, which
 * makes the dialog's OK leave for guild entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildHomeBreakup : MonoBehaviour
{
	[SerializeField]
	private GuildMessageDialog msgDialog;

	private bool delFlag;

	public void Show()
	{
		delFlag = false;
		// Cleared because OnReceiveOk adds a new OK handler per response.
		msgDialog.onOkBtn.Clear();
		base.gameObject.SetActive(true);
	}

	public void OnClickOk()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/delete/";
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
		// Stays -1 when "delstatus" is missing, giving the generic error.
		int delStatus = -1;
		if (param.TryGetValue("delstatus", out value))
		{
			delStatus = int.Parse(value.ToString());
		}
		// A non-zero status shows the same broke-up text as success, but its OK goes straight to
		// guild entry.
		if (status != 0)
		{
			msgDialog.onOkBtn.Add(new EventDelegate(this, "OnClickDialogOkToEntry"));
			msgDialog.Init(Localization.Get("GLD_BREAKUP"), Localization.Get("GLD_BROKE_UP"));
		}
		else
		{
			msgDialog.onOkBtn.Add(new EventDelegate(this, "OnClickDialogOk"));
			bool isLocked = false;
			if (param.TryGetValue("guildlock", out value))
			{
				GuildData.LockStatus lockStatus = new GuildData.LockStatus(value as IDictionary<string, object>);
				if (lockStatus.locked)
				{
					msgDialog.Init(Localization.Get("GLD_BREAKUP"), lockStatus.message);
					isLocked = true;
				}
			}
			if (!isLocked)
			{
				// Codes 1 and 2 and unknown values leave delFlag false, so the OK only closes the
				// dialog.
				switch (delStatus)
				{
				case 0:
					delFlag = true;
					msgDialog.Init(Localization.Get("GLD_BREAKUP"), Localization.Get("GLD_BROKE_UP"));
					break;
				case 1:
					msgDialog.Init(Localization.Get("GLD_BREAKUP"), Localization.Get("GLD_UNAUTHORIZED"));
					break;
				case 2:
					msgDialog.Init(Localization.Get("GLD_BREAKUP"), Localization.Get("GLD_CANT_BREAKUP_REST_MEMBER"));
					break;
				default:
					msgDialog.Init(Localization.Get("GLD_BREAKUP"), Localization.Get("GLD_ERROR"));
					break;
				}
			}
		}
		msgDialog.gameObject.SetActive(true);
		base.gameObject.SetActive(false);
	}

	public void OnClickDialogOk()
	{
		msgDialog.gameObject.SetActive(false);
		if (delFlag)
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry, null);
		}
	}

	public void OnClickDialogOkToEntry()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry, null);
	}

	/// <summary>
	/// Closes without sending anything.
	/// </summary>
	public void OnClickCancel()
	{
		base.gameObject.SetActive(false);
	}
}
