/*
 * Drives the link field screen. It fetches the top status, queues and loads assets, then shows the
 * first view; while a session is running it first fetches entry data and loads only after that.
 * The topData and data fields are shared by the request callbacks, the entry button, a coroutine
 * and Update. isAccessingInfomation keeps Update idle while a fetch is running. During a break,
 * Update refreshes the countdown through the first view and fetches again when that call returns
 * true.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

namespace LinkField
{
    public class LinkField : MonoBehaviour
    {
        [SerializeField]private AssetBundleLoader loader;
        [SerializeField]private GameObject main;
        [SerializeField]private LinkFieldBgSprites mainBg;
        [SerializeField]private LinkFieldBgSprites confirmBg;
        [SerializeField]private LinkFieldMainView mainView;
        [SerializeField]private LinkFieldFirstView firstView;

        private TopData topData;
        private LinkFieldData data;
        private bool _isPressedInitTiming = false;    //  Ç∑Ç°Ç±Çó•ÇØÇÈÇΩÇﬂÇÃÉtÉâÉO

        /// <summary>
        /// Starts true so Update does nothing before the first fetch's assets have loaded.
        /// </summary>
        bool isAccessingInfomation = true;

        void Awake()
        {
            main.SetActive(false);
            // Returning from the main view shows the first view again.
            mainView.onTapReturnButton = () =>
            {
                firstView.Show();
            };
        }

        public void OnStartScene(object param)
        {
            this.CheckLinkFieldInformation();
        }

        private void CheckLinkFieldInformation()
        {
            isAccessingInfomation = true;
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "linkfield/top/";
            service.onRecieveResponse += (response) =>
            {
                this.topData = new TopData(response.responseObject.param);
                // If the next battle time has already passed by the device's UTC clock,
                // SettingNextBattleTime runs before the views use the time.
                if (this.topData.nextBattleTimeOnDevice < DateTime.UtcNow)
                {
                    this.topData.SettingNextBattleTime();
                }
                firstView.AddAsset(loader, this.topData);
                // The handler clears onLoad first, so a later fetch adds one fresh handler instead
                // of running an old one as well.
                loader.onLoad.Add(new EventDelegate(() => {
                    this.loader.onLoad.Clear();
                    this.main.SetActive(true);
                    this.firstView.OnLoadAsset();
                    this.firstView.Show();
                    this.isAccessingInfomation = false;

                    // If no entry data has been fetched, this.data is null and both background
                    // Reload calls return without changes.
                    mainBg.Reload(loader, this.data);
                    confirmBg.Reload(loader, this.data);
                }));
                // In a session the load waits for the entry request, so the loader runs only after
                // this.data is set; in any other status it loads right away.
                if (this.topData.statusCode == TopData.STATUS_CODE.IN_SESSION)
                {   //  ÉZÉbÉVÉáÉìíÜÇÈÇÁÉfÅ[É^éÊìæ
                    ProtocolService.DefaultService blockService = new ProtocolService.DefaultService();
                    blockService.url = "linkfield/entry/";
                    blockService.onRecieveResponse += (response2) =>
                    {
                        this.data = new LinkFieldData(loader, response2.responseObject.param);
                        this.data.bgid = this.topData.bgid;
                        if (this.topData.collaboId > 0)
                        {   //  ÉRÉâÉ{
                            // A collaboration id above zero adds the collaboration spine list to
                            // the same load.
                            this.loader.Add(string.Format("collabo/{0}/linkfield/spine/list", this.topData.collaboId));
                        }
                        this.loader.Load();
                    };
                    ProtocolManager.Request(blockService);
                }
                else
                {
                    this.loader.Load();
                }
            };
            ProtocolManager.Request(service);
        }

        public void OnEntryButton()
        {
            // When the guild has not entered yet, it registers the guild and rebuilds topData from
            // the response's linkfield section.
            if (!this.topData.isEntried)
            {   //  ÉMÉãÉhÉäÉìÉNî’ç[êVãKìoò^
                ProtocolService.DefaultService service = new ProtocolService.DefaultService();
                service.url = "linkfield/guildentry/";
                service.onRecieveResponse += (response) =>
                {
                    object obj;
                    Dictionary<string, object> param = response.responseObject.param;
                    if (param.TryGetValue("linkfield", out obj))
                    {
                        this.topData = new TopData(obj as IDictionary<string, object>);
                    }

                    if (param.TryGetValue("rcode", out obj))
                    {
                        // rcode 1 replaces topData with one holding only the FINISHED status code.
                        if (int.Parse(obj.ToString()) == 1)
                        {   //  ñÍà‰ñÎÇÖ
                            Dictionary<string, object> rdata = new Dictionary<string, object>();
                            rdata.Add("stcode", ((int)TopData.STATUS_CODE.FINISHED).ToString());
                            this.topData = new TopData(rdata);
                        }

                    }

                    this.firstView.Reload(this.topData);
                };
                ProtocolManager.Request(service);
            }
            else if (this.topData.statusCode == TopData.STATUS_CODE.IN_SESSION)
            {   // î’ç[ì‡
                // Repeat presses are ignored until the main view has been initialised once; the
                // first press always passes and sets the flag.
                if (!this.mainView.isInited && _isPressedInitTiming)
                {
                    return;
                }
                _isPressedInitTiming = true;
                StartCoroutine(showMainView());
            }
        }
        /// <summary>
        /// Polls once per frame until entry data exists. It then reloads an initialised main view
        /// after hiding the first view, or initialises the main view. With no data it keeps
        /// waiting.
        /// </summary>
        private IEnumerator showMainView() {
            while (true) {
                yield return null;
                if (this.data != null) {
                    break;
                }
            }
                if (this.mainView.isInited)
                {
                    firstView.Hide();
                    this.mainView.Reload(this.data);
                }
                else
                {
                    this.mainView.Init(loader, data);
                }
        }

        void Update()
        {
            if (isAccessingInfomation)
                return;

            // Only BREAK_TIME triggers the countdown update and the refetch.
            if (this.topData.statusCode == TopData.STATUS_CODE.BREAK_TIME)
            {
                if (firstView.UpdateNextBattleTimeLabel())
                {
                    CheckLinkFieldInformation();
                }
            }
        }
    }

}
