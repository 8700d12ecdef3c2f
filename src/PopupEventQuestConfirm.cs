/*
 * The confirmation step of the event quest flow, where the player picks a party, sees the chosen
 * support user and starts the quest. AddAssets turns the quest's parties into party selector data
 * and queues their assets. Ready, which OnEnable calls if it has not yet run, finishes the
 * selector with the loaded assets. Done asks the server whether the quest can be played. A quest
 * point shortage opens the recovery scene; otherwise the quest starts, through its opening story
 * if it has one.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupEventQuestConfirm : QuestPopup
{
    public EventQuestArea parent;

    [SerializeField] Commons.PartySelector partySelector;
    [SerializeField] PartyEditSkillPanel skillPanel;
    [SerializeField] QuestSupportUser support;
    [SerializeField] GameObject returnBtn;

    bool ready = false;
    Commons.PartySelector.Data psData;
    
    /// <summary>
    /// Add assets
    /// </summary>
    public void AddAssets(AssetBundleLoader loader)
    {
        //
        // パーティセレクタに渡すデータを作る
        //
        int lpid = parent.GetQuestData().lastusepid;
        // select ends as the position of the party whose pid matches the last used party. It stays
        // 0 when none matches, so the selector opens on the first party.
        int select = 0;
        List<ColosseumData.Party> clist = new List<ColosseumData.Party>();
        foreach(QuestData.Party p in parent.GetQuestData().parties )
        {
            // Each quest party is copied field by field into the colosseum party type that the
            // selector data is built from. Characters are copied the same way, with acceAwake
            // going into acce_awake.
            ColosseumData.Party np = new ColosseumData.Party();
            np.pid = p.pid;
            np.name = p.name;
            np.bpt = p.bpt;
            foreach( QuestData.Char c in p.chars )
            {
                ColosseumData.Char nc = new ColosseumData.Char();
                nc.mid = c.mid;
                nc.cid = c.cid;
                nc.attr = c.attr;
                nc.rare = c.rare;
                nc.awake = c.awake;
                nc.flock = c.flock;
                nc.price = c.price;
                nc.select = c.select;
                nc.disable = c.disable;
                nc.skillid = c.skillid;
                nc.party = c.party;
                nc.sortDispParam = c.sortDispParam;
                nc.level = c.level;
                nc.hp =  c.hp;
                nc.atk = c.atk;
                nc.def = c.def;
                nc.agi = c.agi;
                nc.pskills = c.pskills;
                nc.skills = c.skills;
                nc.acce = c.acce;
                nc.acce_awake = c.acceAwake;
                np.chars.Add(nc);
            }
            // clist.Count is read before the Add, so it is the index this party gets; for example,
            // the third party gets index 2.
            if ( np.pid == lpid ) select = clist.Count;
            clist.Add(np);
        }
        psData = ColosseumData.PartySelectorData.Create( clist );

        //
        // パーティセレクタのアセット用意
        //
        partySelector.AddAssets(loader, psData, select);
		// Skill, accessory and character taps from the selector go to the handlers below.
		partySelector.onTapCharSkills = OnTapCharSkills;
		partySelector.onTapAccessary = OnTapAccessory;
		partySelector.onTapCharacter = OnTapCharacter;

        skillPanel.onClose = this.OnCloseSkillPanel;
    }

    public override void Ready()
    {
        QuestData.EventQuestData qd = parent.GetQuestData();
        QuestData.EventArea ad = parent.GetAreaData();
        QuestData.Quest quest = ad.selectedQuest;

        QuestData.Loaders loaders = parent.GetLoaders();

        // psData is built in AddAssets, so AddAssets must have run before this.
        partySelector.OnLoadAssets(loaders.loader, psData);

        support.Init(loaders.iconAsset, ad.selectedUser);

        // Setting ready stops OnEnable from calling Ready again when the popup is shown a second
        // time.
        ready = true;

        if (onFinishedInit != null)
        {
            onFinishedInit(nextFlag ? prev : next, this, nextFlag);
        }
    }

    void OnEnable()
    {
        if (!ready)
        {
            Ready();
        }
    }

    private void OnTapCharSkills(bool isdown, Commons.PartySelector.Data.Char data)
    {
		// Pressing shows the panel with the character's abilities and skills; releasing hides it.
		if (isdown) {
			skillPanel.Show (data.abilis, data.skills);
		} else {
			skillPanel.Hide();
		}
    }

    private void OnCloseSkillPanel()
    {
        partySelector.ResetSkillsSelected();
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
        // Only the presence of shortage_qpt is checked. The whole response goes to the recovery
        // scene along with the quest id and the return button.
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

        // クエストプレイシーンに遷移
        QuestData.QuestPlayBootParam param = new QuestData.QuestPlayBootParam();
        param.chapterId = ad.chapterId;
        param.questId = ad.selectedQuest.questId;
        // The party is read from the selector when the check response arrives, not when Done was
        // pressed.
        param.partyId = partySelector.GetCurrentPartyData().pid;
        param.supportUserId = ad.selectedUser.uid;
        param.qType = QuestData.QUESTTYPE.EVENT;

        // 冒頭ストーリーが無い場合
        if (string.IsNullOrEmpty(ad.selectedQuest.openingStory))
        {
            // Without an opening story (null or empty), the quest starts directly.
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

    /// <summary>
    /// 装備アイコンを押した
    /// </summary>
    private void OnTapAccessory(int mid, string eid, int pid, int pos)
    {
        // An empty eid or the string "0" opens nothing; any other id opens the accessory detail
        // scene.
        if (!string.IsNullOrEmpty(eid) && eid != "0")
        {
            AcceDetail.BootParam bootParam = new AcceDetail.BootParam();
            bootParam.eid = eid;

            MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, bootParam);
        }
    }

    /// <summary>
    /// キャラアイコン押した
    /// </summary>
    private void OnTapCharacter(int mid, string cid)
    {
        // Same rule as for accessories: an empty cid or "0" opens nothing.
        if (!string.IsNullOrEmpty(cid) && cid != "0")
        {
			var bp = new CharacterDetailData.BootParam();
			bp.mid = mid;
			bp.cid = cid;
			MonoSingleton<SceneManager>.instance.AddScene( SceneId.CharacterDetail,  bp);
		}
	}

    /// <summary>
	/// キャラクターのアビリティ構成が変更された（キャラ詳細で）
	/// </summary>
	public void OnChangeCharacterAbility(object obj)
	{
		var detail = obj as CharacterDetailData.Detail;
		// Objects that are not a character detail are ignored.
		if (detail != null)
		{
			partySelector.ChangeCharacterAbility( detail );
		}
	}

}
