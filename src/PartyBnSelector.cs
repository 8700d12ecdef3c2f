/*
 * Builds the battalion pager. Init creates a PartyBnSelectorItem page and a page toggle for each
 * battalion; in activeOnly mode only battalions with a first-slot character get one. It sizes the
 * paging base and hooks the centring callbacks. When centring lands on a page, OnCenter stores its
 * index as currentIndex, ticks its toggle and refreshes the arrows, and OnFinished then reports
 * the index and data through onChange. Item edit and name taps go to the owner's callbacks.
 * GetSelected and GetCurrent index items by currentIndex, so they need it in range.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PartyBnSelector : MonoBehaviour
{
    #region CALLBACK

    public delegate void OnTapEditCallback(PartyBnData.PartyBattalion battalion, PartyData.Party party);

    public OnTapEditCallback onTapEdit;

    public delegate void OnTapNameCallback(PartyBnData.PartyBattalion battalion);

    public OnTapNameCallback onTapName;

    public delegate void OnChangePartyCallback(int index, PartyBnData.PartyBattalion battalion);

    public OnChangePartyCallback onChange;

    #endregion

    #region Serialize

    [SerializeField]
    UIScrollView scrollView;                //スクロールビュー

    [SerializeField]
    UIScrollBar scrollBar;

    [SerializeField]
    UICenterOnChild centerOnChild;          //中央にあわせる奴

    [SerializeField]
    UIGrid battalionGrid;                   //部隊切り替えページのグリッド

    [SerializeField]
    GameObject battalionPrefab;             //部隊切り替えページのプレハブ

    [SerializeField]
    UIGrid pagingGrid;                      //ページングの奴

    [SerializeField]
    ArrowButton prevArrow;                  //前のインジケータ「＜」

    [SerializeField]
    ArrowButton nextArrow;                  //次のインジケータ

    [SerializeField]
    GameObject pageToggleObject;            //ページングの丸ボタンのプレハブ

    [SerializeField]
    UISprite pagingBase;            //ページング土台のサイズ

    /// <summary>
    /// When true, pages are made only for battalions with a character in some party's first slot,
    /// and every edit control is disabled.
    /// </summary>
    [SerializeField]
    public bool activeOnly = false;

    #endregion

    #region Members

    int currentIndex = 0;                   //現在選択中の部隊番号
    int numActivePage = 0;                  //アクティブ（不明／空はカウント外）なページを設定
    List<PartyBnSelectorItem> items = new List<PartyBnSelectorItem>();      //部隊セレクターのアイテムを保持しておく
    List<UIToggle> pageToggles = new List<UIToggle>();                      //下ページングのToggleを保持しておく

    /// <summary>
    /// Init overwrites this with battalions.Count.
    /// </summary>
    [SerializeField]
    public int numPage = 3;

    #endregion

    #region Functions

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(CharacterIconAsset iconAsset, List<PartyBnData.PartyBattalion> battalions, int lastUsePgid = 1)
    {
        // パーティ最終選択データ
        var editPgidIndex = -1;
        // パーティ部隊新規登録データの初期化
        this.items.Clear();
        // Only the lists are cleared; currentIndex keeps its value from before.
        this.pageToggles.Clear();

        numPage = battalions.Count;

        if (activeOnly)   // アクティブフラグ
        {
            numActivePage = 0;
            foreach (var p in battalions)
            {
                if (numActivePage >= numPage)
                {
                    break;
                }
                var existParty = false;
                foreach (var pp in p.party.parties)
                {
                    // A battalion gets a page when any party's first character has a cid other
                    // than "0". numActivePage counts non-empty battalions separately, so the two
                    // counts can differ.
                    if (pp.chars[0].cid != "0")
                    {
                        existParty = true;
                        break;
                    }
                }
                if (existParty)
                {
                    SetItem(iconAsset, p);
                }
                if (!p.is_empty)
                {
                    numActivePage++;
                }

                // On a pgid match, the index of the most recently added page (items.Count - 1) is
                // recorded.
                if (lastUsePgid == int.Parse(p.pgid))
                    editPgidIndex = this.items.Count() - 1;
            }
        }
        else
        {
            numActivePage = numPage;
            for (var i = 0; i < numPage; i++)
            {
                // Every battalion gets a page and counts as active.
                SetItem(iconAsset, (i < battalions.Count ? battalions[i] : null));
            }
        }

        // BG設定
        this.pagingBase.width = (int)(pagingGrid.cellWidth * numPage + 64);

        centerOnChild.onCenter = OnCenter;
        centerOnChild.onFinished = OnFinished;

        // グリッドの配置
        this.battalionGrid.Reposition();
        // グリッドの配置
        this.pagingGrid.Reposition();

        //　編成完了直後に部隊画面に戻ってきた場合の対応
        if (editPgidIndex > -1)
        {
            // currentIndex is set before the grid repositions; OnReposition then scrolls to it
            // once and unhooks itself.
            this.currentIndex = editPgidIndex;
            this.battalionGrid.onReposition += this.OnReposition;
            this.scrollView.UpdatePosition();
        }

        // 入替, 編集, 名称入力ボタン
        ChangeEnableOfEditButtons(!activeOnly);
    }

    void OnReposition()
    {
        this.battalionGrid.onReposition -= this.OnReposition;
        if (this.numActivePage > 1)
        {
            // Maps the index onto 0..1. Example: 4 active pages and currentIndex 2 give 1/3*2 ≈
            // 0.667. With one page or none, the value is currentIndex itself.
            this.scrollBar.value = (1f / (this.numActivePage - 1) * this.currentIndex);
        }
        else
        {
            this.scrollBar.value = 1 * this.currentIndex;
        }

        this.scrollView.UpdatePosition();
    }

    /// <summary>
    /// 個別で登録
    /// </summary>
    void SetItem(CharacterIconAsset iconAsset, PartyBnData.PartyBattalion data)
    {
        GameObject go = NGUITools.AddChild(battalionGrid.gameObject, battalionPrefab);
        // Pages are named Battalion1, Battalion2, and so on. Toggles are named 0, 1, and so on, so
        // OnTapPageToggle can parse a toggle's name as its item index.
        go.name = "Battalion" + (items.Count + 1).ToString();
        var item = go.GetComponent<PartyBnSelectorItem>();
        item.Init(iconAsset, data);
        item.onTapEdit = OnTapEdit;
        item.onTapName = OnTapName;
        // index equals the item's position in items, which OnCenter relies on.
        item.index = this.items.Count;
        this.items.Add(item);
        go = NGUITools.AddChild(pagingGrid.gameObject, pageToggleObject);
        go.name = this.pageToggles.Count.ToString();
        var toggle = go.GetComponent<UIToggle>();
        this.pageToggles.Add(toggle);
    }

    /// <summary>
    /// 再構築
    /// </summary>
    /// <param name="iconAsset"></param>
    /// <returns></returns>
    public PartyBnData.PartyBattalion UpdateBattalion(CharacterIconAsset iconAsset, PartyBnData partyData)
    {
        PartyBnData.PartyBattalion battalion = null;
        PartyBnSelectorItem item = null;

        for (var i = 0; i < partyData.bnParties.Count; i++)
        {
            if (partyData.bnParties[i].updated)
            {
                battalion = partyData.bnParties[i];
                battalion.UpdateEmpty();
                // Keeps the last updated battalion and the page at the same position; these line
                // up only while pages were made one per battalion in order, as in non-activeOnly
                // Init.
                item = (i < items.Count ? items[i] : null);
            }
        }
        if (battalion != null && item != null)
        {
            item.Init(iconAsset, battalion);
        }

        return battalion;
    }

    /// <summary>
    /// カレントのアイテムを取得
    /// </summary>
    /// <returns></returns>
    public PartyBnSelectorItem GetCurrent()
    {
        return items[currentIndex];
    }

    public List<PartyBnSelectorItem> GetItems()
    {
        return items;
    }

    /// <summary>
    /// ＜＞の表示切り替え
    /// </summary>
    void UpdateArrow()
    {
        // The arrows hide at the first and last page.
        prevArrow.SetActive(currentIndex > 0);
        nextArrow.SetActive(currentIndex < items.Count - 1);
    }
    #endregion

    #region User Event

    public void OnTapPrev()
    {
        var index = currentIndex - 1;
        if (0 <= index)
        {
            centerOnChild.CenterOn(items[index].gameObject.transform); //次へ移動
        }
    }

    public void OnTapNext()
    {
        var index = currentIndex + 1;
        if (index < items.Count)
        {
            centerOnChild.CenterOn(items[index].gameObject.transform); //次へ移動
        }
    }

    public void OnTapPageToggle(GameObject obj)
    {
        // The toggle's name is its index, as set in SetItem.
        var index = int.Parse(obj.name);
        centerOnChild.CenterOn(items[index].gameObject.transform);
    }

    #endregion

    #region Callback

    void OnTapEdit(PartyBnData.PartyBattalion battalion, PartyData.Party party)
    {
        if (onTapEdit != null)
        {
            onTapEdit(battalion, party);
        }
    }

    void OnTapName(PartyBnData.PartyBattalion battalion)
    {
        if (onTapName != null)
        {
            onTapName(battalion);
        }
    }

    void OnCenter(GameObject obj)
    {
        // Centred objects without a PartyBnSelectorItem leave currentIndex unchanged but still
        // refresh the arrows.
        PartyBnSelectorItem item = obj.GetComponent<PartyBnSelectorItem>();
        if (item != null)
        {
            this.currentIndex = item.index;
            // pageToggles and items share indices, so this ticks the toggle of the centred page.
            this.pageToggles[this.currentIndex].value = true;
        }
        UpdateArrow();
    }

    void OnFinished()
    {
        if (onChange != null)
        {
            // Passes the page's data, which is null for a page built without a battalion.
            onChange(currentIndex, items[currentIndex].GetData());
        }
    }

    void ChangeEnableOfEditButtons(bool state)
    {
        foreach (PartyBnSelectorItem item in items)
        {
            item.ChangeEnableOfEditButtons(state);
        }
    }

    public PartyBnData.PartyBattalion GetSelected()
    {
        return items[currentIndex].GetData();
    }
    #endregion
}
