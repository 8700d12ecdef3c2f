/*
 * Turns a confirmation response for accessory composition into objects: the base accessory, the
 * material accessories, an optional awakening record and the cost figures. exp, lv, price and
 * status sit inside a nested info dictionary, while gran and rate sit at the top level.
 */
namespace CompositionData {
    using System.Collections.Generic;

    public class CompositionAccsConfirm {
        public Accessory baseAccs;
        public List<Accessory>  accessories = new List<Accessory>();
        public AwakeInfo awakeInfo;
        public int exp;
        public int level;
        public int price;
        public int status;
        public int gran;
        /// <summary>
        /// Stays 1 when the response has no rate key; every other number defaults to 0.
        /// </summary>
        public int rate = 1;
        
        public CompositionAccsConfirm(IDictionary<string, object> data) {
            object obj;

            if (data.TryGetValue("base", out obj)) {
                this.baseAccs = new Accessory(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("equips", out obj)) {
                foreach (var t in obj as object[]) {
                    this.accessories.Add(new Accessory(t as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("info", out obj)) {
                // The info value must be a dictionary. Only its four keys are read, and the lv key
                // is stored in level.
                IDictionary<string, object> dic = obj as IDictionary<string, object>;
                if (dic.TryGetValue("exp", out obj)) {
                    this.exp = int.Parse(obj.ToString());
                }
                if (dic.TryGetValue("lv", out obj)) {
                    this.level = int.Parse(obj.ToString());
                }
                if (dic.TryGetValue("price", out obj)) {
                    this.price = int.Parse(obj.ToString());
                }
                if (dic.TryGetValue("status", out obj)) {
                    this.status = int.Parse(obj.ToString());
                }
            }
            // awakeInfo stays null when awake_info is absent.
            if (data.TryGetValue("awake_info", out obj)) {
                this.awakeInfo = new AwakeInfo(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("gran", out obj)) {
                this.gran = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("rate", out obj)) {
                this.rate = int.Parse(obj.ToString());
            }
        }
    }
}
