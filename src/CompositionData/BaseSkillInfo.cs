/*
 * Parses composition data for skills. BaseSkillInfo holds one base skill with its evolution
 * counters and rate list. CompInfo gathers the full preview of levels, costs, base skills and
 * material skills. Skill_and_Rate pairs a skill with two rates. Every skill id is resolved to a
 * Skill through the DataManager singleton during construction, so master data must be loaded
 * before these objects are built. CompInfo creates its own BaseSkillInfo and SkillBookInfo
 * children, and CompositionConfirm later calls CancelSkillEvolution on them.
 */
namespace CompositionData {
    using System.Collections.Generic;
    using MasterData;
    using System.Linq;

    public class Skill_and_Rate {
        public Skill master;
        public int gran_rate;
        public int coin_rate;
        public Skill_and_Rate(int skillid, int grate, int crate) {
            master = MonoSingleton<DataManager>.instance.GetSkill(skillid);
            gran_rate = grate;
            coin_rate = crate;
        }
    }

    public class BaseSkillInfo {
        public int skillid;
        public List<int> rate_list = new List<int>();
        public int evo_num;
        public int evo_judge;
        public Skill master;

        /// <summary>
        /// Starts at 1, and nothing in this class changes it.
        /// </summary>
        public int evo_check = 1;

        /// <summary>
        /// A null dictionary returns before any parsing or lookup. Every field keeps its default,
        /// master stays null and evo_check stays at 1.
        /// </summary>
        public BaseSkillInfo(IDictionary<string, object> data) {
            if (data == null) {
                return;
            }

            object obj;

            if (data.TryGetValue("skillid", out obj)) {
                this.skillid = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("evo_num", out obj)) {
                this.evo_num = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("evo_judge", out obj)) {
                this.evo_judge = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("rate_list", out obj)) {
                foreach (var t in obj as object[]) {
                    this.rate_list.Add(int.Parse(t.ToString()));
                }
            }

            // Runs after parsing so the lookup uses the parsed id. With no skillid key the id
            // stays 0, and 0 is what gets looked up.
            this.master = MonoSingleton<DataManager>.instance.GetSkill(this.skillid);
        }

        /// <summary>
        /// Zeros both evolution counters and replaces rate_list with a new list of the same length
        /// that holds only zeros, so [30, 50] becomes [0, 0]. Calling it a second time changes
        /// nothing.
        /// </summary>
        internal void CancelSkillEvolution() {
            this.evo_num = this.evo_judge = 0;
            // 進化材料に投入したスキルは全て進化に使わないようにする
            this.rate_list = this.rate_list.Select(r => r = 0).ToList();
        }
    }
    
    public class CompInfo {
        public List<int> exp = new List<int>();
        public List<int> lv = new List<int>();
        public int status;
        public List<BaseSkillInfo> base_abilities = new List<BaseSkillInfo>();
        public List<BaseSkillInfo> base_skills = new List<BaseSkillInfo>();

        public List<Skill>  material_abilities = new List<Skill>();
        public List<Skill>  material_skills = new List<Skill>();
        public List<SkillBookInfo>   ability_books = new List<SkillBookInfo>();
        public List<SkillBookInfo>   skill_books = new List<SkillBookInfo>();

        public List<int> prices = new List<int>();
        public List<int> medals = new List<int>();
        public List<int> coinrates = new List<int>();
        
        /// <summary>
        /// The integer lists exp, lv, prices, medals and coinrates are copied in array order. The
        /// keys price_list, medal_list and coin_rate feed fields with different names.
        /// </summary>
        public CompInfo(IDictionary<string, object> data) {
            object obj;
            object[] ary = null;
            int ii = 0;

            if (data.TryGetValue("exp", out obj)) {
                ary = obj as object[];
                for (ii = 0; ii < ary.Length; ii++) {
                    this.exp.Add(int.Parse(ary[ii].ToString()));
                }
            }
            if (data.TryGetValue("lv", out obj)) {
                ary = obj as object[];
                for (ii = 0; ii < ary.Length; ii++) {
                    this.lv.Add(int.Parse(ary[ii].ToString()));
                }
            }
            if (data.TryGetValue("price_list", out obj)) {
                foreach (var t in obj as object[]) {
                    this.prices.Add(int.Parse(t.ToString()));
                }
            }
            if (data.TryGetValue("medal_list", out obj)) {
                foreach (var t in obj as object[]) {
                    this.medals.Add(int.Parse(t.ToString()));
                }
            }
            if (data.TryGetValue("coin_rate", out obj)) {
                foreach (var t in obj as object[]) {
                    this.coinrates.Add(int.Parse(t.ToString()));
                }
            }
            if (data.TryGetValue("status", out obj)) {
                this.status = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("base_abilities", out obj)) {
                foreach (var t in obj as object[]) {
                    this.base_abilities.Add(new BaseSkillInfo(t as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("base_skills", out obj)) {
                foreach (var t in obj as object[]) {
                    this.base_skills.Add(new BaseSkillInfo(t as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("ability_books", out obj)) {
                foreach (var t in obj as object[]) {
                    this.ability_books.Add(new SkillBookInfo(t as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("skill_books", out obj)) {
                foreach (var t in obj as object[]) {
                    this.skill_books.Add(new SkillBookInfo(t as IDictionary<string, object>));
                }
            }
            // An id for which GetSkill returns null is dropped. material_abilities can therefore
            // be shorter than the source array, and its positions need not line up with it.
            if (data.TryGetValue("material_abilities", out obj)) {
                foreach (var t in obj as object[]) {
                    var skill = MonoSingleton<DataManager>.instance.GetSkill(int.Parse(t.ToString()));
                    if (skill != null) {
                        this.material_abilities.Add(skill);
                    }
                }
            }
            // Uses the same rule of dropping unresolved ids as material_abilities.
            if (data.TryGetValue("material_skills", out obj)) {
                foreach (var t in obj as object[]) {
                    var skill = MonoSingleton<DataManager>.instance.GetSkill(int.Parse(t.ToString()));
                    if (skill != null) {
                        this.material_skills.Add(skill);
                    }
                }
            }
        }
    }
}
