/*
 * Shows the battleship battle result. BootParam turns the server's result dictionary into typed
 * fields. OnStartScene hands it to BattleShipResultMainView, which queues assets on the shared
 * loader, and fills the view once loading completes. Awake wires the view's done and continue
 * callbacks first. Done goes back to the BattleShip scene. Continue asks the server for another
 * battle with the same pid, then opens the battle scene or shows an alert.
 */
using System.Collections.Generic;
using System.Linq;
using Commons;
using ProtocolService;
using Spine;
using UnityEngine;

namespace BattleShip {
    /// <summary>
    /// バトルシップ結果画面
    /// </summary>
    class BattleShipResult : MonoBehaviour {
        /// <summary>
        /// Every key is optional. Missing ints stay 0 and missing strings stay null. Numeric keys
        /// must parse as integers, or int.Parse throws.
        /// </summary>
        internal class BootParam {
            internal BattleData.BattleDirection direction;
            internal int naviId;
            internal int bgid;
            internal int collaboId;
            internal int pid;
            internal int remain;
            internal int currentRank;
            /// <summary>
            /// The score fields are kept as the server's strings and displayed verbatim by the
            /// score labels.
            /// </summary>
            internal string resultScore;
            internal string liveScore;
            internal string hpScore;
            internal string turnScore;
            internal string currentScore;
            internal string totalScore;
            internal string scoreUnit;
            internal List<ColosseumData.NaviAction> naviActions = new List<ColosseumData.NaviAction>();
            internal BootParam(BattleData.BattleDirection direction, System.Collections.Generic.IDictionary<string, object> data) {
                this.direction = direction;

                object obj;
                if (data.TryGetValue("bgid", out obj)) {
                    this.bgid = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("collabo", out obj)) {
                    this.collaboId = int.Parse(obj.ToString());
                }
                // Clears the list, then refills it from the naviact array, turning each element
                // dictionary into a NaviAction.
                this.naviActions.Clear();
                if (data.TryGetValue("naviid", out obj)) {
                    this.naviId = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("naviact", out obj)) {
                    this.naviActions.AddRange((obj as object[]).Select(act => new ColosseumData.NaviAction(act as System.Collections.Generic.IDictionary<string, object>)));
                }
                if (data.TryGetValue("pid", out obj)) {
                    this.pid = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("remain", out obj)) {
                    this.remain = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("rank", out obj)) {
                    this.currentRank = int.Parse(obj.ToString());
                }
                if (data.TryGetValue("result_pt", out obj)) {
                    this.resultScore = obj.ToString();
                }
                if (data.TryGetValue("live_pt", out obj)) {
                    this.liveScore = obj.ToString();
                }
                if (data.TryGetValue("hp_pt", out obj)) {
                    this.hpScore = obj.ToString();
                }
                if (data.TryGetValue("turn_pt", out obj)) {
                    this.turnScore = obj.ToString();
                }
                if (data.TryGetValue("score", out obj)) {
                    this.currentScore = obj.ToString();
                }
                if (data.TryGetValue("totalscore", out obj)) {
                    this.totalScore = obj.ToString();
                }
                if (data.TryGetValue("unit", out obj)) {
                    this.scoreUnit = obj.ToString();
                }
            }
            /// <summary>
            /// Any result other than TypeLose counts as a win, and that choice selects the win
            /// effect and navi assets.
            /// </summary>
            internal bool isWin { get { return this.direction.result != BattleData.BattleResult.TypeLose; } }
        }
        [SerializeField] AssetBundleLoader loader;
        [SerializeField] GameObject main;
        [SerializeField] BattleShipResultMainView mainView;

        /// <summary>
        /// Holds the parsed parameters for the asset callbacks and for the pid sent by
        /// OnResultContinue.
        /// </summary>
        BootParam resultParam;

        void Awake() {
            // Kept hidden until the loader's onLoad callback has filled the view.
            this.main.gameObject.SetActive(false);
            // Set in Awake so both callbacks exist before any button can be pressed.
            this.mainView.onDone = OnResultDone;
            this.mainView.onContinue = OnResultContinue;
        }

        internal void OnStartScene(object param) {
            // Init records the battle direction and the enemy data on the view, so it must run
            // before AddAssets.
            this.resultParam = mainView.Init(param as BootParam);
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
            this.loader.Clear();
            this.mainView.AddAssets(this.loader, this.resultParam);

            // Appended with Add rather than Set, so it runs after any handlers already on the
            // loader. It reveals the view, populates it from the loaded assets and hides the
            // connect indicator.
            this.loader.onLoad.Add(new EventDelegate(() => {
                this.main.gameObject.SetActive(true);
                this.mainView.OnLoadAssets(loader, this.resultParam);
                MonoSingleton<SceneManager>.instance.HideLoading();
            }));
            this.loader.Load();
        }


        public void OnResultDone() {
            // Returns to the battleship top scene using the boot parameters stored on Colosseum.
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleShip, Colosseum.bootParam);
        }
        public void OnResultContinue() {
            var serv = new DefaultService();
            serv.url = "battleship/battle/";
            // Reuses the pid from the finished battle's result data for the next battle request.
            serv.request.param.Add("pid", this.resultParam.pid);
            serv.onRecieveResponse += response => {
                object failure;
                var p = response.responseObject.param;
                // A failure key means no battle: its text is shown in an alert and the player
                // stays on this result screen.
                if (p.TryGetValue("failure", out failure)) {
                    Alert.cautionDesc = failure.ToString();
                    MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
                    return;
                }

                // On success, the whole response parameter dictionary becomes the next battle's
                // boot data.
                MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleShipBattle, new BattleShipBattle.BootParam(p));
            };
            // Disables the service's own loading handling; the connect indicator is shown manually
            // right after the request.
            serv.isLoading = false;
            ProtocolManager.Request(serv);
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }
    }
}
