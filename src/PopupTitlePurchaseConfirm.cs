/*
 * Confirmation popup for buying a title. Show fills in the title's number, type and name, and the
 * player's money before and after the price. A "yes" press sends the purchase request with the
 * title id. On the response it opens the purchase popup. When that popup calls back, this one
 * closes with "yes" and the parent reloads its title data.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupTitlePurchaseConfirm : TitlePopup {
    [SerializeField]
    private UILabel titleNo;

    [SerializeField]
    private UILabel titleType;

    [SerializeField]
    private UILabel titleName;

    [SerializeField]
    private UILabel fromMoney;

    [SerializeField]
    private UILabel toMoney;

    [SerializeField]
    private PopupTitlePurchase titlePurchase;

    private CharacterTitle parent;

    private UIPopup.Callback callback;

    private CharacterTitle.UserTitle userTitle;

    public void Show(CharacterTitle _parent, UIPopup.Callback _callback, CharacterTitle.UserTitle _userTitle, long money) {
        parent = _parent;
        callback = _callback;
        userTitle = _userTitle;

        titleNo.text = _userTitle.title.no.ToString();
        titleType.text = _userTitle.GetTypeString();
        titleName.text = _userTitle.title.name;

        fromMoney.text = money.ToString("#,0");
        // Balance after buying, shown with group separators. For example, money 12000 and price
        // 3000 give "9,000", and a price above the money prints a negative value.
        toMoney.text = (money - userTitle.title.price).ToString("#,0");

        Show(callback);
    }

    public override void OnTitleDataUpdate() {
    }

    public void OnPressButton(GameObject go) {
        string flag = go.name;

        // Any other button name does nothing here.
        if (flag == "yes") {
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "home/title/purchase/";
            service.onRecieveResponse += new ProtocolService.ProtocolServiceBase.OnRecieveResponse(OnReceivePurchase);
            service.request.param.Add("tid", userTitle.title.tid.ToString());
            service.isLoading = false;
            ProtocolManager.Request(service);
            SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }
    }

    public void OnReceivePurchase(ProtocolService.ProtocolServiceBase service) {
        SceneManager.instance.HideLoading();
        // The response content is not checked here; any response that reaches this handler opens
        // the purchase popup.
        titlePurchase.Show(parent, new UIPopup.Callback(PurchaseCallback), userTitle);
    }

    public void PurchaseCallback(object obj) {
        Close("yes");
        parent.ResetTitleData();
    }

}
