/*
 * Every record class derives from Base and fills its public fields in Init from one string-keyed
 * map, reading each key through the static helpers Str, Long, Int and ColorOf. Because those
 * helpers turn a null map, a missing key or a null value into an empty string, zero or white, a
 * record with absent keys still loads. Long parses string values and converts boxed numbers, and
 * Int narrows that result. Records share no state, and calling Init again on the same object
 * overwrites every field it reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The master records that DataManager loads from the master data bundles: one JSON map from id
/// to record per kind, each record read by Init.
/// </summary>
namespace MasterData
{
	public abstract class Base
	{
		/// <summary>
		/// Implementations read every field through the helpers below, so a key that is absent from
		/// a record leaves a default value rather than throwing.
		/// </summary>
		public abstract void Init(IDictionary<string, object> data);

		protected static string Str(IDictionary<string, object> data, string key)
		{
			object o;
			// This gives the empty string for a null map, a missing key or a null value; any other
			// value goes through ToString, so a boxed 5 becomes "5".
			return data != null && data.TryGetValue(key, out o) && o != null ? o.ToString() : string.Empty;
		}

		protected static long Long(IDictionary<string, object> data, string key)
		{
			object o;
			if (data == null || !data.TryGetValue(key, out o) || o == null) return 0L;
			// A string such as "42" goes through long.Parse, which throws on text like "4.5" or
			// "abc". A boxed number goes through Convert.ToInt64, which rounds a fractional double
			// to the nearest integer and throws when the value is beyond the range of long.
			return o is string ? long.Parse((string)o) : Convert.ToInt64(o);
		}

		protected static int Int(IDictionary<string, object> data, string key)
		{
			// In an unchecked context the cast keeps only the low 32 bits, so 4294967297 becomes
			// 1. Values already inside the int range pass through unchanged.
			return (int)Long(data, key);
		}

		/// <summary>An HTML colour such as "#ff8800"; white when there is none.</summary>
		protected static Color ColorOf(string html)
		{
			Color color;
			// Besides hex forms such as "#RGB" and "#RRGGBBAA", Unity's parser also accepts colour
			// names like "red".
			return ColorUtility.TryParseHtmlString(html, out color) ? color : Color.white;
		}
	}

	public class Character : Base
	{
		public enum TYPE { NORMAL = 0, SKILL = 1, AWAKE = 2 }

		/// <summary>Rarity number to its name, as the stamp missions word it.</summary>
		public static readonly Dictionary<int, string> RarityString = new Dictionary<int, string>
		{
			{ 1, "N" }, { 2, "R" }, { 3, "SR" }, { 4, "SSR" }, { 5, "UR" }, { 6, "LR" },
		};

		public long id;
		public string name;
		public string byword;
		public int attr;
		public int rare;
		public TYPE type;
		public int hp;
		public int atk;
		public int def;
		public int agi;
		public int maxlv;
		public int sk1;
		public int sk2;
		public int sk3;
		public int psk1;
		public int usk1;
		public int sktyp;
		public int icon;
		public int plate;
		public string info;
		public string words;
		public string vact;
		public string iltr;

		public override void Init(IDictionary<string, object> data)
		{
			id = Long(data, "id");
			name = Str(data, "name");
			byword = Str(data, "byword");
			attr = Int(data, "attr");
			rare = Int(data, "rare");
			// The cast is not checked against TYPE, so a stored 7 becomes an unnamed TYPE value,
			// while a missing key gives NORMAL (0).
			type = (TYPE)Int(data, "type");
			hp = Int(data, "hp");
			atk = Int(data, "atk");
			def = Int(data, "def");
			agi = Int(data, "agi");
			maxlv = Int(data, "maxlv");
			sk1 = Int(data, "sk1");
			sk2 = Int(data, "sk2");
			sk3 = Int(data, "sk3");
			psk1 = Int(data, "psk1");
			usk1 = Int(data, "usk1");
			sktyp = Int(data, "sktyp");
			icon = Int(data, "icon");
			plate = Int(data, "plate");
			info = Str(data, "info");
			words = Str(data, "words");
			vact = Str(data, "vact");
			iltr = Str(data, "iltr");
		}
	}

	public class Monster : Base
	{
		public long id;
		public string name;

		public override void Init(IDictionary<string, object> data)
		{
			id = Long(data, "id");
			name = Str(data, "name");
		}
	}

	public class Skill : Base
	{
		public enum TYPE { SKILL = 1, ABILITY = 2, LEADER = 3 }
		/// <summary>
		/// TYPE and Type hold the same names and numbers but are distinct enums, so a value of one
		/// must be cast before it can be compared with the other.
		/// </summary>
		public enum Type { SKILL = 1, ABILITY = 2, LEADER = 3 }

		/// <summary>Rarity number as the skill's name prefix shows it, e.g. 3 gives "★3".</summary>
		public static string RareString(int rare)
		{
			// Zero or a negative rarity gives no prefix at all.
			return rare > 0 ? "★" + rare : string.Empty;
		}

		/// <summary>
		/// This uses only its argument and ignores the record's own rare field.
		/// </summary>
		public string get_rare_str(int rare)
		{
			return RareString(rare);
		}

		public int id;
		public string name;
		public string info;
		/// <summary>
		/// The type is kept as a plain int, so comparing it with Skill.TYPE needs a cast such as
		/// (int)Skill.TYPE.LEADER.
		/// </summary>
		public int type;
		public int rare;
		public int attr;
		public int level;
		public int group;
		public long acceMid;

		public override void Init(IDictionary<string, object> data)
		{
			id = Int(data, "id");
			name = Str(data, "name");
			info = Str(data, "info");
			type = Int(data, "type");
			rare = Int(data, "rare");
			attr = Int(data, "attr");
			level = Int(data, "level");
			group = Int(data, "group");
			acceMid = Long(data, "acceMid");
		}
	}

	public class SkillCard : Base
	{
		public int type;
		public int rare;
		public int attr;
		public long cardMid;

		public override void Init(IDictionary<string, object> data)
		{
			type = Int(data, "type");
			rare = Int(data, "rare");
			attr = Int(data, "attr");
			cardMid = Long(data, "cardMid");
		}
	}

	public class Title : Base
	{
		public int tid;
		public int no;
		public string name;
		public string text;
		public string word;
		public int type;
		public int rank;
		public int price;
		public Color color;
		public int cnd1;
		public int cnd2;
		public long ref1;
		public long ref2;

		public override void Init(IDictionary<string, object> data)
		{
			tid = Int(data, "tid");
			no = Int(data, "no");
			name = Str(data, "name");
			text = Str(data, "text");
			word = Str(data, "word");
			type = Int(data, "type");
			rank = Int(data, "rank");
			price = Int(data, "price");
			// The colour is parsed once, when the record loads, and a missing or unparsable
			// "color" value is stored as white.
			color = ColorOf(Str(data, "color"));
			cnd1 = Int(data, "cnd1");
			cnd2 = Int(data, "cnd2");
			ref1 = Long(data, "ref1");
			ref2 = Long(data, "ref2");
		}
	}

	public class Item : Base
	{
		public enum Type { ALL = 0 }

		public string name;
		public string desc;
		public string info;
		public int type;
		public int sort;
		public int icon;
		public int ef_type;
		public int ef_value;

		public override void Init(IDictionary<string, object> data)
		{
			name = Str(data, "name");
			desc = Str(data, "desc");
			info = Str(data, "info");
			type = Int(data, "type");
			sort = Int(data, "sort");
			icon = Int(data, "icon");
			ef_type = Int(data, "ef_type");
			ef_value = Int(data, "ef_value");
		}
	}

	public class Equipment : Base
	{
		public enum CORRECTION_TYPE { NONE = 0, PLUS = 1, PERCENT = 2, FIX = 3 }

		public long id;
		public string name;
		public string byword;
		public int type;
		public int rare;
		public int icon;
		public int maxlv;
		public int hp;
		public int atk;
		public int def;
		public int agi;

		public override void Init(IDictionary<string, object> data)
		{
			id = Long(data, "id");
			name = Str(data, "name");
			byword = Str(data, "byword");
			type = Int(data, "type");
			rare = Int(data, "rare");
			icon = Int(data, "icon");
			maxlv = Int(data, "maxlv");
			hp = Int(data, "hp");
			atk = Int(data, "atk");
			def = Int(data, "def");
			agi = Int(data, "agi");
		}
	}

	public class CharaLevel : Base
	{
		public int level;

		public override void Init(IDictionary<string, object> data)
		{
			level = Int(data, "level");
		}
	}

	public class MikoProfile : Base
	{
		/// <summary>
		/// Nothing is read here, so an instance carries no data beyond the fact that it exists.
		/// </summary>
		public override void Init(IDictionary<string, object> data)
		{
		}
	}

	public class MultiSkill : Base
	{
		public string name;
		public string info;

		public override void Init(IDictionary<string, object> data)
		{
			name = Str(data, "name");
			info = Str(data, "info");
		}
	}

	public class NGWord : Base
	{
		public string ngword;

		public override void Init(IDictionary<string, object> data)
		{
			ngword = Str(data, "ngword");
		}
	}

	public class ChatStamp : Base
	{
		public long mid;
		public string name;
		public int atlas;
		public int height;

		public override void Init(IDictionary<string, object> data)
		{
			mid = Long(data, "mid");
			name = Str(data, "name");
			atlas = Int(data, "atlas");
			height = Int(data, "height");
		}
	}
}
