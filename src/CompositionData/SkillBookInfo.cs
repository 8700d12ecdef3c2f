/*
 * Describes a skill book, built either from a decoded dictionary or from an existing Skill. Both
 * paths set master and skillid, and neither sets iconData.
 */
namespace CompositionData {
    using System.Collections.Generic;
    using MasterData;

    public class SkillBookInfo {
        public long mid;
        public string cid = string.Empty;
        public int skillid;
        public string name = string.Empty;

        public Skill master;
        public CharacterIconBase.Data iconData;

        /// <summary>
        /// A missing string key leaves cid or name as an empty string rather than null. master is
        /// looked up from the parsed skillid, or from 0 when it is absent.
        /// </summary>
        public SkillBookInfo(IDictionary<string, object> data) {
            object obj;

            if (data.TryGetValue("mid", out obj)) {
                this.mid = int.Parse(obj.ToString());
            }

            if (data.TryGetValue("cid", out obj)) {
                this.cid = obj.ToString();
            }

            if (data.TryGetValue("skillid", out obj)) {
                this.skillid = int.Parse(obj.ToString());
            }
            
            if (data.TryGetValue("name", out obj)) {
                this.name = obj.ToString();
            }

            this.master = MonoSingleton<DataManager>.instance.GetSkill(this.skillid);
        }

        /// <summary>
        /// master must be non-null because its id and name are read. cid stays empty on this path.
        /// </summary>
        public SkillBookInfo(Skill master) {
            this.master = master;
            // A skill with no card keeps mid at its default.
            MasterData.Character card = MonoSingleton<DataManager>.instance.ConvertFromSkillToCard(master);
            if (card != null) {
                this.mid = card.id;
            }
            this.skillid = master.id;
            this.name = master.name;
        }
    }
}
