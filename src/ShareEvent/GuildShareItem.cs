/*
 * One row of a guild share list: it shows an enemy record, highlights rows whose enemy the current
 * player found, and counts down the time left before disabling the battle button. Setting data
 * fills the row and resets the countdown. Update then redraws the remaining time at most once per
 * whole second. The asset field has to be set before data, because the setter initialises the icon
 * from it.
 */
using UnityEngine;
using System;

namespace ShareEvent
{
    public class GuildShareItem: MonoBehaviour
    {
        [SerializeField]
        MonsterIcon icon;
        [SerializeField]
        UISprite rare;
        [SerializeField]
        UILabel enemyName;
        [SerializeField]
        UILabel finderName;
        [SerializeField]
        UILabel remain;
        [SerializeField]
        UISprite bgSprite;
        [SerializeField]
        Commons.LongTap battleButton;

        public delegate void OnItemTap(GuildShareItem item);
        public OnItemTap onItemTap;

        [HideInInspector]
        public MonsterIconAsset asset;

        private EnemyDetailInfo _data;
        long lastUpdate;
        long startTime;
        long remainTime;

        public EnemyDetailInfo data { get { return _data;} 
            set {
                _data = value;
                if (_data != null) {
                    // Blue background marks records whose discoverer uid matches the logged-in
                    // player.
                    if (MonoSingleton<DataManager>.instance.playerData != null && MonoSingleton<DataManager>.instance.playerData.uid == _data.d_uid) {
                        bgSprite.spriteName = "black_window_02_blue";
                    } else {
                        bgSprite.spriteName = "black_window";
                    }
                    icon.Init (asset, _data.eid, _data.attr, false);
                    rare.spriteName = "other_rarity_" + _data.rare;
                    enemyName.text = _data.name;
                    finderName.text = _data.discover;
                    remainTime = _data.remain;
                    startTime = _data.startTime;
                    // Zeroing lastUpdate makes the next Update redraw at once. The battle button
                    // is re-enabled because an expired earlier record may have disabled it.
                    lastUpdate = 0;
                    battleButton.isEnabled = true;
                }
            }
        }

        void Update()
        {
            if (_data == null)
                return;

            // Truncated to whole seconds, so the label is rewritten only when the second changes.
            var currtime = (long)Time.realtimeSinceStartup;
            if (lastUpdate == currtime)
                return;
            
            lastUpdate = currtime;
            // Elapsed time since startTime is compared with remainTime, so both must use the same
            // seconds-based clock.
            currtime -= startTime;
            if (currtime < remainTime) {
                // Only the largest nonzero unit is shown, e.g. 90061 seconds left reads as 1 day
                // and 3700 seconds as 1 hour.
                var ts = TimeSpan.FromSeconds (remainTime - currtime);
                if (ts.Days > 0) {
                    remain.text = Localization.Format ("CMN_REMAIN_DAYS_FORMAT", ts.Days);
                } else if (ts.Hours > 0) {
                    remain.text = Localization.Format ("CMN_REMAIN_HOURS_FORMAT", ts.Hours);
                } else if (ts.Minutes > 0) {
                    remain.text = Localization.Format ("CMN_REMAIN_MINUTES_FORMAT", ts.Minutes);
                } else {
                    remain.text = Localization.Format ("CMN_REMAIN_SECONDS_FORMAT", ts.Seconds);
                }
                    
            } else {
                // Checked so the end text and the disable happen once, not every second.
                if (battleButton.isEnabled) {
                    remain.text = Localization.Get ("CMN_REMAIN_END");
                    battleButton.isEnabled = false;
                }
            }
        }

        public void OnPressButton() {
            if (_data == null)
                return;
            
            if (onItemTap != null) {
                onItemTap.Invoke (this);
            }
        }
    }
}
