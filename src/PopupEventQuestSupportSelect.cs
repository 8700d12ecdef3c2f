/*
 * The support user step of the event flow: it lists the support users from the quest data and
 * moves on when one is picked. The list is built once, on the first Ready, and later Ready calls
 * only report completion. Selecting a user stores it as the area's selected user and asks the
 * parent for the next popup. The detail button opens that user's profile.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupEventQuestSupportSelect : QuestPopup
{
    public EventQuestArea parent;

    public GameObject userPrefab;
    public UIScrollView scrollView;

    public List<QuestData.SupportUser> contents = new List<QuestData.SupportUser>();

    bool isFinishedSetting = false;

    public override void Ready()
    {
        if( !isFinishedSetting )
        {
            QuestData.EventQuestData evarea = parent.GetQuestData();
            CreateUserList(evarea);
            InsertIntoScrollView(evarea);

            isFinishedSetting = true;
        }

        // 終了通知
        if (onFinishedInit != null)
        {
            onFinishedInit(nextFlag ? prev : next, this, nextFlag);
        }
    }

    void CreateUserList(QuestData.EventQuestData evarea)
    {
        contents.Clear();

        foreach (QuestData.SupportUser user in evarea.users)
        {
            contents.Add(user);
        }
    }

    void InsertIntoScrollView(QuestData.EventQuestData evarea)
    {
        UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
        content.ResetAll();
        scrollView.restrictWithinPanel = true;

        content.onInitializeItem = OnInitializeItem;
        content.minIndex = 0;
        content.maxIndex = evarea.users.Count - 1;

        // At most seven rows are created here; the scroll content asks for other indexes, up to
        // maxIndex, through OnInitializeItem.
        for (int i = 0, imax = Mathf.Min(contents.Count, 7); i < imax; ++i)
        {
            GameObject obj = NGUITools.AddChild(scrollView.gameObject, userPrefab);
            OnInitializeItem(obj, 0, i);
        }
        content.SortBasedOnScrollMovement();
        scrollView.ResetPosition();
    }

    public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
    {
        QuestSupportUser user = obj.GetComponent<QuestSupportUser>();

        QuestData.Loaders loaders = parent.GetLoaders();
        user.Init(loaders.iconAsset, contents[realIdx]);

        // The handlers are bound by method name with the row as the argument, so renaming OnSelect
        // or OnDetail breaks them without a compile error.
        EventDelegate dlg = new EventDelegate();
        dlg.target = this;
        dlg.methodName = "OnSelect";
        dlg.parameters[0].obj = user;
        EventDelegate.Add(user.onSelect, dlg);

        dlg = new EventDelegate();
        dlg.target = this;
        dlg.methodName = "OnDetail";
        dlg.parameters[0].obj = user;
        EventDelegate.Add(user.onDetail, dlg);
    }

    void OnSelect(QuestSupportUser user)
    {
        QuestData.EventArea eveArea = parent.GetAreaData();
        eveArea.selectedUser = user.data;

        parent.NextPopup(this);
    }

    void OnDetail(QuestSupportUser user)
    {
        // キャラクター詳細を開く
        MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, user.data.uid);
    }

    void OnSelected()
    {
        parent.NextPopup(this);
    }
}
