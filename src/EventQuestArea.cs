/*
 * Runs the event quest area scene. OnStartScene reads the boot parameters, sets the title and help
 * for normal or special quests, and asks the server for the area list. The response builds the
 * quest data, queues the needed asset bundles and starts loading them. OnLoadAsset then shows the
 * background and the start page, and can jump straight to a preselected area and quest. Pages
 * slide between each other: ChangePopup readies the target page off-screen, the page calls back
 * into MovePopup to tween both pages, and a full-screen click mask blocks input until
 * FinishChangePopup.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EventQuestBootParam
{
	public bool isSpecialQuest;
	public int qcidSelected;
	public int qaidSelected;
	public int qidSelected;
}

public class EventQuestArea : MonoBehaviour
{
	[SerializeField]
	GameObject main;
	[SerializeField]
	AssetBundleLoader loader;
	[SerializeField]
	ImageLoader imageLoader;
	[SerializeField]
	UILabel topTitle;
	[SerializeField]
	GameObject unlockItemGroup;
	[SerializeField]
	UITexture bgTexture;
	[SerializeField]
	PopupEventQuestSelect questPopup;
	[SerializeField]
	PopupEventQuestSupportSelect supportPopup;
	[SerializeField]
	PopupEventQuestConfirm decidePartyPopup;
	[SerializeField]
	EventQuestUnlockConfirmPopup unlockConfirmPopup;
	[SerializeField]
	QuestRestartConfirmPopup restartPopup;
	[SerializeField]
	GameObject lockInfo;
	[SerializeField]
	UILabel lockInfoDetail;





	public EventQuestTopPopup startPopup;
	public GameObject popupLayer;

	[SerializeField]
	HelpButton helpButton;
	[SerializeField]
	GameObject allOverClickMask;

	QuestPopup currentPopup;
	QuestData.Loaders loaders;
	QuestData.EventQuestData evQuestData;
	public QuestData.EventArea currentAreaData;//このクエストシーン中に遷移を起こすのに使うので仕方なし
	QuestData.ChapterMaster master;

	EventQuestBootParam bootParam;

	bool isEnableRestart;

	void Awake()
	{
		// Main content stays hidden until OnLoadAsset has the loaded assets to fill it.
		main.gameObject.SetActive (false);
		loaders = new QuestData.Loaders (loader);
		// Every completed loader.Load ends in OnLoadAsset.
		EventDelegate.Set (loader.onLoad, OnLoadAsset);
		// The later pages are hidden in the scene until the screen moves to them.
		questPopup.gameObject.SetActive (false);
		supportPopup.gameObject.SetActive (false);
		decidePartyPopup.gameObject.SetActive (false);
	}

	void OnStartScene(object param)
	{
		currentPopup = startPopup;

		allOverClickMask.SetActive (false);
		// A missing parameter, or one of another type, falls back to defaults: not special and no
		// preselection.
		bootParam = param as EventQuestBootParam;
		if (bootParam == null) {
			bootParam = new EventQuestBootParam ();
		}

		// isSpecialQuest reads bootParam, so bootParam has to be set before this point.
		topTitle.text = Localization.Get (isSpecialQuest ? "EQUEST_SELECT_S_QUEST" : "EQUEST_SELECT_QUEST");
		helpButton.SetId (isSpecialQuest ? HelpButton.HelpId.Elemental : HelpButton.HelpId.Event);
		unlockItemGroup.SetActive (!isSpecialQuest);
		questPopup.Init (isSpecialQuest, loader);

		// フッター参照時にしか描画出来ないため
		MonoSingleton<SceneManager>.instance.GetFooter ().SetActiveButton (Footer.TYPE.QUEST);

		ProtocolService.DefaultService service = new ProtocolService.DefaultService ();
		service.url = "quest/eventarea/";
		service.onRecieveResponse += OnReceiveEvQuestArea;
		service.request.param.Add ("special", isSpecialQuest ? "1" : "0");
		service.isLoading = false;
		
		ProtocolManager.Request (service);
		
		// This loading indicator is hidden again at the end of OnLoadAsset.
		MonoSingleton<SceneManager>.instance.ShowLoading (true);
	}

	public void OnReceiveEvQuestArea(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> dic = service.responseObject.param;
		// The loader is emptied and refilled with the quest master, the background and the confirm
		// page's assets, and only then loaded.
		loader.Clear ();
		loader.Add ("data/master/quest");
		evQuestData = new QuestData.EventQuestData (loaders, imageLoader, dic);
		object obj;
		if (dic.TryGetValue ("isenable_restart", out obj)) {
			// Restart is enabled only when the value is 1. A missing key leaves the earlier value.
			isEnableRestart = int.Parse (obj.ToString()) == 1;
		}

		// Background bundle 2 is for special quests and 1 for normal ones. OnLoadAsset reads from
		// the same path.
		loader.Add (string.Format("quest/evbg/{0}", isSpecialQuest ? 2 : 1));
		
		decidePartyPopup.AddAssets (loader);
		
		loader.Load (true);
	}

	public void OnLoadAsset()
	{
		// The master data has to be set from the loaded bundle before any page is built from
		// evQuestData.
		evQuestData.SetMaster (loader);
		main.gameObject.SetActive (true);

		//ラベル類の初期化
		bgTexture.mainTexture = loader.LoadObject (string.Format ("quest/evbg/{0}", isSpecialQuest ? 2 : 1), "bg") as Texture2D;
		
		startPopup.Init (loader, evQuestData);
		startPopup.Ready ();

		// The support page is placed at the same off-screen offset that page transitions use, and
		// is readied early.
		supportPopup.transform.localPosition = new Vector3 (854, 0);
		supportPopup.gameObject.SetActive (true);
		supportPopup.Ready ();

		// Both the chapter id and the area id must be positive. SetSelected advances to the quest
		// page, and a quest is preselected only if that area exists and the quest id is positive.
		if (0 < bootParam.qcidSelected && 0 < bootParam.qaidSelected) {
			bool hasArea = startPopup.SetSelected (bootParam.qcidSelected, bootParam.qaidSelected);
			if (hasArea && 0 < bootParam.qidSelected) {
				questPopup.SetSelected (bootParam.qidSelected);
			}
		}
		
		MonoSingleton<SceneManager>.instance.HideLoading ();
		restartPopup.Init (isEnableRestart, false);
	}

	public void NextPopup(QuestPopup popup)
	{
		ChangePopup (popup, popup.next, true);
	}

	void ChangePopup(QuestPopup hide, QuestPopup show, bool next)
	{
		// Input is blocked until FinishChangePopup clears the mask.
		allOverClickMask.SetActive (true);
		// The incoming page starts on the side it enters from: the right when moving forward, the
		// left when moving back.
		show.transform.localPosition = new Vector3 (next ? 854 : -854, 0, 0);
		show.nextFlag = next;
		// The page's Ready calls this back with the page to hide, itself and the direction, which
		// starts the slide.
		show.onFinishedInit = MovePopup;
		show.gameObject.SetActive (true);
		show.Ready ();
	}

	public void FinishChangePopup()
	{
		allOverClickMask.SetActive (false);
	}

	void MovePopup(QuestPopup hide, QuestPopup show, bool next)
	{
        // Moving forward, the new page comes in from the right and the old one leaves to the left.
        // Moving back reverses both.
        float showFrom, hideTo;
        if( next )
        {
			showFrom = 854;
			hideTo = -854;
        }
        else
        {
			showFrom = -854;
			hideTo = 854;
        }

		TweenPosition showTween = null;
		if (show != null) {
			showTween = show.gameObject.GetComponent<TweenPosition>();
			showTween.from = new Vector3(showFrom, 0f, 0f);
			showTween.to = new Vector3(0f, 0f, 0f);
			showTween.duration = 0.3f;
			show.gameObject.transform.localPosition = showTween.from;
		}
        if( hide != null )
            {
			TweenPosition hideTween = hide.gameObject.GetComponent<TweenPosition>();
			hideTween.from = new Vector3( 0f, 0f, 0f );
			hideTween.to = new Vector3( hideTo, 0f, 0f );
                hideTween.duration = 0.3f;
                // The delegate is bound by method name with the hidden page as its parameter, and
                // is added as one-shot. The hidden page is deactivated only after its tween ends.
                EventDelegate del = new EventDelegate();
                del.target = this;
                del.methodName = "OnHideFinished";
                del.parameters[0].obj = hide;
                EventDelegate.Add( hideTween.onFinished, del, true );
            // Resetting first makes each tween start from its from position.
            hideTween.ResetToBeginning();
            hideTween.PlayForward();
            }
		
		if (showTween != null) {
			showTween.ResetToBeginning();
			showTween.PlayForward();
		}
        
        // currentPopup changes at once, before the tweens finish.
        currentPopup = show;
    }
    
	public void OnHideFinished(QuestPopup hide){
        hide.gameObject.SetActive ( false );
    }
    
	public void OnReturnQuestTop()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene (SceneId.Quest);
	}

	public void OnClickReturn()
	{
		// Going back from the start page, or with no page open, leaves the scene. Otherwise the
		// scene slides back to the previous page.
		if (currentPopup == null || currentPopup == startPopup) {
			OnReturnQuestTop ();
		} else {
			ChangePopup (currentPopup, currentPopup.prev, false);
		}
	}

	public void OnClickCancel()
	{
		// Hides the page with no transition. With currentPopup null, the next return leaves the
		// scene.
		if (currentPopup != null) {
			currentPopup.gameObject.SetActive (false);
			currentPopup = null;
		}
	}

	public QuestData.EventQuestData GetQuestData()
	{
		return evQuestData;
	}

	public QuestData.EventArea GetAreaData()
	{
		return currentAreaData;
	}


	public bool isSpecialQuest {
		get {
			// False until OnStartScene has set bootParam.
			return bootParam == null ? false : bootParam.isSpecialQuest;
		}
	}

	public QuestData.Loaders GetLoaders()
	{
		return loaders;
	}

	public void ShowUnlockConfirmPopup(EventQuestItem item)
	{
		unlockConfirmPopup.Show (item, evQuestData);
	}

	public void ShowLockInfo(List<string> messages)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder ();
		foreach (string message in messages) {
			sb.AppendLine (message);
		}

		// Drops the last character of the trailing line break so no blank line follows the final
		// message. An empty list gives empty text, but the panel is still shown.
		if (0 < sb.Length) {
			sb.Remove (sb.Length - 1, 1);
		}

		lockInfoDetail.text = sb.ToString ();
		lockInfo.SetActive (true);
	}

	public void HideLockInfo()
	{
		lockInfo.SetActive (false);
	}
}
