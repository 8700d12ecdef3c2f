/*
 * Represents one party and its character slots, built either as a blank placeholder from an id or
 * from a data dictionary. The dictionary constructor parses numbers with int.Parse and treats any
 * nonzero main or defense value as true. It builds each Char with this party and a 1-based slot
 * index, and can queue icon loads. Slots whose cid is empty or "0" count as vacant.
 */
using System.Collections.Generic;
using System.Linq;

namespace PartyData
{
    public class Party
    {
        public int pid;  // party id
        public string name;
        public int bpt;	// battle point
        public bool is_main;  //main party
        public bool is_empty;
        public bool is_changed;
        public bool is_defense;
        public List<Char> chars = new List<Char>();

        /// <summary>
        /// 空のデータ
        /// </summary>
        public Party(int id)
        {
            this.pid = id;
            this.name = string.Empty;
            this.bpt = 0;
            // Only this constructor sets is_empty, so parties built from data report false even
            // with no chars.
            this.is_empty = true;
        }

        /// <summary>
        /// 取得
        /// </summary>
        public Party(AssetBundleLoader loader, IDictionary<string, object> data, CharacterIconAsset asset = null)
        {
            object obj;
            if (data.TryGetValue("pid", out obj))
                this.pid = int.Parse(obj.ToString());
            if (data.TryGetValue("name", out obj))
                this.name = obj.ToString();
            if (data.TryGetValue("bpt", out obj))
                this.bpt = int.Parse(obj.ToString());
            if (data.TryGetValue("main", out obj))
                this.is_main = int.Parse(obj.ToString()) == 0 ? false : true;
            if (data.TryGetValue("defense", out obj))
                this.is_defense = int.Parse(obj.ToString()) == 0 ? false : true;
            if (data.TryGetValue("chars", out obj))
            {
                // Slot numbers start at 1, so the first entry in chars gets index 1.
                int idx = 1;
                foreach (var c in obj as object[])
                {
                    var ch = new Char(this, loader, c as IDictionary<string, object>, idx++);
                    this.chars.Add(ch);

                    // Icon loads are queued only when an asset is given and the slot has a nonzero
                    // mid.
                    if (asset != null && ch.mid != 0)
                    {
                        asset.AddLoadMasterId(ch.mid);
                    }
                }
            }
        }

        /// <summary>
        /// キャラがすべて空か
        /// </summary>
        public bool is_charaEmpty
        {
            // All returns true for an empty list, so a party with no slots counts as char-empty.
            get { return chars.All(chara => (string.IsNullOrEmpty(chara.cid) || chara.cid == "0")); }
        }

        /// <summary>
        /// キャラ取得
        /// </summary>
        public Char GetChar(int idx)
        {
            try
            {
                return this.chars[idx];
            }
            catch (System.Exception)
            {
            }
            // An out-of-range index gives null rather than an exception, so callers must check for
            // null.
            return null;
        }

        /// <summary>
        /// パーティ名取得
        /// </summary>
        public string GetName()
        {
            string str = this.name;
            if (string.IsNullOrEmpty(str))
            {
                // Example: an unnamed party with pid 3 gets the localized text followed by "3".
                str = Localization.Get("NONAMEPARTY") + this.pid.ToString();
            }
            return str;
        }

        /// <summary>
        /// キャラIDでキャラを取得する
        /// </summary>
        public Dictionary<string, Char> GetCharMap()
        {
            var result = new Dictionary<string, Char>();
            foreach (var chara in this.chars)
            {
                if (!string.IsNullOrEmpty(chara.cid) && chara.cid != "0")
                {
                    // Dictionary.Add throws ArgumentException if two slots share the same cid.
                    result.Add(chara.cid, chara);
                }
            }
            return result;
        }
    }
}
