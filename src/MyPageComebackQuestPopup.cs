/*
 * Popup that shows a banner for a returning-player quest and offers a jump to that quest. Init
 * stores the quest ids and a close delay and registers the banner bundle. Show starts the delay,
 * during which the close button does nothing, and then either fills the texture or hides at once
 * when Init has not run since the last close.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyPageComebackQuestPopup : UIPopup
{
	private const string assetName = "common/notice/comeback_quest";

	[SerializeField]
	private UITexture texture;

	private int qcid;

	private int qaid;

	private float close_waittime;

	private bool isEnableClose;

	private bool isInited;

	private AssetBundleLoader loader;

	internal void Init(AssetBundleLoader loader, IDictionary<string, object> data)
	{
		this.loader = loader;
		loader.Add("common/notice/comeback_quest");
		object value;
		if (data.TryGetValue("qcid", out value))
		{
			qcid = int.Parse(value.ToString());
		}
		if (data.TryGetValue("qaid", out value))
		{
			qaid = int.Parse(value.ToString());
		}
		if (data.TryGetValue("c_wait", out value))
		{
			close_waittime = float.Parse(value.ToString());
		}
		isInited = true;
	}

	public override void Show(Callback callback)
	{
		isEnableClose = false;
		if (close_waittime > 0f)
		{
			// Invoke calls the method by name after the delay in seconds. A zero or negative delay
			// enables closing immediately.
			Invoke("finishCloseWaittime", close_waittime);
		}
		else
		{
			finishCloseWaittime();
		}
		base.Show(callback);
		// Hiding right after base.Show closes a popup that was opened without fresh data.
		if (!isInited)
		{
			Hide(base.gameObject);
		}
		else
		{
			texture.mainTexture = (loader.LoadObject("common/notice/comeback_quest", "comeback_quest.png") as Texture);
		}
	}

	private void finishCloseWaittime()
	{
		isEnableClose = true;
	}

	protected override void OnPopupFinished()
	{
		base.OnPopupFinished();
		// Clearing the flag means each Show needs its own Init first.
		isInited = false;
	}

	public void OnClickGotoQuest()
	{
		SceneManager instance = MonoSingleton<SceneManager>.instance;
		SceneId sceneId = SceneId.EventQuest;
		EventQuestBootParam obj = new EventQuestBootParam
		{
			isSpecialQuest = false,
			qcidSelected = qcid,
			qaidSelected = qaid
		};
		// Passes both stored ids so the quest screen opens on that quest. Ids that were never sent
		// stay 0.
		instance.ChangeScene(sceneId, obj);
	}

	public void OnClickClose()
	{
		if (isEnableClose)
		{
			Hide(base.gameObject);
		}
	}
}
