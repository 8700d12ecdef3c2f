/*
 * Turns the result of an executed accessory composition into objects. CompositionAccsExecute reads
 * the updated accessory and the awakening and evolution counters, and hands the nested up_info
 * dictionary to UpInfo. UpInfo holds before and after values for experience, experience rate and
 * level, plus the stat gains; CompositionExecute builds it as well. An absent key leaves its field
 * at 0.
 */
namespace CompositionData {
    using System.Collections.Generic;

    /// <summary>
    /// Every field is read independently: after_lv is taken as sent, not computed from before_lv
    /// and up_lv.
    /// </summary>
    public class UpInfo {
        public long mid;
        public int before_exp;
        public int after_exp;
        public int before_exp_rate;
        public int after_exp_rate;
        public int before_lv;
        public int after_lv;
        public int up_lv;
        public int up_hp;
        public int up_atk;
        public int up_def;
        public int up_agi;

        public UpInfo(IDictionary<string, object> data) {
            object obj;

            // mid is the only long field, so it is parsed with long.Parse. Every other field here
            // uses int.Parse, which throws OverflowException above int.MaxValue.
            if (data.TryGetValue("mid", out obj)) {
                this.mid = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("before_exp", out obj)) {
                this.before_exp = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("after_exp", out obj)) {
                this.after_exp = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("before_exp_rate", out obj)) {
                this.before_exp_rate = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("after_exp_rate", out obj)) {
                this.after_exp_rate = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("before_lv", out obj)) {
                this.before_lv = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("after_lv", out obj)) {
                this.after_lv = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("up_lv", out obj)) {
                this.up_lv = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("up_hp", out obj)) {
                this.up_hp = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("up_atk", out obj)) {
                this.up_atk = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("up_def", out obj)) {
                this.up_def = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("up_agi", out obj)) {
                this.up_agi = int.Parse(obj.ToString());
            }
        }
    }

    /// <summary>
    /// baseAccs is read from the equip key here, while CompositionAccsConfirm reads it from base.
    /// </summary>
    public class CompositionAccsExecute {
        public Accessory baseAccs;
        public UpInfo up_info;
        public int maxlevel_cnt;
        public int awake_cnt;
        public int before_awake;
        public int after_awake;
        public int ability_evo_cnt;

        /// <summary>
        /// Keys are read in a fixed order, but no key depends on another, so the order can change
        /// freely.
        /// </summary>
        public CompositionAccsExecute(IDictionary<string, object> data) {
            object obj;

            if (data.TryGetValue("equip", out obj)) {
                this.baseAccs = new Accessory(obj as IDictionary<string, object>);
            }
            // up_info stays null when its key is absent, so readers must check it before use.
            if (data.TryGetValue("up_info", out obj)) {
                this.up_info = new UpInfo(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("maxlevel_cnt", out obj)) {
                this.maxlevel_cnt = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("awake_cnt", out obj)) {
                this.awake_cnt = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("before_awake", out obj)) {
                this.before_awake = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("after_awake", out obj)) {
                this.after_awake = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("ability_evo_cnt", out obj)) {
                this.ability_evo_cnt = int.Parse(obj.ToString());
            }
            
        }

    }
}
