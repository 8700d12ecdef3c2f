/*
 * Builds one colosseum party character from a server map, reading each key only when it is
 * present, so missing keys leave zeros and empty lists. A non-zero master id is queued on the
 * shared icon asset, and the caller must load that asset before icons appear. Skill ids become
 * master skill entries through DataManager.
 */
using System.Collections.Generic;

namespace ColosseumData
{
	/// <summary>
	/// One character of a colosseum party: its icon data, level, stats, skills and accessory.
	/// </summary>
	public class Char : CharacterIcon.Data
	{
		public int level;
		public int hp;
		public int atk;
		public int def;
		public int agi;
		public List<MasterData.Skill> pskills = new List<MasterData.Skill>();
		public List<MasterData.Skill> skills = new List<MasterData.Skill>();
		public int acce;
		public int acce_awake;

		/// <summary>
		/// Leaves every field at its default.
		/// </summary>
		public Char()
		{
		}

		public Char(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			object obj;

			if (data.TryGetValue("cid", out obj)) {
				cid = obj.ToString();
			}

			if (data.TryGetValue("mid", out obj)) {
				mid = long.Parse(obj.ToString());
				// An empty slot (mid 0) queues no icon.
				if (mid != 0) {
					iconAsset.AddLoadMasterId(mid);
				}
			}

			if (data.TryGetValue("attr", out obj)) {
				attr = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("rare", out obj)) {
				rare = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("awake", out obj)) {
				awake = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("level", out obj)) {
				level = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("hp", out obj)) {
				hp = int.Parse(obj.ToString());
			}

			// The server's offense, defense and agility keys fill atk, def and agi.
			if (data.TryGetValue("offense", out obj)) {
				atk = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("defense", out obj)) {
				def = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("agility", out obj)) {
				agi = int.Parse(obj.ToString());
			}

			// Each id adds one entry, kept in the order sent, so list index matches the server's
			// order.
			if (data.TryGetValue("pskills", out obj)) {
				foreach (object o in obj as object[]) {
					pskills.Add(MonoSingleton<DataManager>.instance.GetSkill(int.Parse(o.ToString())));
				}
			}

			if (data.TryGetValue("skills", out obj)) {
				foreach (object o in obj as object[]) {
					skills.Add(MonoSingleton<DataManager>.instance.GetSkill(int.Parse(o.ToString())));
				}
			}

			// equip_id and e_awake fill acce and acce_awake.
			if (data.TryGetValue("equip_id", out obj)) {
				acce = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("e_awake", out obj)) {
				acce_awake = int.Parse(obj.ToString());
			}
		}
	}
}
