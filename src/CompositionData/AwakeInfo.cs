/*
 * Builds an awakening record from a decoded key-value dictionary. Three integer fields are parsed
 * from their text form, and three arrays of nested dictionaries become EvoAbility and
 * SkillBookInfo objects. A missing key leaves its field at zero or its list empty.
 */
namespace CompositionData {
    using System.Collections.Generic;

    public class AwakeInfo {
        public int maxlevel;
        public int price;
        public int status;

        public List<EvoAbility>  evo_abilities = new List<EvoAbility>();
        public List<SkillBookInfo> skill_books = new List<SkillBookInfo>();
        public List<SkillBookInfo> ability_books = new List<SkillBookInfo>();

        /// <summary>
        /// Each scalar that is present goes through ToString and then int.Parse, so both numbers
        /// and numeric strings are accepted; a value that is not an integer throws FormatException.
        /// Nested entries are added in the order of their source array.
        /// </summary>
        public AwakeInfo(IDictionary<string, object> data) {
            object obj;

            if (data.TryGetValue("maxlevel", out obj)) {
                this.maxlevel = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("price", out obj)) {
                this.price = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("status", out obj)) {
                this.status = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("evo_abilities", out obj)) {
                foreach (var t in obj as object[]) {
                    this.evo_abilities.Add(new EvoAbility(t as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("skill_books", out obj)) {
                foreach (var t in obj as object[]) {
                    this.skill_books.Add(new SkillBookInfo(t as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("ability_books", out obj)) {
                foreach (var t in obj as object[]) {
                    this.ability_books.Add(new SkillBookInfo(t as IDictionary<string, object>));
                }
            }
        }
    }
}
