/*
 * The quest list step of the event flow. It lists the area's quests, shows the stamp clear rate
 * and event points, and moves on once a quest is chosen. Init picks the next popup (the special or
 * the event one), so it must run before Ready reports completion. Choosing a quest, by tap or by
 * SetSelected, stores it as the area's selected quest and asks the parent for the next popup. A
 * locked quest with terms shows those terms instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupEventQuestSelect : QuestPopup
{
    public EventQuestArea parent;

    [SerializeField] QuestPopup nextWhenEvent;
    [SerializeField] QuestPopup nextWhenSpecial;
    [SerializeField] EventQuestItem banner;
    [SerializeField] GameObject stampStatusGroup;
    [SerializeField] UISprite stampClearRateGauge;
    [SerializeField] UILabel stampClearRate;
    [SerializeField] UIScrollView scrollView;
    [SerializeField] GameObject listPrefab;
    [SerializeField] UIScrollBar slider;
    [SerializeField] GameObject eventInfo;
    [SerializeField] UILabel eventPoint;

    int stamp_clear_num;
    int stamp_num;

    List<QuestData.Quest> contents = new List<QuestData.Quest>();
    AssetBundleLoader loader;

    public void Init(bool isSpecial, AssetBundleLoader loader)
    {
        next = isSpecial ? this.nextWhenSpecial : this.nextWhenEvent;
        this.loader = loader;
    }

    public override void Ready()
    {
        QuestData.EventArea eveArea = parent.GetAreaData();

        // ステータス
        stamp_clear_num = 0;
        // Both counters are zeroed here because CreateUserList only adds to them; otherwise a
        // second Ready would double the totals.
        stamp_num = 0;
        CreateUserList(eveArea);
        InsertIntoScrollView(eveArea);

        // The stamp status is hidden for special quests.
        stampStatusGroup.SetActive( !parent.isSpecialQuest );

        // The rate is the share of cleared stamps among all stamps in the area, and 0 when there
        // are none. For example, 3 of 12 gives 0.25, a gauge width of 67 (270 * 0.25 = 67.5,
        // truncated) and "25%".
        float rate = stamp_num != 0 ? (1.0f * stamp_clear_num) / stamp_num : 0.0f;
        stampClearRateGauge.width = (int)(270 * rate);
        stampClearRate.text = string.Format("{0}%", (int)(rate * 100));

        //バナー
        banner.Init(loader, eveArea);
        banner.onTap = this.OnTapBanner;

        // 終了通知
        if (onFinishedInit != null)
        {
            onFinishedInit(nextFlag ? prev : next, this, nextFlag);
        }
    }

    public void SetSelected(int qid)
    {
        QuestData.EventArea eve = parent.GetAreaData();
        // Without area data or quests, the call does nothing. An id that matches no quest leaves
        // the selection as it was and stays on this popup.
        if(eve == null || eve.quests == null )
        {
            return;
        }

        foreach(QuestData.Quest q in eve.quests)
        {
            if( q.questId == qid )
            {
                eve.selectedQuest = q;
                parent.NextPopup( this );
                // Only the first quest with that id is used.
                break;
            }
        }
    }

    private void OnTapBanner( EventQuestItem item )
    {
        if( !string.IsNullOrEmpty( item.area.announceUrl ) )
        {
            AnnounceWebView.BootParam ap = new AnnounceWebView.BootParam();
            ap.url = item.area.announceUrl;
            MonoSingleton<SceneManager>.instance.AddScene( SceneId.AnnounceWebView, ap );
        }
    }

    void CreateUserList(QuestData.EventArea area)
    {
        contents.Clear();

        foreach (QuestData.Quest user in area.quests)
        {
            contents.Add(user);

            stamp_num += user.stamp.Count;
            foreach (QuestData.Stamp stmp in user.stamp)
            {
                if (stmp.clear)
                {
                    stamp_clear_num++;
                }
            }
        }
    }

    void InsertIntoScrollView(QuestData.EventArea area)
    {
        UIScrollContent content = scrollView.GetComponent<UIScrollContent>();

        content.ResetAll();
        scrollView.restrictWithinPanel = true;

        content.onInitializeItem = OnInitializeItem;
        content.minIndex = 0;
        content.maxIndex = area.quests.Count - 1;

        // At most seven rows are built, with indexes 0 to 6; other entries are filled through
        // OnInitializeItem, up to maxIndex.
        for (int i = 0, imax = Mathf.Min(contents.Count, 7); i < imax; ++i)
        {
            GameObject obj = NGUITools.AddChild(scrollView.gameObject, listPrefab);
            OnInitializeItem(obj, 0, i);
        }
        content.SortBasedOnScrollMovement();
        scrollView.ResetPosition();
        slider.value = 0.0f;

        // イベント情報
        if (area.eventInfo != null && area.eventInfo.enable)
        {
            // The points are shown with thousands separators, for example 12345 as "12,345pt".
            eventPoint.text = string.Format( "{0:#,0}pt", area.eventInfo.point );
            eventInfo.SetActive(true);
        }
        else
        {
            eventInfo.SetActive(false);
        }
    }

    public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
    {
        QuestData.Quest data = contents[realIdx];
        QuestSelectItem item = obj.GetComponent<QuestSelectItem>();
        // The two callbacks given to the row hide and show this popup.
        item.Init(data, () => { gameObject.SetActive(false); } ,() => { gameObject.SetActive(true); });
        // Unlocked quests get the select handler and long tap. A locked quest with terms gets the
        // lock info handlers, and a locked quest with no terms gets no handler here.
        if (data.status != QuestData.Quest.STATUS.LOCK )
        {
            item.onClick = this.OnSelectQuest;
            item.GetComponent<Commons.LongTap>().enabled = true;
        }
        else if( data.terms.Count > 0 )
        {
            item.onClickLock = this.OnClickLock;
            item.onClickOther = this.OnCloseLockInfo;
        }
    }

    public void OnClickLock(QuestSelectItem item)
    {
        parent.ShowLockInfo(item.Data.terms);
    }

    public void OnCloseLockInfo(QuestSelectItem item)
    {
        parent.HideLockInfo();
    }

    public void OnSelectQuest(QuestSelectItem item)
    {
        QuestData.EventArea eveArea = parent.GetAreaData();
        eveArea.selectedQuest = item.Data;

        parent.NextPopup(this);
    }
}
