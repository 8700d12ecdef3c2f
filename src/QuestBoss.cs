/*
 * Drives a quest boss battle scene. OnStartScene either requests play data from the server or, on
 * a retry, rebuilds it from the boot parameter, and both paths end by loading the quest master
 * bundle. OnLoadAsset then applies the chapter master and starts, continues or finishes the
 * battle, with a pre-boss story able to delay the load. When the battle ends, OnBattleFinished may
 * reload for another retry; otherwise EndQuestEvent chooses a post-boss story, the result scene,
 * another boss request or a return to quest selection. In tutorial mode, a guide overlays the
 * battle and steps through enemy actions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestBoss : MonoBehaviour
{
	[SerializeField] private GameObject main;
	[SerializeField] private AssetBundleLoader loader;
    
    public BattleLoader battleLoader;
	[SerializeField] private TutorialGuide tutorialGuide;

	private QuestData.QuestBossBootParam	bootParam;
	private QuestData.PlayBoss				playData;
	private QuestData.PlayClear				clearData;

	private bool isRetry;

    private BattleAnimation battleAnimation;

	void Awake()
    {
		this.main.gameObject.SetActive(false);
		// OnLoadAsset runs each time this loader finishes, on first entry and on every retry
		// reload.
		EventDelegate.Set(this.loader.onLoad, OnLoadAsset);
	}

	void OnStartScene(object  param)
	{
		this.bootParam = param as QuestData.QuestBossBootParam;
		// Without a boot parameter, a fixed default is built so the scene can still request play.
		if(this.bootParam == null)
		{
			this.bootParam = new QuestData.QuestBossBootParam();
			this.bootParam.chapterId		= 1;
			this.bootParam.questId			= 1;
			this.bootParam.partyId			= 1;
			this.bootParam.supportUserId	= "1";
			this.bootParam.cids = new List<string>() { "160404000000005", "160404800000000", "160404700000000", "160404600000000", "160404500000000" };
		}

		// A retry skips the server: playData is built from the boot parameter and the master
		// bundle is loaded right away.
		if(this.bootParam.retryInfo != null)
		{
			this.loader.Clear();
			this.loader.Add("data/master/quest");
			this.loader.Load();

			this.playData = new QuestData.PlayBoss(this.bootParam);
		}
		else
		{
			ProtocolService.DefaultService request = new ProtocolService.DefaultService();
			// The tutorial endpoint takes only the quest id, while the normal one also sends
			// chapter, party, support user and cids.
			if (MonoSingleton<ProtocolManager>.instance.isTutorial)
			{
				request.url	= "tutorial/quest/play/boss/";
				request.request.param.Add("qid", this.bootParam.questId);
			}
			else
			{
				request.url	= "quest/play/boss/";
				request.request.param.Add("qcid", this.bootParam.chapterId);
				request.request.param.Add("qid", this.bootParam.questId);
				request.request.param.Add("pid", this.bootParam.partyId);
				request.request.param.Add("uid", this.bootParam.supportUserId);
				request.request.param.Add("cids", this.bootParam.cids);
			}
			request.onRecieveResponse += OnReceiveQuestExecute;
			request.isLoading = false;
			ProtocolManager.Request(request);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}
	}

	public void OnReceiveQuestExecute(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string,object> response = service.responseObject.param;

		// The loader is reset and queued again on every response, which lets NextBoss reuse this
		// handler for the following boss.
		this.loader.Clear();
		this.loader.Add("data/master/quest");

		if (MonoSingleton<ProtocolManager>.instance.isTutorial)
		{
			object  tutorialObj;
			if(response.TryGetValue("tutorial", out tutorialObj))
				this.tutorialGuide.LoadCharScenario(tutorialObj as IDictionary<string,object>);
			tutorialGuide.AddAssets(loader);
		}

		this.playData = new QuestData.PlayBoss(this.loader, response);

		// With a pre-boss story, loading waits until the story scene calls OnFinishedPreStory;
		// otherwise it starts at once.
		if(!string.IsNullOrEmpty(this.playData.pre_bossStory))
		{
			StoryData.BootParam boot = new StoryData.BootParam();
			boot.scenarioName	= this.playData.pre_bossStory;
			boot.chapterCName	= this.playData.chapterCName;
			boot.chapterCaption	= this.playData.chapterCaption;
			boot.chapterTitle	= this.playData.chapterTitle;
			boot.areaCaption	= this.playData.areaCaption;
			boot.areaName		= this.playData.areaName;
			boot.onFinished 	= this.OnFinishedPreStory;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Story, boot);
		}
		else
		{
			this.loader.Load();
		}
	}

	public void OnFinishedPreStory()
	{
		this.loader.Load();
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Story);
	}

	public void OnLoadAsset()
	{
		// isRetry is set only by OnBattleFinished. In that case the master is not read again and
		// the battle simply finishes.
		if(!this.isRetry)
		{
			string chapterName = string.Format("chapter{0}.json", this.playData.chapterId);
			TextAsset dat = this.loader.LoadObject("data/master/quest", chapterName) as TextAsset;
			QuestData.ChapterMaster master = new QuestData.ChapterMaster(dat);
			this.playData.SetMaster(master);

			if(this.bootParam.retryInfo != null)
			{
				// A retry status other than RETRY continues the battle, automatically when the
				// status is AUTO. A RETRY status goes straight to finishing.
				if(this.bootParam.retryInfo.retrystatus != QuestData.RETRYTYPE.RETRY)
				{
					this.battleLoader.autoSkip = this.bootParam.autoSkip;
					this.battleLoader.BattleContinue(	new BattleData.BattleDirection(new Dictionary<string,object>()), 
														0,0,
														true,
														this.bootParam.retryInfo.retrystatus == QuestData.RETRYTYPE.AUTO);
				}
				else
				{
					this.main.gameObject.SetActive(true);
					MonoSingleton<SceneManager>.instance.HideSpineLoading();
					MonoSingleton<SceneManager>.instance.HideLoading();
					this.BattleFinished();
				}
			}
			else
			{
				this.main.gameObject.SetActive(true);
				MonoSingleton<SceneManager>.instance.HideLoading();
				this.StartQuestBossBattle();
			}
		}
		else
		{
			this.isRetry = false;
			this.main.gameObject.SetActive(true);
			MonoSingleton<SceneManager>.instance.HideSpineLoading();
			MonoSingleton<SceneManager>.instance.HideLoading();
			this.BattleFinished();
		}
	}

	private void StartQuestBossBattle()
	{
		if (MonoSingleton<ProtocolManager>.instance.isTutorial)
		{
			this.tutorialGuide.OnLoadAssets(this.loader);
			this.tutorialGuide.gameObject.SetActive(true);

			// In the tutorial, action ends pass through ActionFinishedHook, and controls stay
			// hidden until TutorialNavi reveals them.
			this.battleLoader.actionFinishedHook = ActionFinishedHook;
			this.battleLoader.hideControl = true;
		}

		this.battleLoader.autoSkip	= this.bootParam.autoSkip;
		this.battleLoader.BattleStart(	this.playData.battleData, 
										0,0,
										this.playData.next == QuestData.RESULTTYPE.LOSE_RETRY,
										false,
										false);
	}


	void ActionFinishedHook(BattleAnimation anim)
	{
		var action = anim.curret_action;
		// Player actions finish at once. Enemy actions are held, with the animation kept for
		// TutorialNavi to release later.
		if (!action.is_player)
		{
			battleAnimation = anim;

			TutorialNavi();
		}
        else
        {
            anim.OnActionFinish();
        }
	}

    void TutorialNavi()
	{
        // Step 0 plays a character line and calls back into this method when done. Step 1 removes
        // the guide, releases the held action and shows controls. Any other value ends the chain.
        switch (this.tutorialGuide.NextStep())
        {
            case 0:
                this.tutorialGuide.CharNavigate(this.tutorialGuide.GetCharScenario(0), TutorialNavi);
                break;

            case 1:
                this.tutorialGuide.HideNaviChar();
                this.tutorialGuide.SetMask(false);

                this.battleAnimation.CancelActionFinishedHook();
                this.battleAnimation.OnActionFinish();

                this.battleAnimation.ShowControl();
                break;

            default:
                return;
        }
	}


	public void OnBattleFinished(QuestRetryParam param)
	{
		// Retry data updates playData and is then consumed. If the next result is NONE and no
		// clear data is held, the loader reloads with isRetry set, so OnLoadAsset finishes the
		// battle again.
		if(param != null && param.retry != null)
		{
			this.playData.RetryUpdate(param.retry);
			param.retry = null;

			if(this.playData.next == QuestData.RESULTTYPE.NONE)
			{
				if(this.clearData == null) // クリア情報を受信するまでリトライを可能にする ※ＩＤ汚染対策
				{
					this.isRetry = true;
					MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
					this.loader.Load();
					return;
				}
			}
		}

		this.BattleFinished();
	}

	private void BattleFinished()
	{
		this.EndQuestEvent();
	}

	public void EndQuestEvent()
	{
		// A post-boss story runs first whatever next is, and OnFinishedStory then shows the
		// result.
		if(!string.IsNullOrEmpty(this.playData.bossStory))
		{
			StoryData.BootParam boot = new StoryData.BootParam();
			boot.scenarioName	= this.playData.bossStory;
			boot.chapterCName	= this.playData.chapterCName;
			boot.chapterCaption	= this.playData.chapterCaption;
			boot.chapterTitle	= this.playData.chapterTitle;
			boot.areaCaption	= this.playData.areaCaption;
			boot.areaName		= this.playData.areaName;
			boot.onFinished 	= this.OnFinishedStory;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Story, boot);
		}
		else if(this.playData.next == QuestData.RESULTTYPE.NONE)
		{
			this.ShowResult();
		}
		else if(this.playData.next == QuestData.RESULTTYPE.LOSE_CLEAR)
		{
			// Special quests that end in LOSE_CLEAR skip the result screen.
			if(this.bootParam.qType != QuestData.QUESTTYPE.SPECIAL)
				this.ShowResult();
			else
				this.OnFinishedResult();
			}
		else if(this.playData.next == QuestData.RESULTTYPE.BOSS)
		{
			// Cleared so that, after the next boss's response loads, OnLoadAsset starts a fresh
			// battle instead of taking the retry branch.
			this.bootParam.retryInfo = null;
			this.NextBoss();
		}
		else
		{
			this.OnFinishedResult();
		}
	}

	public void OnFinishedStory()
	{
		this.ShowResult();
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Story);
	}

	public void ShowResult()
	{
		if (MonoSingleton<ProtocolManager>.instance.isTutorial)
		{
			// In the tutorial, the result scene is skipped and every scene is told that the
			// tutorial scene has finished.
			MonoSingleton<SceneManager>.instance.SendMessageAll("OnFinishedTutorialScene", this);
			return;
		}
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestResult, this.ResultBootParam());
	}

	public QuestData.QuestResultBootParam ResultBootParam()
	{
		QuestData.QuestResultBootParam result = 
        new QuestData.QuestResultBootParam(this.bootParam)
        {
            bossData = this.playData
        };

		return result;
	}

	public void OnFinishedResult()
	{
		// Event and special quests return to event selection with the matching flag; any other
		// type returns to the chapter's area map.
		switch(this.bootParam.qType)
		{
		case QuestData.QUESTTYPE.EVENT:
			EventQuestBootParam boot = new EventQuestBootParam();
			boot.isSpecialQuest = false;
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, boot);
			break;
		case QuestData.QUESTTYPE.SPECIAL:
			EventQuestBootParam boot2 = new EventQuestBootParam();
			boot2.isSpecialQuest = true;
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, boot2);
			break;
		default:
			QuestData.QuestAreaBootParam areaBoot = new QuestData.QuestAreaBootParam(this.bootParam.chapterId);
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestArea, areaBoot);
			break;
		}
	}

	public void NextBoss()
	{
		// Sends the same request as the non-tutorial path of OnStartScene, and
		// OnReceiveQuestExecute handles the response.
		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "quest/play/boss/";
		request.request.param.Add("qcid", this.bootParam.chapterId);
		request.request.param.Add("qid", this.bootParam.questId);
		request.request.param.Add("pid", this.bootParam.partyId);
		request.request.param.Add("uid", this.bootParam.supportUserId);
		request.request.param.Add("cids", this.bootParam.cids);
		request.onRecieveResponse += OnReceiveQuestExecute;
		request.isLoading = false;
		ProtocolManager.Request(request);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}
}
