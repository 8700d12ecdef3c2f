/*
 * Plays a battle ship battle. The scene receives a BootParam parsed from the battle response and
 * waits for its asset loader to finish. It then starts the battle from the parsed direction, and
 * on finish passes the parsed result data to the result scene.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BattleShip
{
    internal class BattleShipBattle : MonoBehaviour
    {
        [SerializeField]
        private AssetBundleLoader loader = null;
        [SerializeField]
        private BattleLoader battleLoader = null;
        private BootParam bootParam = null;
        private List<AudioClip> voiceClips = new List<AudioClip>();

        internal class BootParam
        {
            internal BattleData.BattleDirection direction = null;
            internal BattleShipResult.BootParam resultData = null;

            /// <summary>
            /// Both parts are optional; the result data is built with the direction parsed just
            /// above, so it receives null if the response has no battle entry.
            /// </summary>
            public BootParam(Dictionary<string, object> data)
            {
                object temp;
                if (data.TryGetValue("battle", out temp))
                {
                    direction = new BattleData.BattleDirection(temp as IDictionary<string, object>);
                }

                if (data.TryGetValue("result", out temp))
                {
                    resultData = new BattleShipResult.BootParam(direction, temp as IDictionary<string, object>);
                }
            }
        }

        public void OnStartScene(object param)
        {
            bootParam = param as BootParam;

            loader.Clear();

            loader.onLoad.Add(new EventDelegate(() =>
            {
                SceneManager.instance.HideLoading();

                PlayNaviVoice();

                battleLoader.BattleStart(
                    bootParam.direction,
                    0f,
                    0f,
                    false,
                    false,
                    false);

            }));
            loader.Load();
            SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }

        public void OnBattleFinished()
        {
            // バトル終了 --> リザルト
            SceneManager.instance.ChangeScene(SceneId.BattleShipResult, bootParam.resultData);
        }

        void PlayNaviVoice()
        {
            // With no clips nothing plays. Random.Range with integer bounds excludes the maximum,
            // so the picked index always lies between 0 and Count - 1.
            if (0 < voiceClips.Count)
            {
                // 音声が再生中なら止める
                SoundManager.instance.StopVoice();

                AudioClip voiceClip = voiceClips[UnityEngine.Random.Range(0, voiceClips.Count)];
                SoundManager.instance.PlayVoice(voiceClip);
            }
        }
    }
    
}
