/*
 * Parses a battle record, given as nested string-keyed dictionaries and object arrays, into typed
 * objects. BattleDirection is the root: it builds each side's BattleParty map, the actions with
 * their BattleParam and BattleTarget children, abilities, start and end status, damage rankings
 * and the two UserInfo records. Each constructor reads only the keys that are present, so absent
 * keys keep the field defaults, and a null dictionary leaves every default in place. Numbers are
 * parsed from the value's text, so malformed text throws, and nested lists are cast with as, so a
 * value that is not an object[] makes its loop throw.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleData : BaseData
{
	/// <summary>
	/// One combatant's stats and layout values. BattleDirection sets is_player, pos, order and num
	/// after construction and stores the entry under index.
	/// </summary>
	public class BattleParty : CharacterIconBase.Data
	{
		public int pos;
		public int hp;
		public int bhp;
		public int mhp;
		public int offence;
		public int deffence;
		public int agility;
		public List<int> slot = new List<int>();
		public bool noblack;
		public int defeatSeId;
		public int pos_y;
		public int pos_c;
		public int pos_t;
		public float rate_e;
		public float rate_z;
		public bool is_player = true;

		public int index;
		public int order;
		public int num;

		public CHARTYPE type = CHARTYPE.NORMAL;
		public int size = 1;
		public string name = string.Empty;
		public int deadmotion = 1;

		public BattleParty(IDictionary<string, object> data)
		{
			if (data != null)
			{
				object val;

				if (data.TryGetValue("mid", out val))
					mid = long.Parse(val.ToString());

				if (data.TryGetValue("pos", out val))
					pos = int.Parse(val.ToString());

				if (data.TryGetValue("index", out val))
					index = int.Parse(val.ToString());

				// hp, mhp and the three combat stats parse as float and then truncate toward zero,
				// so "1234.9" becomes 1234; plain integer text also parses.
				if (data.TryGetValue("hp", out val))
					hp = (int)(float.Parse(val.ToString()));

				if (data.TryGetValue("mhp", out val))
					mhp = (int)(float.Parse(val.ToString()));

				if (data.TryGetValue("iatk", out val))
					offence = (int)(float.Parse(val.ToString()));

				if (data.TryGetValue("idfc", out val))
					deffence = (int)(float.Parse(val.ToString()));

				if (data.TryGetValue("iagi", out val))
					agility = (int)(float.Parse(val.ToString()));

				if (data.TryGetValue("attr", out val))
					attr = int.Parse(val.ToString());

				if (data.TryGetValue("rarity", out val))
					rare = int.Parse(val.ToString());

				if (data.TryGetValue("type", out val))
					type = (CHARTYPE)(int.Parse(val.ToString()));

				if (data.TryGetValue("noblack", out val))
					noblack = int.Parse(val.ToString()) == 1;

				if (data.TryGetValue("defeatse", out val))
					defeatSeId = int.Parse(val.ToString());

				if (data.TryGetValue("awake", out val))
					awake = int.Parse(val.ToString());

				if (data.TryGetValue("deadeffect", out val))
					deadmotion = int.Parse(val.ToString());

				if (data.TryGetValue("size", out val))
					size = int.Parse(val.ToString());

				if (data.TryGetValue("y_pos", out val))
					pos_y = int.Parse(val.ToString());
				if (data.TryGetValue("c_pos", out val))
					pos_c = int.Parse(val.ToString());

				if (data.TryGetValue("t_pos", out val))
					pos_t = int.Parse(val.ToString());

				// e_size is a percentage, so 150 gives rate_e 1.5. z_rate is added to 1, so 20
				// gives 1.2 and 0 gives 1.0; without the key rate_z stays 0.
				if (data.TryGetValue("e_size", out val))
					rate_e = int.Parse(val.ToString()) / 100f;

				if (data.TryGetValue("z_rate", out val))
					rate_z = int.Parse(val.ToString()) / 100f + 1;

				// bhp starts equal to the parsed hp, or 0 when the hp key is absent.
				bhp = hp;

				if (data.TryGetValue("slot", out val))
				{
					foreach (var s in (val as object[]))
						slot.Add(int.Parse(s.ToString()));
				}

				// Monsters take their name from the data. Other types look up mid, which is parsed
				// first, through DataManager; a null result leaves the name empty.
				if (type == CHARTYPE.MONSTER)
				{
					if (data.TryGetValue("name", out val))
						name = val.ToString();
				}
				else
				{
					var ch = MonoSingleton<DataManager>.instance.GetCharacter(mid);
					if (ch != null)
						name = ch.name;
				}
			}
		}
	}

	/// <summary>
	/// Motion descriptor shared by BattleAction and BattleTarget; id is cast straight to MOTIONTYPE
	/// with no range check.
	/// </summary>
	public class BattleMotion
	{
		public MOTIONTYPE type;
		public int color;
		public int move;

		public BattleMotion(IDictionary<string, object> data)
		{
			if (data != null)
			{
				object val;

				if (data.TryGetValue("id", out val))
					type = (MOTIONTYPE)(int.Parse(val.ToString()));

				if (data.TryGetValue("color", out val))
					color = int.Parse(val.ToString());

				if (data.TryGetValue("move", out val))
					move = int.Parse(val.ToString());
			}
		}
	}

	/// <summary>
	/// Effect descriptor, also shared by BattleAction and BattleTarget; spine and anim stay empty
	/// strings when their keys are absent.
	/// </summary>
	public class BattleEffect
	{
		public int id;
		public int color;
		public int depth;
		public string spine = string.Empty;
		public string anim = string.Empty;

		public BattleEffect(IDictionary<string, object> data)
		{
			if (data != null)
			{
				object val;

				if (data.TryGetValue("id", out val))
					id = int.Parse(val.ToString());

				if (data.TryGetValue("color", out val))
					color = int.Parse(val.ToString());

				if (data.TryGetValue("depth", out val))
					depth = int.Parse(val.ToString());

				if (data.TryGetValue("spine", out val))
					spine = val.ToString();

				if (data.TryGetValue("anime", out val))
					anim = val.ToString();
			}
		}
	}

	/// <summary>
	/// One outcome applied to one target within a BattleParam, with its sounds for damage and for
	/// the three "tra" phases.
	/// </summary>
	public class BattleTarget
	{
		public bool is_player = true;
		public int index = 1;
		public BattleMotion motion;
		public BattleEffect effect;
		public int dmg_voice;
		public List<int> dmg_se = new List<int>();
		public int tra_in_voice;
		public List<int> tra_in_se = new List<int>();
		public int tra_loop_voice;
		public List<int> tra_loop_se = new List<int>();
		public int tra_out_voice;
		public List<int> tra_out_se = new List<int>();
		public ATTACKTYPE type;
		public int value;
		public int color = 1;
		public ATTACKSTATE critical;
		public Dictionary<int, int> almt = new Dictionary<int, int>();
		public Dictionary<int, int> prms = new Dictionary<int, int>();
		public int endflg;
		public float c_scale;

		public BattleTarget(IDictionary<string, object> data)
		{
			if (data != null)
			{
				object val;

				// Only the exact text "1" marks the player side; "0", "2" or any other text means
				// enemy.
				if (data.TryGetValue("party", out val))
					is_player = val.ToString() == "1";

				if (data.TryGetValue("target", out val))
					index = int.Parse(val.ToString());

				if (data.TryGetValue("action", out val))
					motion = new BattleMotion(val as IDictionary<string, object>);

				if (data.TryGetValue("effect", out val))
					effect = new BattleEffect(val as IDictionary<string, object>);

				if (data.TryGetValue("voice", out val))
					dmg_voice = int.Parse(val.ToString());

				if (data.TryGetValue("seids", out val))
				{
					foreach (var s in (val as object[]))
						dmg_se.Add(int.Parse(s.ToString()));
				}

				if (data.TryGetValue("tra_in_voice", out val))
					tra_in_voice = int.Parse(val.ToString());

				if (data.TryGetValue("tra_in_seids", out val))
				{
					foreach (var s in (val as object[]))
						tra_in_se.Add(int.Parse(s.ToString()));
				}

				if (data.TryGetValue("tra_loop_voice", out val))
					tra_loop_voice = int.Parse(val.ToString());

				if (data.TryGetValue("tra_loop_seids", out val))
				{
					foreach (var s in (val as object[]))
						tra_loop_se.Add(int.Parse(s.ToString()));
				}

				if (data.TryGetValue("tra_out_voice", out val))
					tra_out_voice = int.Parse(val.ToString());

				if (data.TryGetValue("tra_out_seids", out val))
				{
					foreach (var s in (val as object[]))
						tra_out_se.Add(int.Parse(s.ToString()));
				}

				if (data.TryGetValue("type", out val))
					type = (ATTACKTYPE)(int.Parse(val.ToString()));

				// When the key is present but its value is null, value stays 0 and Parse is never
				// reached.
				if (data.TryGetValue("value", out val))
				{
					if(val !=null)					
						value = int.Parse(val.ToString());
				}

				if (data.TryGetValue("color", out val))
					color = int.Parse(val.ToString());

				if (data.TryGetValue("critical", out val))
					critical = (ATTACKSTATE)(int.Parse(val.ToString()));

				if (data.TryGetValue("endflg", out val))
					endflg = int.Parse(val.ToString());

				if (data.TryGetValue("ailment", out val))
				{
					// The value must be a Dictionary<string, object>; any other map type is
					// skipped without error. Keys and values are parsed to int, so "01" and "1"
					// land on the same entry and the later one wins.
					var t = val as Dictionary<string, object>;
					if(t != null)
					{
						foreach (var w in t)
							almt[int.Parse(w.Key.ToString())] = int.Parse(w.Value.ToString());
					}
				}
				if (data.TryGetValue("param", out val))
				{
					var t = val as Dictionary<string, object>;
					if (t != null)
					{
						foreach (var w in t)
							prms[int.Parse(w.Key.ToString())] = int.Parse(w.Value.ToString());
					}
				}

				if (data.TryGetValue("c_scale", out val))
					c_scale = float.Parse(val.ToString());
			}
		}
	}

	/// <summary>
	/// Position override for one combatant. It reads side from "player", not from the "party" key
	/// the other records use.
	/// </summary>
	public class BattlePosition
	{
		public bool is_player = true;
		public int index = 1;
		public int y_pos;

		public BattlePosition(IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;

			if (data.TryGetValue("player", out val))
				is_player = val.ToString() == "1";

			if (data.TryGetValue("index", out val))
				index = int.Parse(val.ToString());

			if (data.TryGetValue("y_pos", out val))
				y_pos = int.Parse(val.ToString());
		}
	}

	/// <summary>
	/// One step of an action: the targets it hits plus screen shake, scale, music and background
	/// values.
	/// </summary>
	public class BattleParam
	{
		public List<BattleTarget> target = new List<BattleTarget>();
		public int shake;
		public bool fire;
		public float s_scale;
		public int bgm;
		public int bgid;
		public List<BattlePosition> positions;

		public BattleParam(IDictionary<string, object> data)
		{
			if (data != null)
			{
				object val;

				if (data.TryGetValue("shake", out val))
					shake = int.Parse(val.ToString());

				if (data.TryGetValue("effects", out val))
				{
					foreach (var t in (val as object[]))
						target.Add(new BattleTarget(t as IDictionary<string, object>));
				}

				if (data.TryGetValue("s_scale", out val))
					s_scale = Mathf.Clamp01(float.Parse(val.ToString()));

				if (data.TryGetValue("bgm", out val))
					bgm = int.Parse(val.ToString());

				if (data.TryGetValue("bg", out val))
					bgid = int.Parse(val.ToString());

				if (data.TryGetValue("positions", out val))
				{
					// positions stays null unless the key is present, while target is always a
					// non-null list.
					positions = new List<BattlePosition>();
					foreach (var t in (val as object[]))
						positions.Add(new BattlePosition(t as IDictionary<string, object>));
				}
			}
		}
	}

	/// <summary>
	/// Per-combatant hp, ailments and parameters for a status snapshot. hp uses int.Parse here,
	/// unlike BattleParty, so "10.5" throws.
	/// </summary>
	public class BattlePartyParam
	{
		public int hp;
		public Dictionary<int, int> almt = new Dictionary<int, int>();
		public Dictionary<int, int> prms = new Dictionary<int, int>();
		public int endflg;
		public int index;
		public BattlePartyParam(IDictionary<string, object> data)
		{
			if (data != null)
			{
				object val;

				if (data.TryGetValue("hp", out val))
					hp = int.Parse(val.ToString());

				if (data.TryGetValue("index", out val))
					index = int.Parse(val.ToString());

				if (data.TryGetValue("ailment", out val))
				{
					var t = val as Dictionary<string, object>;
					if (t != null)
					{
						foreach (var w in t)
							almt[int.Parse(w.Key.ToString())] = int.Parse(w.Value.ToString());
					}
				}
				if (data.TryGetValue("param", out val))
				{
					var t = val as Dictionary<string, object>;
					if (t != null)
					{
						foreach (var w in t)
							prms[int.Parse(w.Key.ToString())] = int.Parse(w.Value.ToString());
					}
				}

				if (data.TryGetValue("endflg", out val))
					endflg = int.Parse(val.ToString());
            }
		}
	}

	/// <summary>
	/// Ailment map for one combatant on an action; almt stays null unless the key holds a
	/// Dictionary&lt;string, object&gt;.
	/// </summary>
	public class Ailment
	{
		public bool is_player = true;
		public int index = 1;
		public Dictionary<int, int> almt;

		public Ailment(IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;

			if (data.TryGetValue("party", out val))
				is_player = val.ToString() == "1";

			if (data.TryGetValue("src", out val))
				index = int.Parse(val.ToString());

			if (data.TryGetValue("ailment", out val))
			{
				var t = val as Dictionary<string, object>;
				if (t != null)
				{
					almt = new Dictionary<int, int>();
					foreach (var w in t)
						almt[int.Parse(w.Key.ToString())] = int.Parse(w.Value.ToString());
				}
			}
		}
	}

	/// <summary>
	/// One turn's action: who acts, which skill, its steps in prms, and staging values such as
	/// zoom, cutin and area effects.
	/// </summary>
	public class BattleAction
	{
		public bool is_player = true;
		public int index = 1;
		public ABILITYTYPE actType;
		public int skillID;
		public List<BattleParam> prms = new List<BattleParam>();
		public bool cancel;
		public bool success;
		public int slotID;
		public BattleMotion motion;
		public BattleEffect effect;
		public int voice;
		public int zoom;
		public int cutin;
		public int area_effect;
		public int area_anim = 1;
        public int phase;
		public int turn;
		public List<Ailment> ailments;

		public BattleAction(IDictionary<string, object> data)
		{
			if (data != null)
			{
				object val;

				if (data.TryGetValue("party", out val))
					is_player = val.ToString() == "1";

				if (data.TryGetValue("src", out val))
					index = int.Parse(val.ToString());

				if (data.TryGetValue("actiontype", out val))
					actType = (ABILITYTYPE)(int.Parse(val.ToString()));

				if (data.TryGetValue("skillid", out val))
					skillID = int.Parse(val.ToString());

				// Only the exact value 1 sets cancel or success; any other number leaves the flag
				// false.
				if (data.TryGetValue("ngflg", out val))
					cancel = (int.Parse(val.ToString()) == 1);

				if (data.TryGetValue("okflg", out val))
					success = (int.Parse(val.ToString()) == 1);

				if (data.TryGetValue("slot_no", out val))
					slotID = int.Parse(val.ToString());

				if (data.TryGetValue("action", out val))
					motion = new BattleMotion(val as IDictionary<string, object>);

				if (data.TryGetValue("effect", out val))
					effect = new BattleEffect(val as IDictionary<string, object>);

				if (data.TryGetValue("voice", out val))
					voice = int.Parse(val.ToString());

				if (data.TryGetValue("zoom", out val))
					zoom = int.Parse(val.ToString());

				if (data.TryGetValue("cutin", out val))
					cutin = int.Parse(val.ToString());

                if (data.TryGetValue("phase", out val))
                    phase = int.Parse(val.ToString());

                if (data.TryGetValue("area_anim", out val))
					area_anim = int.Parse(val.ToString());

				if (data.TryGetValue("area_effect", out val))
					area_effect = int.Parse(val.ToString());

				if (data.TryGetValue("turn", out val))
					turn = int.Parse(val.ToString());

				// ailments stays null when the key is absent, whereas prms is always a list.
				if (data.TryGetValue("ailment_list", out val))
				{
					ailments = new List<Ailment>();
					foreach (var t in (val as object[]))
						ailments.Add(new Ailment(t as IDictionary<string, object>));
				}

				if (data.TryGetValue("params", out val))
				{
					foreach (var t in (val as object[]))
						prms.Add(new BattleParam(t as IDictionary<string, object>));
				}
			}
		}

		/// <summary>
		/// MemberwiseClone is shallow: prms, motion, effect and ailments are shared with the
		/// original, so adding to the clone's prms also changes the source.
		/// </summary>
		public BattleAction Clone()
		{
			return MemberwiseClone() as BattleAction;
		}

		/// <summary>
		/// Returns 0 unless skillID is above 0. Otherwise zoom wins over cutin: for skillID 5, zoom
		/// 1 and cutin 3 the result is 1; with zoom 0 and cutin 3 it is 2; with both 0 it is 0.
		/// </summary>
		public int stageEffect { get { return (skillID > 0) ? (zoom != 0 ? 1 : (cutin != 0 ? 2 : 0)) : 0; } }

		/// <summary>
		/// areaAnim depends on areaEffect, which is 0 unless skillID is above 0. So with skillID 0
		/// the result is 0 even though area_anim defaults to 1.
		/// </summary>
		public int areaAnim { get { return (areaEffect > 0) ? area_anim : 0; } }
		public int areaEffect { get { return (skillID > 0) ? area_effect : 0; } }
	}

	/// <summary>
	/// Profile of one side. bpt and rank are kept as raw strings, and leader_data keeps its default
	/// instance when "leader" is absent.
	/// </summary>
	public class UserInfo
	{
		public string uid = string.Empty;
		public string name = string.Empty;
		public string guildName = string.Empty;
		public string bpt = string.Empty;
		public string rank = string.Empty;
		public List<int> trophys = new List<int>();
		public CharacterIconBase.Data leader_data = new CharacterIconBase.Data();
		public int title1;
		public int title2;
		public int friend;

		public UserInfo(IDictionary<string, object> data)
		{
			if (data != null)
			{
				object val;

				if (data.TryGetValue("uid", out val))
					uid = val.ToString();

				if (data.TryGetValue("name", out val))
					name = val.ToString();

				if (data.TryGetValue("guild_name", out val))
					guildName = val.ToString();

				if (data.TryGetValue("bpt", out val))
					bpt = val.ToString();

				if (data.TryGetValue("rank", out val))
					rank = val.ToString();

				if (data.TryGetValue("title1", out val))
					title1 = int.Parse(val.ToString());

				if (data.TryGetValue("title2", out val))
					title2 = int.Parse(val.ToString());

				if (data.TryGetValue("medals", out val))
				{
					foreach (var t in (val as object[]))
						trophys.Add(int.Parse(t.ToString()));
				}

				if (data.TryGetValue("leader", out val))
					leader_data = new CharacterIconBase.Data(val as IDictionary<string, object>);

				if (data.TryGetValue("friend", out val))
					friend = int.Parse(val.ToString());
			}
		}
	}

	/// <summary>
	/// One target of an ability, with its status type, value and sound list.
	/// </summary>
	public class AbilityTarget
	{
		public bool is_player = true;
		public int index = 1;
		public STATEUSTYPE type;
		public List<int> se = new List<int>();
		public int value;
		public ATTACKSTATE critical;

		public AbilityTarget(IDictionary<string, object> data)
		{
			if (data != null)
			{
				object val;

				if (data.TryGetValue("party", out val))
					is_player = val.ToString() == "1";

				if (data.TryGetValue("target", out val))
					index = int.Parse(val.ToString());

				if (data.TryGetValue("seids", out val))
				{
					foreach (var t in (val as object[]))
						se.Add(int.Parse(t.ToString()));
				}

				if (data.TryGetValue("type", out val))
					type = (STATEUSTYPE)(int.Parse(val.ToString()));

				if (data.TryGetValue("value", out val))
					value = int.Parse(val.ToString());

				if (data.TryGetValue("critical", out val))
					critical = (ATTACKSTATE)(int.Parse(val.ToString()));
			}
		}
	}

	/// <summary>
	/// Groups the targets of one ability step; target is always a list, and it is empty when
	/// "effects" is absent.
	/// </summary>
	public class AbilityParam
	{
		public List<AbilityTarget> target = new List<AbilityTarget>();

		public AbilityParam(IDictionary<string, object> data)
		{
			if (data != null)
			{
				object val;

				if (data.TryGetValue("effects", out val))
				{
					foreach (var t in (val as object[]))
						target.Add(new AbilityTarget(t as IDictionary<string, object>));
				}
			}
		}
	}

	/// <summary>
	/// One ability use. Unlike the other records, index defaults to 0 here.
	/// </summary>
	public class Ability
	{
		public bool is_player = true;
		public int index;
		public ABILITYTYPE type;
		public int skillID;
		public List<AbilityParam> prms = new List<AbilityParam>();
		public ABILITYTYPE extType;

		public Ability(IDictionary<string, object> data)
		{
			if (data != null)
			{
				object val;

				if (data.TryGetValue("party", out val))
					is_player = val.ToString() == "1";

				if (data.TryGetValue("src", out val))
					index = int.Parse(val.ToString());

				if (data.TryGetValue("abilitytype", out val))
					type = (ABILITYTYPE)(int.Parse(val.ToString()));

				if (data.TryGetValue("skillid", out val))
					skillID = int.Parse(val.ToString());

				if (data.TryGetValue("params", out val))
				{
					foreach (var t in (val as object[]))
						prms.Add(new AbilityParam(t as IDictionary<string, object>));
				}

				if (data.TryGetValue("exttype", out val))
					extType = (ABILITYTYPE)(int.Parse(val.ToString()));
			}
		}
	};

	/// <summary>
	/// Hp, ailment and parameter snapshots for both sides. Both lists are always non-null, and
	/// entries keep the array order.
	/// </summary>
	public class StatusParam
	{
		public List<BattlePartyParam> players = new List<BattlePartyParam>();
		public List<BattlePartyParam> enemies = new List<BattlePartyParam>();

		public StatusParam(IDictionary<string, object> data)
		{
			if (data != null)
			{
				object val;

				if (data.TryGetValue("players", out val))
				{
					var array = val as object[];
					// The array is read through Length, so a value that is not an object[] throws
					// here rather than being skipped.
					for (int i = 0; i < array.Length; i++)
					{
						var result = new BattlePartyParam(array[i] as IDictionary<string, object>);
						players.Add(result);
					}
				}

				if (data.TryGetValue("enemies", out val))
				{
					var array = val as object[];
					for (int i = 0; i < array.Length; i++)
					{
						var result = new BattlePartyParam(array[i] as IDictionary<string, object>);
						enemies.Add(result);
					}
				}
			}
		}
	}

	/// <summary>
	/// One row of the damage ranking, with its skill master record attached.
	/// </summary>
	public class MaxDamageRanking
	{
		public bool is_player = true;
		public int rank;
		public int index;
		public long damage;
		public int skillid;
		public MasterData.Skill master;

		public MaxDamageRanking(IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object val;

			if (data.TryGetValue("rank", out val))
				rank = int.Parse(val.ToString());

			if (data.TryGetValue("damage", out val))
				damage = long.Parse(val.ToString());

			// This reads side the opposite way from BattleTarget: only "2" means enemy, any other
			// text means player, and an absent key leaves it as player.
			if (data.TryGetValue("party", out val))
				is_player = val.ToString() != "2";

			if (data.TryGetValue("src", out val))
				index = int.Parse(val.ToString());

			if (data.TryGetValue("skillid", out val))
				skillid = int.Parse(val.ToString());

			// The lookup runs even without a "skillid" key, using id 0.
			master = MonoSingleton<DataManager>.instance.GetSkill(skillid);
		}
	}

	/// <summary>
	/// Root of the battle record. It must be fully constructed before GetActionParty or
	/// BattleCutin.AddAssets use its maps.
	/// </summary>
	public class BattleDirection
	{
		public int resultType = 4;
		public int result;
		public int trueResult;
		public int bgid = 1;
		public int bgmid;
		public bool use_icon;
		public Dictionary<int, BattleParty> players = new Dictionary<int, BattleParty>();
		public Dictionary<int, BattleParty> enemies = new Dictionary<int, BattleParty>();
		public List<BattleAction> actions = new List<BattleAction>();
		public List<Ability> abilities = new List<Ability>();
		public StatusParam startparam;
		public StatusParam endparam;
		public RANKINGTYPE rankType;
		public int turnnum;
		public int turnmax;
		public int battle_index = 1;

		public List<MaxDamageRanking> maxDamages = new List<MaxDamageRanking>();

		public UserInfo playerInfo;
		public UserInfo enemyInfo;

		/// <summary>
		/// Entries alternate between 0 and 1 by slot order: orders 0, 2 and 4 get 0, and orders 1
		/// and 3 get 1. Since each side is capped at five entries, the fallback 0 is not reached
		/// from this constructor.
		/// </summary>
		static readonly List<int> positionTable = new List<int> { 0, 1, 0, 1, 0 };
		int FixedPosition(int idx)
		{
			if (idx < positionTable.Count)
				return positionTable[idx];
			return 0;
		}

		public BattleDirection(IDictionary<string, object> data)
		{
			if (data != null)
			{
				object val;

				if (data.TryGetValue("players", out val))
				{
					var array = val as object[];
					// Only the first five entries are read and any extras are ignored. num records
					// that capped count, so seven entries give num 5.
					var size = Mathf.Min(array.Length, 5);
					for (int i = 0; i < size; i++)
					{
						var result = new BattleParty(array[i] as IDictionary<string, object>);
						result.is_player = true;
						result.pos = FixedPosition(i);
						result.order = i;
						result.num = size;
						// Entries are keyed by their parsed index, not by array position.
						// Duplicate indexes overwrite earlier ones, and an entry without an index
						// key lands under 0.
						players[result.index] = result;
					}
				}

				if (data.TryGetValue("enemies", out val))
				{
					var array = val as object[];
					var size = Mathf.Min(array.Length, 5);
					for (int i = 0; i < size; i++)
					{
						var result = new BattleParty(array[i] as IDictionary<string, object>);
						result.is_player = false;
						result.pos = FixedPosition(i);
						result.order = i;
						result.num = size;
						enemies[result.index] = result;
					}
				}

				// Both UserInfo fields are non-null whenever data was non-null, because absent
				// keys still get a default record.
				if (data.TryGetValue("player_info", out val))
					playerInfo = new UserInfo(val as IDictionary<string, object>);
				else
					playerInfo = new UserInfo(null);

				if (data.TryGetValue("enemy_info", out val))
					enemyInfo = new UserInfo(val as IDictionary<string, object>);
				else
					enemyInfo = new UserInfo(null);

				if (data.TryGetValue("result", out val))
					result = int.Parse(val.ToString());

				if (data.TryGetValue("result_type", out val))
					resultType = int.Parse(val.ToString());

				if (data.TryGetValue("true_result", out val))
					trueResult = int.Parse(val.ToString());

				if (data.TryGetValue("back_ground", out val))
					bgid = int.Parse(val.ToString());

				if (data.TryGetValue("bgm", out val))
					bgmid = int.Parse(val.ToString());

				if (data.TryGetValue("actions", out val))
				{
					foreach (var t in (val as object[]))
						actions.Add(new BattleAction(t as IDictionary<string, object>));
				}

				if (data.TryGetValue("abilities", out val))
				{
					foreach (var t in (val as object[]))
						abilities.Add(new Ability(t as IDictionary<string, object>));
				}

				if (data.TryGetValue("start_param", out val))
					startparam = new StatusParam(val as IDictionary<string, object>);

				if (data.TryGetValue("end_param", out val))
					endparam = new StatusParam(val as IDictionary<string, object>);

				if (data.TryGetValue("rank_type", out val))
					rankType = (RANKINGTYPE)(int.Parse(val.ToString()));

				// This must come after actions are parsed, because the fallback for turnnum is the
				// action count. turnmax comes from the first action's turn, or is 0 when there are
				// no actions.
				if (data.TryGetValue("turnnum", out val))
					turnnum = int.Parse(val.ToString());
				else
					turnnum = actions.Count;
				turnmax = actions.Count > 0 ? actions[0].turn : 0;
				if (data.TryGetValue("dmg_ranking", out val))
				{
					if (val != null)
					{
						// Rankings whose side and index do not match a parsed combatant are
						// dropped. This relies on players and enemies being filled earlier in the
						// constructor.
						foreach (var t in (val as object[]))
						{
							var md = new MaxDamageRanking(t as IDictionary<string, object>);
							if (md.is_player)
							{
								if (players.ContainsKey(md.index))
									maxDamages.Add(md);
							}
							else
							{
								if (enemies.ContainsKey(md.index))
									maxDamages.Add(md);
							}
						}
					}
				}
				if (data.TryGetValue("battle_index", out val))
				{
					battle_index = int.Parse(val.ToString());
				}
				if (data.TryGetValue("use_icon", out val))
				{
					// Any text other than "0" turns use_icon on.
					use_icon = val.ToString() != "0";
				}
			}
		}

		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException when the action's index is not on its
		/// side, so actions must refer to parsed combatants.
		/// </summary>
		public BattleParty GetActionParty (BattleAction act)
		{
			return (act.is_player) ? players[act.index] : enemies[act.index];
		}
	}
}
