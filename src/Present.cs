/*
 * Runs the present box scene. The first tab view requests its data at start, and views send their
 * requests through requestProtocol. Each reply parses the tutorial guide, then triggers the asset
 * load. OnLoadAsset then shows the screen, renders the active tab and may start the guide. Button
 * handlers, the sort popup, the over-limit popup and pack opening all act on ActiveTabView, which
 * OnChangeValue switches.
 */
using System.Collections.Generic;
using UnityEngine;
using ProtocolService;

public class Present : MonoBehaviour
{
    [SerializeField] private AssetBundleLoader loader = default;
    [SerializeField] private GameObject main = default;
    private BonusData.Loaders loaders;

    [SerializeField] private List<PresentScrollView> viewList = new List<PresentScrollView>();
    public PresentScrollView ActiveTabView { get; private set; }

    [SerializeField] private ConfirmPopup confirmPopup = default;
    [SerializeField] private GameObject sortPopup = default;

    [SerializeField] private GameObject limitHavePopup = default;

    [SerializeField] private PresentPackItemOpenPopup packOpenPopup = default;

    [SerializeField] private TutorialGuide tutorialGuide = default;

    void Awake()
    {
        main.gameObject.SetActive(false);
        this.loaders = new BonusData.Loaders(loader);
    }

    public BonusData.Loaders GetLoaders() { return this.loaders; }

    public void OnStartScene(object param)
    {
        loader.Clear();

        // viewList needs at least one entry; the first view is the default tab.
        this.ActiveTabView = viewList[0];
        this.ActiveTabView.RequestIndex(false);
        foreach (PresentScrollView iter in viewList)
        {
            // Every tab's pack-open button leads to the same popup, whatever tab is active.
            iter.onClickPackOpen = this.OnClickPackItem;
        }
    }

    /// <summary>
    /// Shared entry for tab requests: each reply comes back to OnReceiveProtocol, which parses the
    /// guide and starts the asset load.
    /// </summary>
    public void requestProtocol(ProtocolServiceBase service)
    {
        service.onRecieveResponse += this.OnReceiveProtocol;
        service.isLoading = false;
        ProtocolManager.Request(service);
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
    }

    private void OnReceiveProtocol(ProtocolServiceBase service)
    {
        tutorialGuide.ParseFirstGuide(loader, service.responseObject.param);

        // Set replaces any previous onLoad handler, so repeated replies don't stack OnLoadAsset
        // calls.
        EventDelegate.Set(loader.onLoad, new EventDelegate.Callback(this.OnLoadAsset));
        loader.Load(true);
    }

    private delegate void OnReadyCallback();

    public void OnLoadAsset()
    {
        tutorialGuide.OnLoadFirstGuide(loader, false);

        main.gameObject.SetActive(true);

        this.ActiveTabView.SetSortAndFilterName();
        this.ActiveTabView.RendererItemPanel();
        MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

        // The guide starts only after the screen and active tab are drawn and the loading
        // indicator is hidden.
        if (tutorialGuide.isFirstGuide) { tutorialGuide.StartFirstGuide(0, false, null); }
    }

    public void OnClickItemGetButton()
    {
        // With an empty tab, no confirm popup opens.
        if (0 < this.ActiveTabView.ItemCount)
        {
            // Both get buttons share one confirmPopup, so onClickYes is reassigned on every press
            // to point at the right action.
            this.confirmPopup.onClickYes = this.OnItemGet;
            this.confirmPopup.Show(null);
        }
    }

    public bool OnItemGet()
    {
        this.ActiveTabView.RequestGetItems();
        return true;
    }

    public void OnClickAllGetButton()
    {
        if (0 < this.ActiveTabView.ItemCount)
        {
            this.confirmPopup.onClickYes = this.OnAllGet;
            this.confirmPopup.Show(null);
        }
    }

    public bool OnAllGet()
    {
        this.ActiveTabView.RequestGetAll();
        return true;
    }

    public void OnClickCancel()
    {
        var sceneId = GetComponent<SceneRoot>().sceneId;
        MonoSingleton<SceneManager>.instance.RemoveScene(sceneId);
    }

    public void OnChangeValue(PresentScrollView view, UIToggle toggle)
    {
        // Re-selecting the current tab sends no new request.
        if (this.ActiveTabView != view)
        {
            this.ActiveTabView = view;
            this.ActiveTabView.RequestIndex(false);
        }

        // Forced on even when the tab is unchanged, so tapping the active tab never leaves it
        // unchecked.
        toggle.value = true;
    }

    public void SetActive(PresentScrollView target)
    {
        foreach (PresentScrollView iter in viewList)
        {
            iter.gameObject.SetActive(target == iter);
        }
    }

    public void OpenSortPopup()
    {
        this.sortPopup.SetActive(true);
    }

    public void closeSortPopup()
    {
        this.sortPopup.SetActive(false);
    }

    public void ChangeSortSettings(
        PresentSortMenu.TYPE type,
        PresentOrderType.ORDER order,
        PresentFilterType.FILTER filter
        )
    {
        this.ActiveTabView.SetSortSettings(type, order, filter);
    }

    /// <summary>
    /// The over-limit popup finds its labels by GameObject name, including inactive ones, so the
    /// hidden PackDesc can be shown again. An empty msg leaves every label as it was and only shows
    /// the popup.
    /// </summary>
    public void OpenFilledPopup(string msg,int cnt = 0,bool isPackContain = false)
    {
        if (!string.IsNullOrEmpty(msg))
        {
            UILabel[] labels = this.limitHavePopup.GetComponentsInChildren<UILabel>(true);
            foreach (UILabel iter in labels)
            {
                if (iter.name == "OverflowItem")
                {
                    iter.text = msg;
                }
                else if (iter.name == "OverflowCount")
                {
                    if(cnt > 0)
                    {
                        // For example, cnt 3 gives the CMN_OTHER text, then "3", then the
                        // CMN_SUBJECT_COUNT_UNIT text; cnt 0 clears the line.
                        iter.text = Localization.Get("CMN_OTHER") + cnt.ToString() + Localization.Get("CMN_SUBJECT_COUNT_UNIT");
                    }
                    else
                    {
                        iter.text = string.Empty;
                    }
                }
                else if (iter.name == "PackDesc")
                {
                    iter.gameObject.SetActive(isPackContain);
                }
            }
        }
        this.limitHavePopup.SetActive(true);
    }

    public void CloseFilledPopup()
    {
        this.limitHavePopup.SetActive(false);
    }

    public void OnClickPackItem(PresentData.Item pack)
    {
        this.packOpenPopup.Show(this, this.loaders, pack);
    }

    public void OnChangeSellMode()
    {
        this.ActiveTabView.ChangeSellMode();
    }

    public void OnClearSellSelect()
    {
        this.ActiveTabView.ClearSellSelectStatus();
    }

    public void OnSellSelected()
    {
        this.ActiveTabView.ShowSellPopup();
    }
}
