/*
 * Shows the result of a multi-battle. IsReady resets the two sub-panels and the bonus lists and
 * queues the icon, voice and background-effect assets from resultData. It also parses the optional
 * "bonus" dictionary into three lists, then starts loading. OnLoadAsset hands off to OnShowReady,
 * and OnActive fills the player and enemy rows, plays the Spine background loop and plays the
 * optional voice. The bonus rows are built only the first time the second panel is opened, guarded
 * by bonusInit. The buttons send friend requests, replay an enemy battle, and continue either to
 * room creation or home. OnInActive releases row data, assets and the created children.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ProtocolService;
using Commons;

namespace MultiBattle
{
    public class MultiBattleBattleResult : MultiBattlePanel
    {
        [SerializeField]
        AssetBundleLoader loader;
        [SerializeField]
        GameObject panel1;
        [SerializeField]
        GameObject panel2;
        [SerializeField]
        UISprite titleSprite;
        [SerializeField]
        UIScrollView scrollView;
        [SerializeField]
        UITable table;
        [SerializeField]
        GameObject itemPrefab;
        [SerializeField]
        GameObject userItemPrefab;
        [SerializeField]
        UISlider slider;
        [SerializeField]
        UIScrollView totalScrollView;
        [SerializeField]
        GameObject totalItemPrefab;
        [SerializeField]
        UIGrid totalGrid;
        [SerializeField]
        UISlider totalSlider;
        [SerializeField]
        SpineUtility spineEffect;
        [SerializeField]
        GameObject maskPanel;

        [SerializeField]
        List<PlayerResult> players = new List<PlayerResult>();
        [SerializeField]
        List<EnemyResult> enemies = new List<EnemyResult>();

        /// <summary>
        /// Built on the same loader as the icon assets, so bonus assets load in the same pass. It
        /// is shared with every bonus row.
        /// </summary>
        BonusData.Loaders loaders;
        List<BattleBonus> bonuses = new List<BattleBonus>();
        List<UserBonus> user_bonuses = new List<UserBonus>();
        List<BonusData.Item> totals = new List<BonusData.Item>();

        CharacterIconAsset charaAsset;
        MonsterIconAsset monsterAsset;
        /// <summary>
        /// Keeps InitBonusItem from rebuilding rows when the bonus panel is opened again. IsReady
        /// resets it for each new result.
        /// </summary>
        bool bonusInit = false;

        public override bool IsFooter() { return false; }
        /// <summary>
        /// Returns false because the panel is shown only after loading ends, through OnLoadAsset.
        /// </summary>
        public override bool IsReady()
        {
            bonusInit = false;
            panel1.SetActive(true);
            panel2.SetActive(false);

            bonuses.Clear();
            user_bonuses.Clear();
            totals.Clear();

            // The loader is cleared before queueing. The helper assets are created once and reused
            // until OnInActive sets them to null.
            loader.Clear();

            if (loaders == null)
                loaders = new BonusData.Loaders(loader);
            if (charaAsset == null)
                charaAsset = new CharacterIconAsset(loader);
            if (monsterAsset == null)
                monsterAsset = new MonsterIconAsset(loader);

            foreach (var data in resultData.results)
            {
                if (data.user.favorite.mid != 0)
                    charaAsset.AddLoadMasterId(data.user.favorite.mid);

                // An NPC favorite goes to the monster or the character icon set depending on
                // isMonster. An id of 0 means no icon.
                if (data.npc.favorite.mid != 0)
                {
                    if (data.npc.favorite.isMonster)
                        monsterAsset.AddLoadMasterId(data.npc.favorite.mid);
                    else
                        charaAsset.AddLoadMasterId(data.npc.favorite.mid);
                }
            }

            if (resultData.e_voice != 0)
            {
                // Navigator id and voice id make the file name: naviid 7 and e_voice 12 give
                // "voice/7_012". OnActive rebuilds the same name to fetch the clip.
                var path = string.Format("{0}_{1:000}", resultData.naviid, resultData.e_voice);
                loader.Add("voice/" + path);
            }

            // Each of "bonuses", "user_bonuses" and "totals" is optional. Each array element is
            // parsed as a dictionary into its own list.
            if (resultData.data.ContainsKey("bonus"))
            {
                var json = resultData.data["bonus"];
                var bonusObj = json as IDictionary<string, object>;
                if (bonusObj != null)
                {
                    if (bonusObj.ContainsKey("bonuses"))
                    {
                        var array = bonusObj["bonuses"] as object[];
                        foreach (var item in array)
                        {
                            bonuses.Add(new BattleBonus(loaders, item as IDictionary<string, object>));
                        }
                    }
                    if (bonusObj.ContainsKey("user_bonuses"))
                    {
                        var array = bonusObj["user_bonuses"] as object[];
                        foreach (var item in array)
                        {
                            user_bonuses.Add(new UserBonus(loaders, item as IDictionary<string, object>));
                        }
                    }
                    if (bonusObj.ContainsKey("totals"))
                    {
                        var array = bonusObj["totals"] as object[];
                        foreach (var item in array)
                        {
                            totals.Add(new BonusData.Item(loaders, item as IDictionary<string, object>));
                        }
                    }
                }
            }

            // 背景エフェクトの読み込み
            loader.Add(resultData.win ? "battle/result/win_2" : "battle/result/lose_2");

            // Loading stays visible until OnActive hides it.
            SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
            // ロード開始
            EventDelegate.Set(loader.onLoad, OnLoadAsset);
            loader.Load();

            return false;
        }

        public override void OnLoadAsset()
        {
            OnShowReady();
        }

        public override void OnActive()
        {
            SceneManager.instance.HideLoading(0);

            // The title is set on every activation: level 5 gives "multi_imgtxt_05".
            titleSprite.spriteName = string.Format("multi_imgtxt_{0:00}", roomStatus.level);
            titleSprite.MakePixelPerfect();

            // Row i shows results[i]. Rows past the number of results get their data and friend
            // callback cleared.
            for (int i = 0; i < players.Count; ++i)
            {
                var item = players[i];
                item.myUID = DataManager.instance.playerData.uid;
                if (i < resultData.results.Count)
                {
                    item.onPressFriend = OnPressFriend;
                    item.asset = charaAsset;
                    item.data = resultData.results[i];
                }
                else
                {
                    item.onPressFriend = null;
                    item.data = null;
                }
            }
            // Enemy rows use the same result index as player rows, so each result fills one player
            // row and one enemy row.
            for (int i = 0; i < enemies.Count; ++i)
            {
                var item = enemies[i];
                if (i < resultData.results.Count)
                {
                    item.onPressReplay = OnPressReplay;
                    item.chAsset = charaAsset;
                    item.mnAsset = monsterAsset;
                    item.data = resultData.results[i];
                }
                else
                {
                    item.onPressReplay = null;
                    item.data = null;
                }
            }

            // 背景エフェクトの設定
            string path;
            string anime;
            if (resultData.win)
            {
                path = "battle/result/win_2";
                // Gives "win04"; the played animation is "win04_loop", or "lose01_loop" after a
                // defeat.
                anime = string.Format("win{0:00}", 4);
            }
            else
            {
                path = "battle/result/lose_2";
                anime = "lose01";
            }
            // 背景エフェクトの再生
            SpineUtility.SpineAssetDirect direct = new SpineUtility.SpineAssetDirect(path, "skeleton");
            // Builds the effect from the skeleton queued in IsReady. sortingOrder 1 sets its draw
            // order.
            spineEffect.Create(SpineUtility.Load(direct, loader), string.Empty, null, -1);
            spineEffect.sortingOrder = 1;
            spineEffect.SetAnimation(anime + "_loop", true);

            if (resultData.e_voice != 0)
            {
                var name = string.Format("{0}_{1:000}", resultData.naviid, resultData.e_voice);
                // A missing clip gives null, and then nothing is played.
                var voice = loader.LoadObject("voice/" + name, name) as AudioClip;
                if (voice != null)
                    SoundManager.instance.PlayMultiVoice(voice);
            }
        }

        // フレーム遅延後の処理
        void NextFrame()
        {
            maskPanel.SetActive(false);
        }

        /// <summary>
        /// Sends a friend request for that row's user. The reply's status chooses the alert text,
        /// and a missing status counts as 0, success.
        /// </summary>
        public void OnPressFriend(PlayerResult item)
        {
            DefaultService service = new DefaultService();
            service.url = "friend/appreq/";
            service.request.param.Add("friendid", item.data.user.uid);
            service.onRecieveResponse += (ProtocolServiceBase response)=> {
                var param = response.responseObject.param;
                var status = 0;
                object obj;
                if (param.TryGetValue("status", out obj))
                    status = int.Parse(obj.ToString());

                switch (status)
                {
                    case 0: // 申請に成功
                        Alert.cautionDesc = Localization.Format("FRND_APPLY_FORMAT", item.data.user.uname, Environment.NewLine);
                        break;
                    case 1: // すでに、登録されている
                        Alert.cautionDesc = Localization.Get("FRND_REGISTER_ALREADY");
                        break;
                    case 2: // フレンド最大で申請できない
                        Alert.cautionDesc = Localization.Get("FRND_MAX_MYSELF");
                        break;
                    case 3: // 送信先のフレンド最大で申請できない
                        Alert.cautionDesc = Localization.Get("FRND_MAX_OTHER");
                        break;
                    case 4: // 申請期間が過ぎています
                        Alert.cautionDesc = Localization.Get("FRND_APPLY_PERIOD");
                        break;
                    default:
                        Alert.cautionDesc = Localization.Get("FRND_APPLY_ERROR");
                        break;
                }
                // The alert scene shows whichever text the switch stored in Alert.cautionDesc.
                SceneManager.instance.AddScene(SceneId.Alert);
            };
            ProtocolManager.Request(service);
        }
        /// <summary>
        /// Replays only when the result holds battle data.
        /// </summary>
        public void OnPressReplay(EnemyResult item)
        {
            if (item.data.direct != null)
                ExecuteBattle(item.data.direct);
        }

        public override void OnBattleFinished()
        {
        }

        public void OnPressButton(GameObject go)
        {
            switch (go.name)
            {
                // "touch" opens the bonus panel and builds its rows the first time; "return" goes
                // back to the result panel.
                case "touch":
                    panel1.SetActive(false);
                    panel2.SetActive(true);
                    InitBonusItem();
                    break;
                case "return":
                    panel1.SetActive(true);
                    panel2.SetActive(false);
                    break;
                case "ok":
                    // オーナーで残りチケットが足りていたら、枠を立てるか確認する
                    if (roomOwner == OWNERSHIP.OWNER && battleData.ticket >= battleTicket)
                    {
                        // Asks only an owner who still has enough tickets: 3 tickets against a
                        // cost of 2 asks, 1 ticket skips straight to "no".
                        MultiBattlePopup.ShowTicket(battleData.ticket, battleTicket, OnCloseTicketConfirm);
                    }
                    else 
                    {
                        OnCloseTicketConfirm("no");
                    }
                    break;
            }
        }
        /// <summary>
        /// "yes" opens room creation. Any other value returns home with the "reload" parameter.
        /// </summary>
        void OnCloseTicketConfirm(object obj)
        {
            SceneManager.instance.ShowHeader(false);
            if (obj.ToString() == "yes")
            {
                SetContent(CONTENT.ROOMCREATE);
            }
            else {
                // はいならば枠を建てる、いいえならホーム画面に戻る
                SetContent(CONTENT.HOME, "reload");
            }
        }

        /// <summary>
        /// Fills the table with battle bonus rows followed by user bonus rows, and the grid with
        /// totals. Old children are destroyed first, then layout, scroll position and sliders are
        /// reset to the top.
        /// </summary>
        void InitBonusItem()
        {
            if (bonusInit)
                return;

            bonusInit = true;
            NGUITools.DestroyChildren(table.transform);
            foreach (var bonus in bonuses)
            {
                GameObject obj = NGUITools.AddChild(table.gameObject, itemPrefab);
                MultiBattleBonusItem item = obj.GetComponent<MultiBattleBonusItem>();
                item.loaders = loaders;
                item.data = bonus;
            }
            foreach (var bonus in user_bonuses)
            {
                GameObject obj = NGUITools.AddChild(table.gameObject, userItemPrefab);
                MultiBattleUserBonusItem item = obj.GetComponent<MultiBattleUserBonusItem>();
                item.loaders = loaders;
                item.data = bonus;
            }
            table.Reposition();
            scrollView.ResetPosition();
            slider.value = 0f;

            NGUITools.DestroyChildren(totalGrid.transform);
            foreach (var total in totals)
            {
                GameObject obj = NGUITools.AddChild(totalGrid.gameObject, totalItemPrefab);
                MultiBattleTotalItem item = obj.GetComponent<MultiBattleTotalItem>();
                item.loaders = loaders;
                item.data = total;
            }
            totalGrid.Reposition();
            totalScrollView.ResetPosition();
            totalSlider.value = 0f;
        }

        public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
        {
            // Binds a reused row to bonuses[realIdx]. realIdx must be below bonuses.Count.
            obj.GetComponent<MultiBattleBonusItem>().data = bonuses[realIdx];
        }

        public override void OnInActive()
        {
            // Releases the effect and row references so nothing from this result is held after the
            // panel closes.
            spineEffect.Reset();
            foreach (var player in players)
            {
                player.asset = null;
                player.data = null;
            }
            foreach (var enemy in enemies)
            {
                enemy.chAsset = null;
                enemy.mnAsset = null;
                enemy.data = null;
            }
            NGUITools.DestroyChildren(table.transform);
            NGUITools.DestroyChildren(totalGrid.transform);
            // Nulling the helpers makes the next IsReady create fresh ones over the cleared
            // loader.
            loaders = null;
            charaAsset = null;
            monsterAsset = null;
        }
    }
}
