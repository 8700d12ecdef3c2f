/*
 * Runs a popup flow for restoring quest points with an item or with coins. OnStartScene reads the
 * coin price and the item list from the boot data, queues each item's illustration, and shows the
 * first panel once the loader finishes. From the item list, a coin entry goes straight to
 * confirmation while other items first show a detail panel. Confirming sends a recovery request
 * whose response fills the result panel. Five nested panels share show and hide logic through
 * PopupBase, the confirm and result panels read the static coin_price, and the caller's return
 * button stays hidden until the popup closes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestAreaRecoveryQuestPointPopup : MonoBehaviour
{
    public class BootParam
    {
        public GameObject returnBtn;
        public int questId;
        public IDictionary<string, object> data;
    }


    [SerializeField] private AssetBundleLoader loader = null;

    [SerializeField] private PopupBase initial = null;
    [SerializeField] private SelectItem selectItem = null;
    [SerializeField] private ItemDetail itemDetail = null;
    [SerializeField] private ConfirmToUse confirmToUse = null;
    [SerializeField] private Result result = null;

    private ItemListData.Loaders loaders = null;
    private ItemListData.Item selected = null;

    /// <summary>
    /// Static so the nested panel classes can read it. If the boot data has no price, it keeps
    /// whatever value an earlier popup set.
    /// </summary>
    private static int coin_price = 0;

    private BootParam bootParam = null;
    private GameObject parentReturnBtn;

    void Awake()
    {
        this.loaders = new ItemListData.Loaders(this.loader);
    }

    void OnStartScene(object param)
    {
        this.bootParam = param as BootParam;
        // The parameter must be a BootParam carrying a return button. The button is hidden here
        // and turned back on in OnClickClose.
        this.parentReturnBtn = this.bootParam.returnBtn;
        this.parentReturnBtn.SetActive(false);

        var data = this.bootParam.data;

        this.initial.Hide();
        this.selectItem.Hide();
        this.itemDetail.Hide();
        this.confirmToUse.Hide();
        this.result.Hide();

        this.loaders = new ItemListData.Loaders(this.loader);
        this.selectItem.loaders = this.loaders;
        this.selectItem.onSelectItem = this.OnClickItem;

        object obj;
        if (data.TryGetValue("coin_price", out obj))
        {
            coin_price = int.Parse(obj.ToString());
        }

        // Cleared first so that reopening the popup does not keep items from an earlier run. When
        // the item key is missing, the list holds only the full-recovery entry inserted below.
        this.selectItem.items.Clear();
        if (data.TryGetValue("qpt_recovery_items", out obj))
        {
            var items = new List<ItemListData.Item>();
            foreach (var one in obj as object[])
            {
                items.Add(new ItemListData.Item(this.loaders, one as IDictionary<string, object>));
            }

            foreach (var item in items)
            {
                this.selectItem.items.Add(item);
                // Queues each item's illustration bundle under its mid cast to int. ItemDetail
                // later reads N.png from that same path.
                this.loader.Add("item_illust/" + (int)item.mid);
            }
        }

        // 全回復はリストの一番最初に固定で入れる
        this.selectItem.items.Insert(0, new ItemListData.Item(this.loaders, null){ name = Localization.Format("QST_PT_RECOVER_ALL_FORMAT", coin_price) } );

        this.loaders.loader.onLoad.Clear();
        EventDelegate.Set(this.loaders.loader.onLoad, OnLoadItemAsset);
        // OnLoadItemAsset opens the first panel only after every queued illustration has loaded.
        this.loaders.loader.Load();
    }

    public void OnLoadItemAsset()
    {
        this.initial.Show();

        this.gameObject.SetActive(true);

        this.selectItem.Init();
    }

    public void OnClickToGoItemList()
    {
        this.selectItem.Init();
        this.initial.Hide();
        this.confirmToUse.Hide();
        this.result.Hide();
        this.selectItem.Show();
    }

    public void OnClickItem(ItemListData.Item item)
    {
        this.selected = item;
        if (this.selected.is_coin)
        {
            this.OnClickToGoConfirm();
        }
        else
        {
            this.selectItem.Hide();
            this.itemDetail.Init(this.loaders, this.selected);
            this.itemDetail.Show();
        }
    }

    public void OnClickShop()
    {
        MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Shop);
    }

    public void OnClickToGoConfirm()
    {
        this.selectItem.Hide();
        this.itemDetail.Hide();
        this.result.Hide();
        this.confirmToUse.Init(this.loaders, this.selected);
        this.confirmToUse.Show();
    }


    public void OnClickUseItem()
    {
        // When the selection can't be used, nothing is sent. For coins, the shop popup's reload
        // callback refreshes the coin count, rechecks it against coin_price and redraws the
        // confirmation. For items, an alert is shown instead.
        if (!this.selected.is_enable)
        {
            // ０以下だったら、ショップポップアップを開く
            if (this.selected.is_coin)
            {
                MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show(string.Empty);
                MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onReloadStone = () => { this.selected.num = MonoSingleton<DataManager>.instance.playerData.coin; this.selected.is_enable = this.selected.num >= coin_price; this.confirmToUse.Init(this.loaders, this.selected); };
            }
            else { 
                Alert.cautionDesc = Localization.Get("QST_NOT_ENOUGH_ITEM");
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
            }
            return;
        }

        var request = new ProtocolService.DefaultService();
        request.url = "quest/area/recovery/";
        request.request.param.Add("mid", this.selected.mid);
        // Coins consume the whole price and an item consumes one, e.g. with coin_price 50 a coin
        // recovery sends consume_num 50.
        request.request.param.Add("consume_num", this.selected.is_coin ? coin_price : 1);
        request.request.param.Add("qid", this.bootParam.questId);
        request.onRecieveResponse += OnReceiveUseItem;
        // The request's own loading display is turned off and the connect spinner is shown here
        // instead; OnReceiveUseItem hides it.
        request.isLoading = false;
        ProtocolManager.Request(request);
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
    }

    public void OnReceiveUseItem(ProtocolService.ProtocolServiceBase service)
    {
        MonoSingleton<SceneManager>.instance.HideLoading();
        var response = service.responseObject.param;

        // 使用可能かどうか
        var is_enable = false;

        object obj;
        var remain = 0;
        // If a key is missing, is_enable stays false and remain stays 0, so the result panel then
        // shows its no-remaining state.
        if (response.TryGetValue("is_enable", out obj))
        {
            is_enable = int.Parse(obj.ToString()) == 1; 
        }
        if (response.TryGetValue("remains", out obj))
        {
            remain = int.Parse(obj.ToString()); 
        }
   
        // The result panel is filled before selected.num is updated below, so its before count is
        // the count prior to use.
        result.Init(this.selected, is_enable, remain); 

        // When the response carries mid, the entry is marked usable and its count is refreshed
        // from the player's coins or from remains. The list is then rebuilt, and SelectItem.Init
        // drops non-coin entries whose count fell to zero.
        if (response.TryGetValue("mid", out obj))
        {
            var mid = long.Parse(obj.ToString());
            this.selected.is_enable = true;
            this.selected.num = this.selected.is_coin ? MonoSingleton<DataManager>.instance.playerData.coin : remain;
            this.selectItem.Init();
        }

        this.confirmToUse.Hide();
        // Any status other than 1 shows an already-full alert and closes the popup. Without a
        // status key, nothing further is shown once the confirm panel hides.
        if (response.TryGetValue("status", out obj))
        {
            // recovery_flag=1のとき 回復成功したとき

            var recovery_flag = int.Parse(obj.ToString());
            if (recovery_flag == 1)
            {
                result.Show();
            }
            else
            {
                Alert.cautionDesc = Localization.Get("QST_PT_MAX_ALREADY");
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
                this.OnClickClose();
            }
        }
    }

    public void OnClickClose()
    {
        this.parentReturnBtn.SetActive(true);
        MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.QuestPointRecovery);
    }

    /// <summary>
    /// Each panel is a required basePopup plus an optional baseContent, and the two are always
    /// toggled together.
    /// </summary>
    [System.Serializable]
    private class PopupBase
    {
        [SerializeField] protected GameObject basePopup;
        [SerializeField] protected GameObject baseContent;

        public void Show()
        {
            this.basePopup.SetActive(true);

            if (this.baseContent != null)
                this.baseContent.SetActive(true);
        }

        public void Hide()
        {
            this.basePopup.SetActive(false);
            if (this.baseContent != null)
                this.baseContent.SetActive(false);
        }
    }

    /// <summary>
    /// あらかじめアイテム取得アセットをすべてロードしておいて、インスタンス生成
    /// </summary>
    [System.Serializable]
    private class SelectItem : PopupBase
    {
        [SerializeField] private UIScrollView scrollView;
        [SerializeField] private GameObject itemListPrefab;
        [SerializeField] private UILabel numLabel;
        [SerializeField] private GameObject shopGroup;

        public List<ItemListData.Item> items = new List<ItemListData.Item>();

        // アイテムを選択した時
        public delegate void OnSelectItem(ItemListData.Item item);
        public OnSelectItem onSelectItem = null;

        public ItemListData.Loaders loaders;

        /// <summary>
        /// Builds the list off-screen: the panel is moved right by 640 and shown so its rows can be
        /// created and laid out, then hidden and moved back. Callers that need the list visible
        /// call Show afterwards.
        /// </summary>
        public void Init()
        {
            this.basePopup.transform.localPosition = new Vector3(640.0f, 0.0f);
            Show();

            // Keeps coin entries and items with a count above zero. The filtered list replaces the
            // shared one, so later calls see the reduced list too.
            this.items = this.items.Where(i => i.num > 0 || i.is_coin).ToList();

            var content = this.scrollView.GetComponent<UIScrollContent>();
            content.onInitializeItem = this.OnInitializeItem;
            content.minIndex = 0;
            // An empty list gives a maxIndex of -1. Every row is created here with realIdx set to
            // its position and wrapIdx set to 0.
            content.maxIndex = this.items.Count - 1;
            content.ClearAll();

            for (int i = 0; i < this.items.Count; i++)
            {
                var obj = NGUITools.AddChild(this.scrollView.gameObject, this.itemListPrefab);
                this.OnInitializeItem(obj, 0, i);
            }

            content.SortBasedOnScrollMovement();
            this.scrollView.ResetPosition();

            this.numLabel.text = Localization.Format("QST_ITEM_COUNT_FORMAT", this.items.Count.ToString());
            Hide();
            this.basePopup.transform.localPosition = new Vector3(0, 0);
        }

        public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            var data = this.items[realIdx];

            var pres = obj.GetComponent<ItemListPrefab>();
            pres.Init(this.loaders, data);
            pres.onClick = this.OnClickPresent;
        }

        public void OnClickPresent(ItemListData.Item data)
        {
            if (this.onSelectItem != null)
                this.onSelectItem(data); 
        }
    }

    [System.Serializable]
    private class ItemDetail : PopupBase
    {
        [SerializeField] private UITexture itemIllust = null;
        [SerializeField] private UILabel itemName = null;
        [SerializeField] private UILabel itemDesc = null;

        public void Init(ItemListData.Loaders loaders, ItemListData.Item item)
        {
            this.itemIllust.mainTexture = loaders.loader.LoadObject("item_illust/" + (int)item.mid, "N.png") as Texture2D;
            this.itemName.text = item.name;
            this.itemDesc.text = item.desc;
        }
    }

    [System.Serializable]
    private class ConfirmToUse : PopupBase
    {
        [SerializeField] private ItemIcon itemIcon = null;
        [SerializeField] private UILabel label1 = null;
        [SerializeField] private UILabel label2 = null;

        public void Init(ItemListData.Loaders loaders, ItemListData.Item item)
        {
            // Previews the change before use: the count drops by coin_price for coins or by one
            // for items, and points rise by ef_val. For example, 3 items with ef_val 20 and 40
            // points show 3 to 2 and 40 to 60.
            var consume = item.is_coin ? QuestAreaRecoveryQuestPointPopup.coin_price : 1;
            var beforePTSum = MonoSingleton<DataManager>.instance.playerData.qpt;

            this.itemIcon.Init(loaders.itemAsset, item.is_coin ? BonusData.ITEMCATEGORY.COIN : BonusData.ITEMCATEGORY.ITEM, 0, (int)item.mid);

            this.label1.text = Localization.Format("QST_PT_RECOVER_FORMAT", item.is_coin ? Localization.Get("CMN_COIN") : item.name, System.Environment.NewLine, item.ef_val);
            this.label2.text = Localization.Format("QST_PT_RECOVER_CHANGE_FORMAT", Localization.Get(item.is_coin ? "CMN_COIN" : "CMN_POSSESSION_NUM"), item.num, item.num - consume, System.Environment.NewLine, beforePTSum, beforePTSum + item.ef_val);
        }
    }


    [System.Serializable]
    private class Result : PopupBase
    {
        [SerializeField] private UILabel label = null;
        [SerializeField] private GameObject remain = null;
        [SerializeField] private GameObject noRemain = null;

        /// <summary>
        /// Unlike ConfirmToUse, treats playerData.qpt as the after value and subtracts ef_val to
        /// get the before value, e.g. qpt 60 and ef_val 20 show 40 to 60. afterNum is the server's
        /// remains count.
        /// </summary>
        public void Init(ItemListData.Item item, bool is_enable, int afterNum)
        {
            var coin_price = item.is_coin ? QuestAreaRecoveryQuestPointPopup.coin_price : 1;
            var beforePTSum = MonoSingleton<DataManager>.instance.playerData.qpt;
            this.label.text = Localization.Format("QST_PT_RECOVER_CHANGE_FORMAT", Localization.Get(item.is_coin ? "CMN_COIN" : "CMN_POSSESSION_NUM"), item.num, afterNum, System.Environment.NewLine, beforePTSum - item.ef_val, beforePTSum);

            this.remain.SetActive(is_enable);
            this.noRemain.SetActive(!is_enable);
        }
    }
}
