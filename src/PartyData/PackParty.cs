/*
 * Parses a dictionary that describes an automatically built party into id lists and display texts,
 * then queues asset loads for the listed master ids. The constructor first fills desc and the
 * caution texts with localized defaults, and matching keys in data then override them. manual_desc
 * stays null when its key is missing. Only c_mids and e_mids feed AddAsset, while cids and eids
 * are just exposed and stay empty lists when their keys are absent.
 */
using System.Collections.Generic;

namespace PartyData
{
    public class PackParty
    {
        private List<string> c_mids = new List<string>();
        private List<string> e_mids = new List<string>();

        public List<string> cids = new List<string>();
        public List<string> eids = new List<string>();

        public PackParty(IDictionary<string, object> data)
        {
            // Defaults are set before the keys are read, so values present in data take
            // precedence.
            this.desc = Localization.Get("PARTY_MAKED_UP");
            this.caution_title = Localization.Get("PARTY_AUTO_MAKE_TITLE");
            this.caution_desc = Localization.Get("PARTY_AUTO_MAKE_CAUTION");
            object obj;
            if (data.TryGetValue("c_mids", out obj))
            {
                // Splits on commas and drops empty pieces, so "1,,2" yields two entries and an
                // empty string yields an empty list.
                string[] ss = obj.ToString().Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
                this.c_mids = new List<string>(ss);
            }
            if (data.TryGetValue("e_mids", out obj))
            {
                string[] ss = obj.ToString().Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
                this.e_mids = new List<string>(ss);
            }
            if (data.TryGetValue("cids", out obj))
            {
                string[] ss = obj.ToString().Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
                this.cids = new List<string>(ss);
            }
            if (data.TryGetValue("eids", out obj))
            {
                string[] ss = obj.ToString().Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
                this.eids = new List<string>(ss);
            }
            if (data.TryGetValue("desc", out obj))
            {
                this.desc = obj.ToString();
            }
            if (data.TryGetValue("manual_desc", out obj))
            {
                this.manual_desc = obj.ToString();
            }
            if (data.TryGetValue("caution_title", out obj))
            {
                caution_title = obj.ToString();
            }
            if (data.TryGetValue("caution_desc", out obj))
            {
                caution_desc = obj.ToString();
            }
        }

        public string desc
        {
            get;
            // Only this class or a subclass can change these texts after construction.
            protected set;
        }
        public string manual_desc
        {
            get;
            protected set;
        }
        public string caution_title
        {
            get;
            protected set;
        }
        public string caution_desc
        {
            get;
            protected set;
        }

        /// <summary>
        /// アセットに登録する
        /// </summary>
        public void AddAsset(AssetBundleLoader loader)
        {
            // A new CharacterIconAsset is built from the loader on each call, and the icon ids are
            // registered through it.
            CharacterIconAsset charaIconAsset = new CharacterIconAsset(loader);

            foreach (string mid in c_mids)
            {
                // Non-numeric or out-of-range ids throw here, and any ids after that one are not
                // queued.
                charaIconAsset.AddLoadMasterId(long.Parse(mid));
                // The path is "char/" followed by the raw id string, for example "char/12" for id
                // "12".
                loader.Add(new List<string>{ "char/" + mid }  );

                // キャラプレートの読み込み情報のreplace
                CharacterPlateAsset.AddLoadMasterId(loader, int.Parse(mid));
            }
            foreach (string mid in e_mids)
            {
                // Accessory ids are parsed with int.Parse, so they must fit in an int.
                AccessaryPlateAsset.AddLoadMasterId(loader, int.Parse(mid));
            }
        }
    }
}
