/*
 * Pairs a skill before evolution with the skill it evolves into, storing both ids and their
 * looked-up Skill records.
 */
namespace CompositionData {
    using System.Collections.Generic;
    using MasterData;

    public class EvoAbility {
        public int before;
        public int after;

        public Skill m_before;
        public Skill m_after;

        public EvoAbility(IDictionary<string, object> data) {
            object obj;

            if (data.TryGetValue("before_id", out obj)) {
                before = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("after_id", out obj)) {
                after = int.Parse(obj.ToString());
            }

            // The lookups run even when an id key is missing; in that case id 0 is looked up.
            m_before = MonoSingleton<DataManager>.instance.GetSkill(before);
            m_after = MonoSingleton<DataManager>.instance.GetSkill(after);
        }
    }
}
