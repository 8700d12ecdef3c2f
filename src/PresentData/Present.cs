/*
 * Present-box data models parsed from server dictionaries. Item extends the shared bonus item with
 * ids, level, dates, a disable flag, price and a selection flag used in sell mode. ItemLimitOver
 * holds a name and count. ItemFilter carries a configurable ticket filter with localized defaults.
 */
using BonusData;
using System.Collections.Generic;
using UnityEngine;

namespace PresentData
{
    public class Item : BonusData.Item
    {
        public int id;
        public string cid;

        public int level;

        public int rare;
        public string date;
        public string limdate;
        public int disable;
        public int price;

        /// <summary>
        /// Set elsewhere while selling; PresentItem.UpdateSelectStatus reads it to pick the label
        /// and mask.
        /// </summary>
        public bool selected;

        public Item(Loaders loaders, IDictionary<string, object> data) : base(loaders, data)
        {
            object obj;

            // Each field is set only when its key exists. Numeric keys go through int.Parse, which
            // throws on non-integer text.
            if (data.TryGetValue("id", out obj)) { this.id = int.Parse(obj.ToString()); }
            if (data.TryGetValue("cid", out obj)) { this.cid = obj.ToString(); }
            if (data.TryGetValue("level", out obj)) { this.level = int.Parse(obj.ToString()); }
            if (data.TryGetValue("sndtime", out obj)) { this.date = obj.ToString(); }
            if (data.TryGetValue("limtime", out obj)) { this.limdate = obj.ToString(); }
            if (data.TryGetValue("disable", out obj)) { this.disable = int.Parse(obj.ToString()); }
            if (data.TryGetValue("price", out obj)) { this.price = int.Parse(obj.ToString()); }

            // Rarity comes from master data by mid, only for CARD and EQUIPMENT; every other
            // category keeps rare 0.
            if (category == ITEMCATEGORY.CARD)
            {
                var master = MonoSingleton<DataManager>.instance.GetCharacter(mid);
                this.rare = master.rare;
            }
            else if (category == ITEMCATEGORY.EQUIPMENT)
            {
                var master = MonoSingleton<DataManager>.instance.GetEquipment(mid);
                this.rare = master.rare;
            }
        }
    }

    public class ItemLimitOver
    {
        public string name;
        public int num;
        public ItemLimitOver(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("name", out obj)) { this.name = obj.ToString(); }
            if (data.TryGetValue("num", out obj)) { this.num = int.Parse(obj.ToString()); }
        }
    }

    public class ItemFilter
    {
        /// <summary>
        /// Defaults apply until Load finds the matching key; Localization.Get runs when the object
        /// is constructed.
        /// </summary>
        public int mid = 700001;
        public string name = Localization.Get("CMN_BATTLE_TICKET");
        public string toggleName = Localization.Get("CMN_BATTLE_N_TICKET");
        public ItemFilter() { }
        public void Load(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("mid", out obj)) { this.mid = int.Parse(obj.ToString()); }
            if (data.TryGetValue("name", out obj)) { this.name = obj.ToString(); }
            if (data.TryGetValue("tname", out obj)) { this.toggleName = obj.ToString(); }
        }
    }
}
