/*
 * Turns the confirmation response for character composition into objects: the base character, the
 * material characters, the skill books, the CompInfo preview, an optional awakening record, costs
 * and four display strings. CancelSkillEvolution later edits the parsed preview in place and
 * records that it did so in isCancelSkillEvolution.
 */
namespace CompositionData {
    using System.Collections.Generic;
    using System;

    public class CompositionConfirm {
        public Char baseChara;
        public List<Char>  materials = new List<Char>();
        public List<SkillBook>  books = new List<SkillBook>();
        public CompInfo compInfo;
        public AwakeInfo awakeInfo;
        public int item;
        public int gran;
        public int coin;
        public string normal_rate_info;
        public string coin_rate_info;
        public string campaign_desc_normal;
        public string campaign_desc_coin;
        /// <summary>
        /// False after construction. Only CancelSkillEvolution sets it to true, and only when
        /// compInfo exists.
        /// </summary>
        public bool isCancelSkillEvolution;

        public CompositionConfirm(IDictionary<string, object> data) {
            object obj;

            if (data.TryGetValue("base", out obj)) {
                this.baseChara = new Char(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("chars", out obj)) {
                foreach (var t in obj as object[]) {
                    Char c = new Char(t as IDictionary<string, object>);
                    this.materials.Add(c);
                }
            }
            if (data.TryGetValue("skillbooks", out obj)) {
                foreach (var t in obj as object[]) {
                    SkillBook sk = new SkillBook(t as IDictionary<string, object>);
                    this.books.Add(sk);
                }
            }
            // compInfo stays null when there is no info key, which makes CancelSkillEvolution do
            // nothing.
            if (data.TryGetValue("info", out obj)) {
                this.compInfo = new CompInfo(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("awake_info", out obj)) {
                this.awakeInfo = new AwakeInfo(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("item", out obj)) {
                this.item = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("gran", out obj)) {
                this.gran = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("coin", out obj)) {
                this.coin = int.Parse(obj.ToString());
            }
            // The four text fields stay null, not empty, when their keys are missing.
            if (data.TryGetValue("normal_rate_info", out obj)) {
                this.normal_rate_info = obj.ToString();
            }
            if (data.TryGetValue("coin_rate_info", out obj)) {
                this.coin_rate_info = obj.ToString();
            }
            if (data.TryGetValue("campaign_desc_normal", out obj)) {
                this.campaign_desc_normal = obj.ToString();
            }
            if (data.TryGetValue("campaign_desc_coin", out obj)) {
                this.campaign_desc_coin = obj.ToString();
            }

            this.isCancelSkillEvolution = false;
        }
        
        /// <summary>
        /// Resets only base_skills; base_abilities keep their evolution values. Each BaseSkillInfo
        /// is changed in place, so anything holding the same compInfo sees the zeroed rate lists.
        /// With no compInfo, the flag also stays false.
        /// </summary>
        internal void CancelSkillEvolution() {
            if (this.compInfo == null) return;
            foreach (var skill in this.compInfo.base_skills) {
                skill.CancelSkillEvolution();
            }
            this.isCancelSkillEvolution = true;
        }
    }
}
