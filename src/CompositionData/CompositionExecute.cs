/*
 * Turns the result of an executed character composition into objects and prepares the slot
 * selection that follows. The constructor reads the updated character, the skill books, the
 * counters and the ability and skill lists. It wraps each list entry in Skill_and_New, works out
 * how many entries exceed the available slots, and then calls CreateInitialSelect. Selection state
 * lives in selectedAbilities and selectedSkills, which CreateInitialSelect rebuilds from the
 * entries the response already flagged, ordered by their flag value.
 */
namespace CompositionData {
    using System.Collections.Generic;
    using System;
    using MasterData;

    public class CompositionExecute {
        public Char baseChara;

        public int maxlevel_cnt;
        public int awake_cnt;
        public int ability_slot_num;
        public int skill_slot_num;
        /// <summary>
        /// The number of entries beyond the slot count that have to be removed; stays 0 when the
        /// list fits.
        /// </summary>
        public int delete_ability_num;
        public int delete_skill_num;
        public UpInfo up_info;
        public int before_awake;
        public int after_awake;
        public int ability_evo_cnt;
        public int num_sk_blankbook;
        public int num_ab_blankbook;

        public List<Skill_and_New> abilities = new List<Skill_and_New>();
        public List<Skill_and_New> skills = new List<Skill_and_New>();
        
        /// <summary>
        /// Copied in array order from their own keys and never compared with the slot counts.
        /// </summary>
        public List<int> open_ability_slot = new List<int>();
        public List<int> open_skill_slot = new List<int>();
        public List<SkillBookInfo>   skill_books = new List<SkillBookInfo>();
        public List<SkillBookInfo>   ability_books = new List<SkillBookInfo>();

        public List<Skill_and_New> selectedAbilities = new List<Skill_and_New>();
        public List<Skill_and_New> selectedSkills = new List<Skill_and_New>();
        
        public int ability_skip;
        public int skill_skip;
        public bool god_flg;
        public int medal;
        public int medal_hit_flg;
        
        public bool abilitySelected;
        public bool skillSelected;
        public bool initSelect;

        /// <summary>
        /// A key absent from data leaves numbers at 0, lists empty, and baseChara and up_info null.
        /// </summary>
        public CompositionExecute(IDictionary<string, object> data) {
            object obj;

            object[] ary = null;
            int sk_id = 0;
            int init_type = 0;
            int init = 0;

            if (data.TryGetValue("card", out obj)) {
                this.baseChara = new Char(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("skillbooks", out obj)) {
                foreach (var t in obj as object[]) {
                    this.skill_books.Add(new SkillBookInfo(t as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("ability_books", out obj)) {
                foreach (var t in obj as object[]) {
                    this.ability_books.Add(new SkillBookInfo(t as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("maxlevel_cnt", out obj)) {
                this.maxlevel_cnt = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("awake_cnt", out obj)) {
                this.awake_cnt = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("ability_slot_num", out obj)) {
                this.ability_slot_num = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("skill_slot_num", out obj)) {
                this.skill_slot_num = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("up_info", out obj)) {
                this.up_info = new UpInfo(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("ability_skip", out obj)) {
                this.ability_skip = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("skill_skip", out obj)) {
                this.skill_skip = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("medal", out obj)) {
                this.medal = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("medal_hit_flg", out obj)) {
                this.medal_hit_flg = int.Parse(obj.ToString());
            }
            // Each entry's init_flg becomes the Skill_and_New index. sk_id and init are reset for
            // every entry, so a missing key gives 0 rather than the previous entry's value.
            if (data.TryGetValue("abilities", out obj)) {
                ary = obj as object[];
                for (int ii = 0; ii < ary.Length; ii++) {
                    IDictionary<string, object> dic = ary[ii] as IDictionary<string, object>;
                    sk_id = 0;
                    init = 0;

                    if (dic.TryGetValue("skillid", out obj)) {
                        sk_id = int.Parse(obj.ToString());
                    }
                    if (dic.TryGetValue("type", out obj)) {
                        init_type = int.Parse(obj.ToString());
                    }
                    if (dic.TryGetValue("init_flg", out obj)) {
                        init = int.Parse(obj.ToString());
                    }

                    this.abilities.Add(new Skill_and_New(sk_id, init_type, init));
                }
            }
            if (data.TryGetValue("skills", out obj)) {
                ary = obj as object[];
                for (int ii = 0; ii < ary.Length; ii++) {
                    IDictionary<string, object> dic = ary[ii] as IDictionary<string, object>;
                    sk_id = 0;
                    init = 0;

                    if (dic.TryGetValue("skillid", out obj)) {
                        sk_id = int.Parse(obj.ToString());
                    }
                    if (dic.TryGetValue("type", out obj)) {
                        init_type = int.Parse(obj.ToString());
                    }
                    if (dic.TryGetValue("init_flg", out obj)) {
                        init = int.Parse(obj.ToString());
                    }

                    this.skills.Add(new Skill_and_New(sk_id, init_type, init));
                }
            }

            // Runs after both lists and both slot counts are parsed, because it compares them. For
            // example, 5 abilities with ability_slot_num 3 gives delete_ability_num 2, while 3
            // abilities with 5 slots leaves it at 0.
            if (this.abilities.Count > this.ability_slot_num) {
                this.delete_ability_num = this.abilities.Count - this.ability_slot_num;
            }
            if (this.skills.Count > this.skill_slot_num) {
                this.delete_skill_num = this.skills.Count - this.skill_slot_num;
            }
            if (data.TryGetValue("open_ability_slot", out obj)) {
                ary = obj as object[];
                for (int ii = 0; ii < ary.Length; ii++) {
                    this.open_ability_slot.Add(int.Parse(ary[ii].ToString()));
                }
            }
            if (data.TryGetValue("open_skill_slot", out obj)) {
                ary = obj as object[];
                for (int ii = 0; ii < ary.Length; ii++) {
                    this.open_skill_slot.Add(int.Parse(ary[ii].ToString()));
                }
            }

            if (data.TryGetValue("god_flg", out obj)) {
                // Any value whose text is not exactly "0" counts as true, so "1" and "true" both
                // set the flag.
                this.god_flg = obj.ToString() != "0";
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
            // sblank and ablank feed the counters for blank skill books and blank ability books.
            if (data.TryGetValue("sblank", out obj)) {
                this.num_sk_blankbook = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("ablank", out obj)) {
                this.num_ab_blankbook = int.Parse(obj.ToString());
            }

            // Must stay last, because it reads abilities and skills, which are only filled above.
            this.CreateInitialSelect();
        }
        
        /// <summary>
        /// Pairs a looked-up Skill with its type and a selection index. check is true for any
        /// non-zero index, and anim starts false.
        /// </summary>
        public class Skill_and_New {
            public Skill master;
            public int type;
            public bool check;
            public bool anim;
            public bool isSalvage;
            private int _index;

            public Skill_and_New(int skillid, int type, int index) {
                this.master = MonoSingleton<DataManager>.instance.GetSkill(skillid);
                this.type = type;
                this.index = index;
                this.check = index != 0;
                this.anim = false;
            }

            /// <summary>
            /// Reads only skillid and type. index stays 0 and check stays false, and master stays
            /// null when skillid is absent or data is null.
            /// </summary>
            public Skill_and_New(IDictionary<string, object> data) {
                if (data == null) return;

                object obj;

                if (data.TryGetValue("skillid", out obj)) {
                    this.master = MonoSingleton<DataManager>.instance.GetSkill(int.Parse(obj.ToString()));
                }

                if (data.TryGetValue("type", out obj)) {
                    this.type = int.Parse(obj.ToString());
                }
            }

            public int index {
                get {
                    return this._index;
                }

                // The setter is private, so index is fixed once a constructor sets it.
                private set {
                    this._index = value;
                }
            }

            /// <summary>
            /// Rebuilds the entry from master.id, so master must be non-null. The copy gets check
            /// and anim from the constructor again, and isSalvage goes back to false.
            /// </summary>
            internal Skill_and_New Clone() {
                return new Skill_and_New(this.master.id, this.type, this.index);
            }
        }

        /// <summary>
        /// Clears both selection lists first, so a second call rebuilds them rather than appending.
        /// Only entries with an index above 0 are kept, then sorted ascending by index: indices 3,
        /// 0, 1 give a selection of the index-1 entry followed by the index-3 entry.
        /// </summary>
        public void CreateInitialSelect() {
            this.selectedAbilities.Clear();
            this.selectedSkills.Clear();
            foreach (var data in this.abilities) {
                // Entries are added by reference, so a selected item is the same object as the one
                // in abilities.
                if (data.index > 0) {
                    this.selectedAbilities.Add(data);
                }
            }
            foreach (var data in this.skills) {
                if (data.index > 0) {
                    this.selectedSkills.Add(data);
                }
            }
            this.selectedAbilities.Sort((a, b) => { return a.index - b.index; });
            this.selectedSkills.Sort((a, b) => { return a.index - b.index; });
        }
    }
}
