/*
 * Runs the battalion formation screen. On scene start it requests the battalion list from the
 * server and builds PartyBnData from the response. It then queues icon, accessory and background
 * assets on the shared loader, and once they load it gives the battalions to the selector and
 * wires the selector's edit, name and change callbacks. The edit scene's result comes back through
 * OnPartyEditClose, which replaces the battalion with the same pgid and reloads assets before the
 * selector redraws that page. Swapping parties and setting the main battalion each send their own
 * request, and each response updates partyData. UpdateButtons sets the main and swap buttons from
 * the selected battalion's empty and main flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartyBn : MonoBehaviour
{
    /// <summary>
    /// 開始、終了時のボタンの扱い
    /// </summary>
    #region Const

    public class BootParam
    {
        /// <summary>
        /// Holds where ReturnMenu sends the player: sceneId and param are passed as they are to
        /// ChangeScene.
        /// </summary>
        public object param = null;
        public SceneId sceneId = SceneId.MyPage;

        public BootParam(SceneId sceneId, object param = null)
        {
            this.sceneId = sceneId;
            this.param = param;
        }
    }

    #endregion

    #region Serialize

    [SerializeField]
    AssetBundleLoader loader;               //Assetbundleローダー

    [SerializeField]
    GameObject main;                        // メイン

    [SerializeField]
    GameObject content;                     // コンテント

    [SerializeField]
    UITexture bgTexture;                    // 背景テクスチャ

    [SerializeField]
    PartyBnSelector partyBnSelector;        // セレクター

    [SerializeField]
    PartyNameEdit nameEdit;                 // 部隊名編集

    [SerializeField]
    Commons.LongTap mainPartyBtn;           // 本陣ボタン

    [SerializeField]
    Commons.LongTap swapBtn;                // 入替ボタン

    [SerializeField]
    PartyBnSwap partySwap;                  // 入替ダイアログ

    #endregion

    #region Members

    PartyBnData partyData = null;           //部隊編成のデータ
    CharacterIconAsset iconAsset = null;

    #endregion

    #region Unity

    /// <summary>
    /// 開始処理
    /// </summary>
    void Awake()
    {
        // Kept hidden until OnLoadAsset has the background and battalions, so nothing half-built
        // shows while the request and asset load run.
        main.gameObject.SetActive(false);
    }

    protected BootParam bootParam = null;
    /// <summary>
    /// 開始処理
    /// </summary>
    /// <param name="param"></param>
    void OnStartScene(object param)
    {
        // A param of any other type, or null, leaves bootParam null, and ReturnMenu then falls
        // back to the Party scene.
        bootParam = param as BootParam;
        MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton(Footer.TYPE.PARTY);
        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "party/battalion/";
        service.onRecieveResponse += OnReceiveResponse;
        // isLoading is turned off and the CONNECT loading screen is shown explicitly; it is hidden
        // only in OnLoadAsset, after both the response and the asset load have finished.
        service.isLoading = false;
        ProtocolManager.Request(service);
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
    }

    // プロトコル受信（部隊編成取得）
    public void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
    {
        IDictionary<string, object> param = service.responseObject.param;

        //Asset関連（アイコン）
        loader.Clear();
        // The icon asset and PartyBnData are both built on the just-cleared loader, and the single
        // Load call at the end runs after everything has been added.
        iconAsset = new CharacterIconAsset(loader);
        //部隊編成データ生成
        partyData = new PartyBnData(loader, param, iconAsset);
        //飾りアイコンのアイコンもImport
        foreach (var d in partyData.bnParties)
        {
            foreach (var p in d.party.parties)
            {
                foreach (var c in p.chars)
                {
                    // Accessory id 0 is skipped; every nonzero accessory across every character of
                    // every party of every battalion is added to the loader.
                    if (c.acce != 0)
                        AccessaryPlateAsset.AddLoadMasterId(loader, c.acce);
                }
            }
        }
        loader.Add("common_bg/common_bg_9");
        // EventDelegate.Set replaces any earlier onLoad handler, so only OnLoadAsset runs when
        // this load finishes.
        EventDelegate.Set(loader.onLoad, OnLoadAsset);
        loader.Load(true);
    }

    #endregion

    #region Functions

    public void OnLoadAsset()
    {
        //背景
        this.bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_9", "bg.png") as Texture2D;//background
        main.gameObject.SetActive(true);

        // Passes 1 as lastUsePgid, which the selector reads only in its activeOnly mode.
        partyBnSelector.Init(iconAsset, partyData.bnParties, 1);

        partyBnSelector.onChange = OnChangeParty;
        partyBnSelector.onTapEdit = OnTapEdit;
        partyBnSelector.onTapName = OnTapName;

        // GetSelected indexes the selector's items by currentIndex, so this needs at least one
        // page.
        UpdateButtons(partyBnSelector.GetSelected());

        MonoSingleton<SceneManager>.instance.HideLoading();
    }

    /// <summary>
    /// /編集ボタンを押した（パーティ型）
    /// </summary>
    /// <param name="index"></param>
    /// <param name="party"></param>
    void OnTapEdit(PartyBnData.PartyBattalion battalion, PartyData.Party party)
    {
        // Content stays hidden while the edit scene is on top; OnLoadUpdateAsset shows it again
        // once the edited result is loaded.
        content.SetActive(false);
            PartyPnBootParam param = new PartyPnBootParam();
        param.battalion = battalion;
        param.selectPid = party.pid;
        MonoSingleton<SceneManager>.instance.AddScene(SceneId.PartyPnEdit, param);
    }

    /// <summary>
    /// 部隊編成の結果渡し
    /// </summary>
    public void OnPartyEditClose(object param)
    {
        // The edit scene's result is expected to be the edited battalion object itself.
        PartyBnData.PartyBattalion battalion = param as PartyBnData.PartyBattalion;


        //編成データから移植
        foreach (var p in battalion.party.parties)
        {
            foreach (var c in p.chars)
            {
                // Empty slots and mid 0 are skipped; every other character's icon is queued so a
                // newly placed character has an icon before the page redraws.
                if (c != null && c.mid != 0)
                    iconAsset.AddLoadMasterId(c.mid);
            }
        }
        //編成で一致するもの探して更新
        for (int i = 0; i < this.partyData.bnParties.Count; i++)
        {
            // On a pgid match the stored battalion is replaced and flagged updated, which is how
            // the selector's UpdateBattalion finds it. With no match, nothing is replaced or
            // flagged.
            if (this.partyData.bnParties[i].pgid == battalion.pgid)
            {
                battalion.updated = true;
                this.partyData.bnParties[i] = battalion;
                break;
            }
        }
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        EventDelegate.Set(loader.onLoad, OnLoadUpdateAsset);
        loader.Load(true);
    }

    void OnLoadUpdateAsset()
    {
        content.SetActive(true);
        // UpdateBattalion returns the last battalion flagged updated, or null when none is; with
        // null, the buttons stay as they were.
        var battalion = partyBnSelector.UpdateBattalion(iconAsset, partyData);
        UpdateButtons(battalion);
        if(battalion != null)
        {
            // Clears the flag so the next edit's UpdateBattalion does not pick this battalion
            // again.
            battalion.updated = false;
        }

        MonoSingleton<SceneManager>.instance.HideLoading();
    }

    void OnTapName(PartyBnData.PartyBattalion battalion)
    {
        var select = partyBnSelector.GetCurrent();

        // pgid is stored as a string and parsed to int for the editor. The current item's Name is
        // its label text, so an unnamed battalion passes the default text it shows.
        nameEdit.Show(OnNameEditFinished, 0, select.Name, int.Parse(battalion.pgid));
    }

    void OnNameEditFinished(object obj)
    {
        // Only an "ok" result writes pname back, through Name, which updates both the battalion
        // data and the label.
        if (obj.ToString() == "ok")
        {
            var select = partyBnSelector.GetCurrent();
            select.Name = nameEdit.pname;
        }
    }

    /// <summary>
    /// Footerからリターンしたときの処理
    /// </summary>
    public void ReturnMenu()
    {
        if (bootParam != null)
        {
            MonoSingleton<SceneManager>.instance.ChangeScene(bootParam.sceneId, bootParam.param);
        }
        else
        {
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Party);
        }
    }

    #region セレクター操作処理

    /// <summary>
    /// パーティ表示の変更
    /// </summary>
    /// <param name="index"></param>
    void OnChangeParty(int index, PartyBnData.PartyBattalion battalion)
    {
        // A null battalion (a page built without data) leaves the buttons as they are.
        if (battalion != null)
        {
            UpdateButtons(battalion);
        }
    }

    #endregion

    #region 本陣設定・入替操作

    void UpdateButtons(PartyBnData.PartyBattalion battalion)
    {
        if (battalion == null)
        {
            return;
        }

        // Empty battalions hide both buttons. The main battalion shows the main button disabled,
        // since it is already main. Any other battalion shows it enabled.
        if (battalion.is_empty)
        {
            mainPartyBtn.gameObject.SetActive(false);
            swapBtn.gameObject.SetActive(false);
        }
        else if (battalion.is_main)
        {
            mainPartyBtn.gameObject.SetActive(true);
            mainPartyBtn.isEnabled = false;
            swapBtn.gameObject.SetActive(true);
        }
        else
        {
            mainPartyBtn.gameObject.SetActive(true);
            mainPartyBtn.isEnabled = true;
            swapBtn.gameObject.SetActive(true);
        }
    }

    public void OnTapPartySwap()
    {
        partySwap.Show(OnSelected);
    }

    /// <summary>
    /// 入替ダイアログ終了
    /// </summary>
    /// <param name="prev"></param>
    /// <param name="next"></param>
    void OnSelected(int prev, int next)
    {
        var battalion = partyBnSelector.GetSelected();

        // prev and next index the selected battalion's parties; either one out of range drops the
        // swap without a request.
        if (prev < 0 || prev >= battalion.party.parties.Count)
        {
            return;
        }
        if (next < 0 || next >= battalion.party.parties.Count)
        {
            return;
        }

        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "party/battalion/replace/";
        service.onRecieveResponse += OnReceiveSwapResponse;
        // The server is told the battalion by pgid and the two parties by pid: b_pid from the
        // first pick and a_pid from the second.
        service.request.param.Add("pgid", battalion.pgid);
        service.request.param.Add("b_pid", battalion.party.parties[prev].pid.ToString());
        service.request.param.Add("a_pid", battalion.party.parties[next].pid.ToString());
        service.isLoading = false;
        ProtocolManager.Request(service);
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
    }

    public void OnReceiveSwapResponse(ProtocolService.ProtocolServiceBase service)
    {
        MonoSingleton<SceneManager>.instance.HideLoading();

        // The response carries the battalion list again, so partyData is rebuilt. Unlike in
        // OnReceiveResponse, the loader is not cleared before this load.
        partyData = new PartyBnData(loader, service.responseObject.param, iconAsset);

        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        EventDelegate.Set(loader.onLoad, OnLoadSwapPartyAsset);
        loader.Load(true);
    }

    void OnLoadSwapPartyAsset()
    {
        MonoSingleton<SceneManager>.instance.HideLoading();

        // Items are matched to the new data by pgid, not by position, so each page is
        // re-initialised with its own battalion; a page whose pgid is absent keeps its old data.
        var childUis = partyBnSelector.GetItems();
        foreach (var child in childUis)
        {
            var pgid = child.GetData().pgid;
            for (var i = 0; i < partyData.bnParties.Count; i++)
            {
                if (partyData.bnParties[i].pgid == pgid)
                {
                    child.Init(iconAsset, partyData.bnParties[i]);
                    break;
                }
            }
        }

        UpdateButtons(partyBnSelector.GetSelected());
    }

    public void OnTapMainPartyButton()
    {
        // 本陣設定

        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "party/setbtmain/";
        service.onRecieveResponse += OnReceivePartySetMain;
        service.request.param.Add("pgid", partyBnSelector.GetSelected().pgid);
        service.isLoading = false;
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        ProtocolManager.Request(service);
    }

    public void OnReceivePartySetMain(ProtocolService.ProtocolServiceBase service)
    {
        MonoSingleton<SceneManager>.instance.HideLoading();
        mainPartyBtn.gameObject.SetActive(true);
        object outValue;

        // Only a status of "1" counts as success: the main button is disabled and partyData
        // records this pgid as main. Any other status leaves the button enabled.
        if (service.responseObject.param.TryGetValue("status", out outValue) && outValue.ToString() == "1")
        {
            mainPartyBtn.isEnabled = false;
            var pgid = partyBnSelector.GetSelected().pgid;
            partyData.UpdateMainParty(pgid);
        }
    }

    #endregion

    #endregion
}
