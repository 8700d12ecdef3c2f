/*
 * Shows the entry screen for players who have not joined yet: an area popup, an entry button, and
 * a state line that either counts down to the session or describes the event state. Show fills the
 * widgets from the TopData given to Init, and Update feeds the remaining seconds to the state line
 * every frame. The entry button reports the chosen area id through the callback supplied by the
 * screen controller.
 */
using UnityEngine;
using System.Linq;
using System;

namespace BattleShip
{
    public class BattleShipEntryView : MonoBehaviour
    {
        [SerializeField]
        private StateField stateField;

        [Serializable]
        private class StateField
        {
            [SerializeField]
            private UITable labelTable;
            [SerializeField]
            private GameObject timeViewer;
            [SerializeField]
            private GameObject descViewer;
            [SerializeField]
            private UILabel startTimeLabel;
            [SerializeField]
            private UILabel descLabel;
            /// <summary>
            /// True only while the countdown is on screen; once it turns false,
            /// UpdateRemainTimeLabel returns at once.
            /// </summary>
            bool isTimeShowing;
            int beforeSecond;
            /// <summary>
            /// Minute value shown last; the label is rewritten only when the newly computed minute
            /// differs from it.
            /// </summary>
            int lastMin;

            internal void Init(TopData data)
            {
                // The entry-only state shows the countdown. Every other state shows a text, and
                // NO_DATA uses the same finished text as FINISH.
                if (data.state == BattleShipState.ENTRY_ONLY)
                {
                    isTimeShowing = true;

                    timeViewer.gameObject.SetActive(true);
                    descViewer.gameObject.SetActive(false);
                    labelTable.Reposition();
                }
                else
                {
                    isTimeShowing = false;

                    timeViewer.gameObject.SetActive(false);
                    descViewer.gameObject.SetActive(true);

                    if (data.state == BattleShipState.IN_SESSION)
                    {
                        descLabel.text = Localization.Get("BTLSHP_IN_SESSION");
                    }
                    else if (data.state == BattleShipState.FINISH)
                    {
                        descLabel.text = Localization.Get("BTLSHP_FINISH");
                    }
                    else if (data.state == BattleShipState.NO_DATA)
                    {
                        descLabel.text = Localization.Get("BTLSHP_FINISH");
                    }
                }
            }

            internal void UpdateRemainTimeLabel(int second)
            {
                if (!isTimeShowing)
                {
                    return;
                }

                if (second < 0)
                {
                    second = 0;
                }
                // beforeSecond keeps its default of 0, so this branch fires when the clamped
                // countdown reaches zero. It switches the line to the in-session text, and
                // clearing isTimeShowing stops all later updates.
                if (beforeSecond == second)
                {
                    descLabel.text = Localization.Get("BTLSHP_IN_SESSION");
                    timeViewer.gameObject.SetActive(false);
                    descViewer.gameObject.SetActive(true);
                    isTimeShowing = false;
                    return;
                }
                // Example: 5400 seconds gives hour 1 and min 90 % 60 = 30, shown as 01:30; any
                // leftover seconds under a minute are dropped.
                int hour = second / 3600;
                int min = second / 60 % 60;

                // 毎フレーム監視するが1分毎に更新
                if (lastMin == min)
                {
                    return;
                }
                lastMin = min;
                startTimeLabel.text = string.Format("{0:00}:{1:00}", hour, min);

                labelTable.Reposition();

            }
        }
        [SerializeField]
        private UILabel entryDescLabel;
        [SerializeField]
        private UIScrollablePopupList areaList;
        [SerializeField]
        private GameObject entryButton;

        TopData data;
        Action<int> onEntryCallback;

        internal void Init(AssetBundleLoader loader, TopData data, Action<int> onEntryCallback)
        {
            this.data = data;
            this.onEntryCallback = onEntryCallback;
        }

        internal void Show()
        {
            gameObject.SetActive(true);
            this.stateField.Init(data);

            // With areas, the popup lists their names and starts with an empty value, so the
            // player has to pick one. Without areas, the popup is hidden and the entry button is
            // placed higher.
            if (0 < data.areaList.Count)
            {
                this.areaList.gameObject.SetActive(true);
                this.areaList.items = data.areaList.Select((area) => area.name).ToList();
                this.areaList.value = string.Empty;
                this.entryDescLabel.text = Localization.Get("BTLSHP_DESC_MANY_STAGE");
                this.entryButton.transform.localPosition = new Vector2(0, -258);
            }
            else
            {
                this.areaList.gameObject.SetActive(false);
                this.entryDescLabel.text = Localization.Get("BTLSHP_DESC_NO_STAGE");
                this.entryButton.transform.localPosition = new Vector2(0, -160);
            }

        }

        internal void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnTapEntryButton()
        {

            // Entry is refused in the finished and no-data states; any other state goes on to the
            // area check.
            if (data.state == BattleShipState.FINISH || data.state == BattleShipState.NO_DATA)
            {
                Alert.cautionDesc = Localization.Get("BTLSHP_OUT_OF_TERM");
                SceneManager.instance.AddScene(SceneId.Alert);
                return;
            }

            int aid = 0;

            // The area is found by matching the popup's selected name, so with duplicate names the
            // first one wins. With no areas at all, aid stays 0 and is still sent.
            if (0 < data.areaList.Count)
            {
                var area = data.areaList.FirstOrDefault((a) => a.name == areaList.value);
                if (area != null)
                {
                    aid = area.aid;
                }
                else
                {   // 選択してない
                    return;
                }
            }

            if (onEntryCallback != null)
            {
                onEntryCallback(aid);
            }
        }

        void Update()
        {
            // timeLimit was set from the server's remaining seconds when TopData loaded. The
            // difference is truncated to whole seconds and can go negative, which the state line
            // clamps to 0.
            stateField.UpdateRemainTimeLabel((int)(data.timeLimit - DateTime.UtcNow).TotalSeconds);
        }
    }
}
