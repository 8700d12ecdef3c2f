/*
 * The confirmation step for special quests, where the player picks a battalion and starts the
 * quest with no support user. The battalion selector is built once, on the first Ready, from the
 * quest's battalions, with the last used one preselected. Done runs the playable check. A quest
 * point shortage opens the recovery scene; otherwise the quest starts, through the opening story
 * if there is one.
 */
using UnityEngine;

public class PopupSpecialQuestConfirm : QuestPopup
{
    public EventQuestArea parent;
    [SerializeField] PartyBnSelector selector;
    [SerializeField] GameObject returnBtn;
    [SerializeField] GameObject noticePopup;

    bool isAlreadyDone = false;

    //----------------------------------------------------------

    public override void Ready()
    {
        if( !isAlreadyDone )
        {
            QuestData.EventQuestData evarea = parent.GetQuestData();
            QuestData.Loaders ld = parent.GetLoaders();

            selector.Init(ld.iconAsset, evarea.battalions, evarea.lastusepgid);

            isAlreadyDone = true;
        }

        // 終了通知
        if (this.onFinishedInit != null)
        {
            this.onFinishedInit(nextFlag ? this.prev : this.next, this, nextFlag);
        }
    }

    /// <summary>
    /// DONEボタンが押された
    /// </summary>
    public void OnClickDone()
    {
        QuestData.EventArea ad = parent.GetAreaData();

        // 開放チェック
        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        {
            service.url = "quest/area/lastcheck/";
            service.request.param.Add("qid", ad.selectedQuest.questId);
            service.onRecieveResponse += OnReceiveQuestPlayableCheck;
            // The service's own loading is off and the overlay is shown by hand;
            // OnReceiveQuestPlayableCheck hides it.
            service.isLoading = false;
            ProtocolManager.Request(service);
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
        }       
    }

    /// <summary>
    /// クエストできるか
    /// </summary>
    public void OnReceiveQuestPlayableCheck(ProtocolService.ProtocolServiceBase service)
    {
        MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);

        var param = service.responseObject.param;

        object shortageQpt;
        // Only the presence of shortage_qpt is checked. Its value is not read, and the whole
        // response is passed to the recovery scene.
        if (param.TryGetValue("shortage_qpt", out shortageQpt))
        {
            QuestAreaRecoveryQuestPointPopup.BootParam bootParam = new QuestAreaRecoveryQuestPointPopup.BootParam();
            bootParam.returnBtn = returnBtn;
            bootParam.questId = parent.GetAreaData().selectedQuest.questId;
            bootParam.data = param;

            MonoSingleton<SceneManager>.instance.AddScene( SceneId.QuestPointRecovery, bootParam );
        }
        else
        {
            GoToQuestPlay();
        }
    }

    /// <summary>
    /// クエスト開始
    /// </summary>
    private void GoToQuestPlay()
    {
        QuestData.EventArea ad = parent.GetAreaData();
        // The battalion is read when the check response arrives, so that is the choice that gets
        // sent.
        PartyBnData.PartyBattalion pbn = selector.GetSelected();

        // クエストプレイシーンに遷移
        QuestData.QuestPlayBootParam param = new QuestData.QuestPlayBootParam();
        param.chapterId = ad.chapterId;
        param.questId = ad.selectedQuest.questId;
        // pgid is a string on the battalion and is parsed here; a value that is not numeric makes
        // int.Parse throw before any scene change.
        param.partyGid = int.Parse( pbn.pgid );
        // The party id and the support user are fixed at 0 and "0" for special quests, and the
        // team is given by partyGid.
        param.partyId = 0;
        param.supportUserId = "0";
        param.qType = QuestData.QUESTTYPE.SPECIAL;

        // 冒頭ストーリーが無い場合
        if (string.IsNullOrEmpty(ad.selectedQuest.openingStory))
        {
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestPlay, param);
        }
        else
        {
            // 冒頭ストーリー見せる
            StoryData.BootParam sbp = new StoryData.BootParam();
            sbp.scenarioName = ad.selectedQuest.openingStory;
            sbp.areaCaption = ad.caption;
            sbp.areaName = ad.name;
            // The story scene is given QuestPlay and this same boot parameter as its next scene.
            sbp.nextSceneId = SceneId.QuestPlay;
            sbp.nextSceneParam = param;
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Story, sbp);
        }
    }

    public void ShowNoticePopup()
    {
        // The notice popup is only shown and hidden here; nothing here sets its content.
        noticePopup.SetActive( true );
    }

    public void HideNoticePopup()
    {
        noticePopup.SetActive( false );
    }
}
