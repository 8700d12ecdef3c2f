using UnityEngine;

/// <summary>
/// The news (SceneId.Announce) that My Page opens after the login and from its news button, with
/// its unread badge: the server's announcements page ("announce/url/" for TYPE.NONE) in the web
/// view. Closing it marks the news read and lets My Page go on with its popups.
/// </summary>
public class Announce : CommonWebView
{
	private NoticeNumPrefab unreadBadge;

	public new void OnStartScene(object param)
	{
		this.unreadBadge = param as NoticeNumPrefab;
		base.OnStartScene(new CommonWebView.BootParam(CommonWebView.TYPE.NONE));
	}

	public new void OnClickCancel()
	{
		if (this.unreadBadge != null)
		{
			this.unreadBadge.Init(0);
		}
		MonoSingleton<SceneManager>.instance.SendMessageAll("OnCloseAddedScene", GetComponent<SceneRoot>());
		base.OnClickCancel();
	}
}
