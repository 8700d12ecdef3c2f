/*
 * Fills one status label for the guild link field from server data and opens the link field scene
 * on tap. A guild id of 0 means no guild. Otherwise the text depends on the session status and on
 * whether the guild has entered.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyPageLinkField : MonoBehaviour
{
	[SerializeField]
	private UILabel statusLabel;

	private LinkField.TopData topData;

	private bool _inited;

	public bool inited => _inited;

	internal void Init(IDictionary<string, object> data)
	{
		topData = new LinkField.TopData(data);
		if (topData.guildId == 0L)
		{
			statusLabel.text = Localization.Get("MYPG_LF_NO_GUILD");
		}
		else
		{
			// Status codes not listed fall to the default branch and read the same as FINISHED.
			switch (topData.statusCode)
			{
			case LinkField.TopData.STATUS_CODE.ENTRY_ONLY:
				statusLabel.text = Localization.Format("MYPG_LF_ENTRY_FORMAT", topData.isEntried ? Localization.Get("ESHARE_GUILD_SHARE_FINISH") : string.Empty);
				break;
			case LinkField.TopData.STATUS_CODE.BREAK_TIME:
				// During a break, an entered guild sees the next battle time, and others see the
				// entry prompt that is also used while a session runs.
				statusLabel.text = (topData.isEntried ? Localization.Format("MYPG_LF_NEXT_OPEN_FORMAT", topData.absoluteNextBattleTime) : Localization.Get("MYPG_SHINOU_ENTRY"));
				break;
			case LinkField.TopData.STATUS_CODE.IN_SESSION:
				statusLabel.text = Localization.Get(topData.isEntried ? "MYPG_LF_BATTLE" : "MYPG_SHINOU_ENTRY");
				break;
			case LinkField.TopData.STATUS_CODE.FINISHED:
			default:
				statusLabel.text = Localization.Get("MYPG_LF_BATTLE_END");
				break;
			}
		}
		_inited = true;
	}

	public void OnClickEntryButton()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildLinkField, false);
	}
}
