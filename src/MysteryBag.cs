/*
 * Shows one purchasable bag screen. It requests the bag by id from shop/luckybox/, CreateData
 * parses the reply into fields and a BagInfo list, and Reload queues every needed asset. Once
 * loading finishes, OnLoadAsset builds one MysteryBagContainer per bag. Buying goes through
 * OnPressPurchase, the confirm popup and shop/luckybox/exec/. That reply is parsed by the same
 * CreateData and shown in a result popup, and closing the popup runs Reload again. The isAdd flag,
 * fixed at scene start, decides whether header, footer and background are shown and how closing
 * leaves the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ProtocolService;

using BonusData;

public class MysteryBag : MonoBehaviour
{
    [SerializeField] private AssetBundleLoader loader = default;
    [SerializeField] private GameObject main = default;
    [SerializeField] private UITexture bgTexture = default;
    [SerializeField] private UIScrollView scrollView = default;
    [SerializeField] private UITable table = default;
    [SerializeField] private UISlider slider = default;
    [SerializeField] private GameObject containerPrefab = default;
    [SerializeField] private Commons.LongTap purchaseButton = default;
    [SerializeField] private UITexture topTexture = default;
    [SerializeField] private UILabel topLabel = default;
    [SerializeField] private UITexture bagIcon = default;
    [SerializeField] private UIPopup confirmPopup = default;
    [SerializeField] private UIPopup resultPopup = default;
    [SerializeField] private UILabel priceLabel = default;
    [SerializeField] private UILabel confirmLabel = default;
    [SerializeField] private UILabel confirmBeforeCoin = default;
    [SerializeField] private UILabel confirmAfterCoin = default;
    [SerializeField] private Commons.LongTap confirmPurchaseButton = default;
    [SerializeField] private UILabel resultLabel = default;
    [SerializeField] private UILabel resultNoticeLabel = default;
    [SerializeField] private ItemIcon resultItemIcon = default;

    /// <summary>
    /// Built in Awake around the same AssetBundleLoader. Reload fills its itemAsset, iconAsset and
    /// accsAsset queues, and the icons in this screen and its containers read from them.
    /// </summary>
    private Loaders loaders;
    private string bagID;
    /// <summary>
    /// The "???" placeholders stay until CreateData overwrites them. A reply missing a key keeps
    /// whatever value the field already had.
    /// </summary>
    private string bagName = "???";
    private int bagPrice = 0;
    /// <summary>
    /// Only chooses which price text format OnLoadAsset uses; the value itself is never displayed.
    /// </summary>
    private int realPrice = 0;
    private string resultName = "???";
    /// <summary>
    /// Zero means there is no result item, so Reload queues nothing for it.
    /// </summary>
    private long resultMid = 0;
    private string topMessage = "???";
    /// <summary>
    /// True when another scene was already open at start. Header, footer and background are then
    /// left alone, and closing removes this scene instead of changing to MyPage.
    /// </summary>
    private bool isAdd = false;

    /// <summary>
    /// Containers made by the last OnLoadAsset, destroyed before the next rebuild.
    /// </summary>
    private List<GameObject> childs = new List<GameObject>();
    private List<BagInfo> bags = new List<BagInfo>();

    /// <summary>
    /// Falls back to 0 coins while player data is not loaded; it is read only by the confirm popup.
    /// </summary>
    private int userCoin =>
        MonoSingleton<DataManager>.instance.playerData == null ? 0 :
        MonoSingleton<DataManager>.instance.playerData.coin;

    void Awake()
    {
        // Kept hidden until OnLoadAsset has the assets to fill it.
        main.gameObject.SetActive(false);
        loaders = new Loaders(loader);
    }

    public void OnStartScene(object param)
    {
        this.isAdd = MonoSingleton<SceneManager>.instance.sceneCount > 1;
        this.bagID = param as string;
        // A missing or non-string param (the as-cast gives null) falls back to a fixed default bag
        // id.
        if (string.IsNullOrEmpty(bagID)) { this.bagID = "100001"; }

        if (!string.IsNullOrEmpty(this.bagID))
        {
            DefaultService service = new DefaultService();
            service.url = "shop/luckybox/";
            service.onRecieveResponse += this.OnReceiveResponse;
            service.request.param.Add("lid", this.bagID);
            service.isLoading = false;
            // This loading indicator is hidden only in OnLoadAsset, after both the response and
            // the asset load.
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
            ProtocolManager.Request(service);
        }
        else
        {
            this.main.gameObject.SetActive(true);
            scrollView.gameObject.SetActive(false);
            slider.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Copies reply fields into this object's state. Each scalar is replaced only when its key is
    /// present, so a purchase reply without top_text keeps the earlier message. bags is always
    /// emptied and rebuilt from box_list, so a reply without that key leaves no bags. Numbers go
    /// through int.Parse or long.Parse of ToString, which throw on non-integer text.
    /// </summary>
    private void CreateData(ProtocolServiceBase service)
    {
        IDictionary<string, object> param = service.responseObject.param;
        object obj;

        if (param.TryGetValue("name", out obj))
        {
            this.bagName = obj.ToString();
        }
        if (param.TryGetValue("cost_num", out obj))
        {
            this.bagPrice = int.Parse(obj.ToString());
        }
        if (param.TryGetValue("diff_price", out obj))
        {
            this.realPrice = int.Parse(obj.ToString());
        }
        if (param.TryGetValue("get_box_name", out obj))
        {
            this.resultName = obj.ToString();
        }
        if (param.TryGetValue("get_box_itemid", out obj))
        {
            this.resultMid = long.Parse(obj.ToString());
        }
        if (param.TryGetValue("top_text", out obj))
        {
            this.topMessage = obj.ToString();
        }
        bags.Clear();
        if (param.TryGetValue("box_list", out obj))
        {
            foreach (object iter in obj as object[])
            {
                bags.Add(new BagInfo(loaders, iter as IDictionary<string, object>));
            }
        }
    }

    /// <summary>
    /// Adds nothing to Item; its constructors only forward to the base, giving bag contents the
    /// type that MysteryBagItem.Init takes.
    /// </summary>
    public class BagItem : Item
    {
        public BagItem() : base() { }
        public BagItem(Loaders loaders, IDictionary<string, object> data) : base(loaders, data) { }
    }

    /// <summary>
    /// One box_list entry holding an item id for its icon, a title, and optional info text that
    /// replaces the contents grid. It also has a remaining count num and a limit max, where 0 is
    /// treated as no limit by both the title and the purchase check, plus its bonus_list contents.
    /// </summary>
    public class BagInfo
    {
        public long mid = default;
        public string title = string.Empty;
        public string info;
        public int num = default;
        public int max = default;
        public List<BagItem> items = new List<BagItem>();

        public BagInfo(Loaders loaders, IDictionary<string, object> data)
        {
            // Null data leaves every field at its default, giving an untitled entry with max 0.
            if (data == null) { return; }
            object obj;
            if (data.TryGetValue("itemid", out obj)) { mid = long.Parse(obj.ToString()); }
            if (data.TryGetValue("name", out obj)) { title = obj.ToString(); }
            if (data.TryGetValue("info", out obj)) { info = obj.ToString(); }
            if (data.TryGetValue("count", out obj)) { num = int.Parse(obj.ToString()); }
            if (data.TryGetValue("limit", out obj)) { max = int.Parse(obj.ToString()); }
            if (data.TryGetValue("bonus_list", out obj))
            {
                foreach (object iter in obj as object[])
                {
                    items.Add(new BagItem(loaders, iter as IDictionary<string, object>));
                }
            }
        }
    }

    /// <summary>
    /// Reply to the initial request: parse it, then queue and load assets; the indicator from
    /// OnStartScene stays up meanwhile.
    /// </summary>
    private void OnReceiveResponse(ProtocolServiceBase service)
    {
        CreateData(service);
        Reload();
    }

    /// <summary>
    /// Rebuilds the asset queue from the current state and starts loading; drawing happens in
    /// OnLoadAsset. loader.Clear runs first so each call starts from an empty queue.
    /// </summary>
    private void Reload()
    {
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);

        loader.Clear();

        topLabel.text = topMessage;
        loader.Add("mbag/" + bagID);

        if (resultMid != 0L)
        {
            // Requested as ITEM category with type 0, the same way resultItemIcon and the
            // container icons ask for it.
            loaders.itemAsset.AddLoadMasterId(ITEMCATEGORY.ITEM, 0, (int)resultMid);
        }

        foreach (var bag in bags)
        {
            if (bag.mid != 0L)
            {
                loaders.itemAsset.AddLoadMasterId(ITEMCATEGORY.ITEM, 0, (int)bag.mid);
            }
            foreach (var item in bag.items)
            {
                // Contents are routed by category: cards go to iconAsset, equipment to accsAsset,
                // and everything else to itemAsset with its own category and type.
                if (item.category == ITEMCATEGORY.CARD) { loaders.iconAsset.AddLoadMasterId(item.mid); }
                else if (item.category == ITEMCATEGORY.EQUIPMENT) { loaders.accsAsset.AddLoadMasterId(item.mid); }
                else { loaders.itemAsset.AddLoadMasterId(item.category, item.type, (int)item.mid); }
            }
        }

        // The background bundle is loaded only when this screen owns the full view.
        if (!isAdd) { loader.Add("common_bg/common_bg_14"); }
        // EventDelegate.Set replaces any earlier onLoad handler, so repeated Reloads don't stack
        // OnLoadAsset calls. It is set before Load so the handler is in place when loading ends.
        EventDelegate.Set(loader.onLoad, OnLoadAsset);
        loader.Load(true);
    }

    public void OnLoadAsset()
    {
        MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
        if (!isAdd)
        {
            MonoSingleton<SceneManager>.instance.ShowHeader(true);
            MonoSingleton<SceneManager>.instance.ShowFooter(true);
            MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButtonFast(Footer.TYPE.SHOP);
            bgTexture.gameObject.SetActive(true);
            bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_14", "bg.png") as Texture2D;
        }

        main.gameObject.SetActive(true);

        // Either way bagPrice is the number shown; a non-zero realPrice only switches the key to
        // MYPG_BAG_FIRST_COIN_FORMAT.
        if (realPrice != 0) { priceLabel.text = Localization.Format("MYPG_BAG_FIRST_COIN_FORMAT", this.bagPrice); }
        else { priceLabel.text = Localization.Format("MYPG_BAG_COIN_FORMAT", this.bagPrice); }

        topTexture.mainTexture = loader.LoadObject("mbag/" + this.bagID, "tex.png") as Texture2D;
        // The banner takes the texture's own pixel size; a bag bundle without tex.png hides it.
        if (topTexture.mainTexture)
        {
            topTexture.gameObject.SetActive(true);
            topTexture.width = topTexture.mainTexture.width;
            topTexture.height = topTexture.mainTexture.height;
        }
        else { topTexture.gameObject.SetActive(false); }

        bagIcon.mainTexture = loader.LoadObject("mbag/" + this.bagID, "icon.png") as Texture2D;
        if (bagIcon.mainTexture)
        {
            bagIcon.width = bagIcon.mainTexture.width;
            bagIcon.height = bagIcon.mainTexture.height;
        }

        // DestroyImmediate removes old containers now rather than at frame end, so
        // table.Reposition below lays out only the new ones.
        foreach (GameObject go in childs) { DestroyImmediate(go); }
        childs.Clear();

        var hasFlag = false;
        foreach (var bag in bags)
        {
            var container = NGUITools.AddChild(table.gameObject, containerPrefab).GetComponent<MysteryBagContainer>();
            container.Init(loaders, bag);
            childs.Add(container.gameObject);

            // A bag counts as buyable when max is 0 or it still has stock. For example, max 3 with
            // num 2 sets the flag, while max 3 with num 0 does not. If every bag is sold out, the
            // purchase button stays disabled.
            if (bag.max == 0 || (bag.max > 0 && bag.num > 0)) { hasFlag = true; }
        }
        purchaseButton.isEnabled = hasFlag;
        table.Reposition();
        scrollView.ResetPosition();
    }

    public void OnPressPurchase()
    {
        confirmLabel.text = Localization.Format("MYPG_BAG_BUY_CONFIRM_FORMAT", this.bagPrice, this.bagName);
        confirmBeforeCoin.text = userCoin.ToString("#,0");
        // For example, 1500 coins and a price of 1000 show 1,500 then 500; 800 coins show -200,
        // and the next line disables confirming.
        confirmAfterCoin.text = (userCoin - bagPrice).ToString("#,0");
        confirmPurchaseButton.isEnabled = userCoin >= bagPrice;

        confirmPopup.Show(OnClosePurchase);
    }

    private void OnClosePurchase(object obj)
    {
        // Only the "yes" result buys; any other close does nothing.
        if (obj.ToString() == "yes") { RequestPurchase(); }
    }

    private void RequestPurchase()
    {
        DefaultService service = new DefaultService();
        service.url = "shop/luckybox/exec/";
        service.onRecieveResponse += this.OnReceivePurchaseResponse;
        service.request.param.Add("lid", this.bagID);
        service.isLoading = false;
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
        ProtocolManager.Request(service);
    }

    private void OnReceivePurchaseResponse(ProtocolServiceBase service)
    {
        MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

        // The purchase reply goes through the same parse, updating the result name, result item
        // and bag list. The screen itself redraws only after the result popup closes.
        CreateData(service);

        resultItemIcon.Init(this.loaders.itemAsset, ITEMCATEGORY.ITEM, 0, (int)resultMid);
        resultLabel.text = Localization.Format("MYPG_BAG_BOUGHT_FORMAT", resultName);
        resultNoticeLabel.gameObject.SetActive(true);
        resultPopup.Show(OnCloseResult);
    }

    private void OnCloseResult(object obj)
    {
        // Redraws the containers and purchase button from the counts in the purchase reply.
        Reload();
    }

    public void OnPressClose()
    {
        // Opened on top of another scene: remove only this one. Otherwise leave for MyPage.
        if (isAdd) { MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.MysteryBag); }
        else { MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage, null); }
    }

}
