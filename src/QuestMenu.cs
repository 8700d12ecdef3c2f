/*
 * Drives the in-quest menu panel. It fills the chapter and area labels, shows either a plain
 * header or an event banner depending on quest type, totals the items carried so far by rarity,
 * and offers retirement through a confirmation popup that sends a retire request. OnLoadAssets
 * must run before Show, because Show and the popup read the loaders and play data it stores.
 */
using UnityEngine;
using System.Linq;

// nguiオブジェクト配置段階で、ボタンのOnClick設定すること。地味にめんどい。

public class QuestMenu : MonoBehaviour
{
    
    public QuestPlay parent;

    [SerializeField]
    GameObject noBanner;
    [SerializeField]
    UILabel chapterNoName;
    [SerializeField]
    UILabel chapterCaption;
    [SerializeField]
    UILabel chapterTitle;
    [SerializeField]
    UILabel areaTitle;

    [SerializeField]
    EventQuestBannerPrefab banner;

    [SerializeField]
    QuestSelectItem questDetail; 

    public UILabel rare1;
    public UILabel rare2;
    public UILabel rare3;
    public UILabel rare4;

    public GameObject prefabBuff;
    public UIGrid containerBuff;

    /// <summary>
    /// Serializable so the popup and its labels are assigned in the inspector as one nested field;
    /// the rarity labels are filled by the enclosing menu's Show, not by this class.
    /// </summary>
    [System.Serializable]
    class RetireConfirm
    {
        [SerializeField]
        GameObject popup;
        public UILabel rare1;
        public UILabel rare2;
        public UILabel rare3;
        public UILabel rare4;
        public UILabel retireDesc;
        
        public void Show( bool isSpecial )
        {            
            // The message joins a line break with one of two localized reasons: special quests get
            // the can't-retry-today text, and the others get the no-return-points text.
            retireDesc.text = Localization.Format( "QST_RETIRE_CONFIRM_FORMAT", System.Environment.NewLine, Localization.Get( isSpecial ? "QST_CANT_RETRY_TODAY" : "QST_NO_RETURN_PT" ) );
            popup.SetActive( true );
        }
        public void Hide()
        {
            popup.SetActive( false );
        }
    }
    [SerializeField] 
    RetireConfirm retireConfirmPopup;
    QuestData.Loaders loaders;
    QuestData.Play playData;

    public void OnLoadAssets( QuestData.Loaders loaders, QuestData.Play playData )
    {
        // The detail view receives this menu's Hide and Show as callbacks, so it can switch the
        // menu off and back on.
        questDetail.Init( playData.questDetail, Hide, Show, true );
        this.loaders = loaders;
        this.playData = playData;
    }

    public void Show()
    {
        // Chapter and area labels come from the parent's play data, while the banner choice below
        // uses the play data stored by OnLoadAssets.
        chapterNoName.text = parent.playData.chapterCName;
        chapterCaption.text = parent.playData.chapterCaption;
        chapterTitle.text = parent.playData.chapterTitle;
        areaTitle.text = parent.playData.areaName;

        // クエストの種類によるバナー表示の切り替え
        if (playData.qType == QuestData.QUESTTYPE.NORMAL)
        {
            noBanner.SetActive(true);
            banner.gameObject.SetActive(false);
        }
        else
        {
            // イベントor復刻の場合
            noBanner.SetActive(false);
            banner.gameObject.SetActive(true);
            banner.Show(loaders.loader, playData.chapterId, playData.areaId);
        }

        // 探索中の持ち帰りアイテムのレアリティごとの集計画面の初期化
        if (parent.dropList != null)
        {
            // Sums num per rarity into both the menu label and the popup label. For example, drops
            // of rarity 2 with num 3 and 1 give "4", and a rarity with no drops shows "0". When
            // dropList is null, the labels keep their previous text.
            retireConfirmPopup.rare1.text = rare1.text = parent.dropList.Where(i => i.rare == 1).Sum(i => i.num).ToString();
            retireConfirmPopup.rare2.text = rare2.text = parent.dropList.Where(i => i.rare == 2).Sum(i => i.num).ToString();
            retireConfirmPopup.rare3.text = rare3.text = parent.dropList.Where(i => i.rare == 3).Sum(i => i.num).ToString();
            retireConfirmPopup.rare4.text = rare4.text = parent.dropList.Where(i => i.rare == 4).Sum(i => i.num).ToString();
        }

        NGUITools.SetActive(gameObject, true);            
    }
    public void Hide()
    {
        NGUITools.SetActive(gameObject, false);            
    }

    public void Ready()
    { 
    }

    public void OnTapRetireConfirm()
    {
        retireConfirmPopup.Show(playData.isSpecial);
    }

    public void OnTapRetireConfirmCancel()
    {
        retireConfirmPopup.Hide();
    }

    public void OnRetire()
    {
        // The request shows a loading indicator and, once a response arrives, hands control to the
        // parent's OnRetire.
        ProtocolManager.Request( new ProtocolService.DefaultService
        {
            url = "quest/play/retire/",
            onRecieveResponse = response => parent.OnRetire(),
            isLoading = true
        } );
    }

    public void UpdateQuestInfo( QuestData.QuestInfo info )
    {
        // 同時に開催されているクエストに付与されているBuffを更新

        // Buffの再取得
        foreach( QuestBuffItem item in containerBuff.GetComponentsInChildren<QuestBuffItem>(true) )          
        {
            // Passing true also collects inactive buff items, so every old entry is destroyed
            // before the list is rebuilt.
            NGUITools.Destroy( item.gameObject );
        }

        foreach( long buff in info.buff )
        {
            // Zero entries are skipped, so only nonzero buff ids get an item.
            if ( buff != 0 )
            {
                QuestBuffItem item =
                    NGUITools.AddChild( containerBuff.gameObject, prefabBuff ).GetComponent<QuestBuffItem>();
                item.SetBuff( buff );
            }
        }

        // Asks the grid to lay out the new children on its next update.
        containerBuff.repositionNow = true;
    }

}
