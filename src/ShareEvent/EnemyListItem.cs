/*
 * Fills a fixed set of inspector-assigned enemy panels from a list of enemy detail records and
 * reports taps back to a listener. Assigning data refreshes every slot at once: slot i shows
 * record i. A tap handler finds the record through the pressed button's GameObject name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ShareEvent
{
    public class EnemyListItem: MonoBehaviour
    {
        [HideInInspector]
        public bool noUnit;

        public delegate void OnItemTap(EnemyListItem item, EnemyDetailInfo info);
        public OnItemTap onItemTap;

        [System.Serializable]
        class EnemyInfo
        {
            public GameObject panel;
            public UITexture texture;
            public UISprite bg;
            public UISprite rare;
            public UILabel name;
            public UILabel slain;
            public UILabel share;
        }
        [SerializeField]
        List<EnemyInfo> items = new List<EnemyInfo> ();

        private List<EnemyDetailInfo> _data;

        public List<EnemyDetailInfo> data { get { return _data;} 
            set {
                _data = value;
                // Slots past the end of the list are hidden, and so is every slot when data is
                // null; records beyond the slot count are never shown.
                for(int i=0; i<items.Count; i++) {
                    var item = items [i];
                    if (_data != null && i < _data.Count) {
                        item.panel.SetActive (true);
                        item.texture.mainTexture = _data [i].texture;
                        item.bg.spriteName = "thumbnail_rareenemy_" + _data [i].rare;
                        item.rare.spriteName = "other_rarity_" + _data [i].rare;
                        item.name.text = _data [i].name;
                        // Slain count is the sum of four counters, e.g. win 3, lose 1, s_win 2,
                        // s_lose 0 gives "6", followed by the times unit unless noUnit is set.
                        item.slain.text = string.Format ("{0}{1}", 
                            (_data [i].win + _data [i].lose + _data [i].s_win + _data [i].s_lose).ToString (),
                            noUnit ? string.Empty : Localization.Get ("CMN_TIMES_UNIT"));
                        item.share.text = string.Format ("{0}{1}", _data [i].s_count.ToString (),
                            noUnit ? string.Empty : Localization.Get ("CMN_TIMES_UNIT"));
                    } else {
                        item.panel.SetActive (false);
                    }
                }
            } 
        }

        public void OnPressButton(GameObject go) {
            if (onItemTap != null) {
                // The button's GameObject name must be the numeric slot index, e.g. "2" picks
                // _data[2]; a non-numeric name makes int.Parse throw.
                onItemTap.Invoke (this, _data [int.Parse (go.name)]);
            }
        }
    }
}
