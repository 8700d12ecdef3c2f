/*
 * Turns numeric attribute, rarity and awakening values into sprite names, display labels, colors
 * and localized names. Most sprite helpers first clamp an out-of-range attribute to 0. They then
 * pass it through AttrConverter, so the ATTR index order (NONE, FIRE, WATER, TREE, LIGHT, DARK,
 * GOD) picks a different number inside the sprite name. The name-table helpers return an empty
 * string for unknown keys. Helpers that prepend a prefix then produce a name that ends right after
 * the underscore.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 属性定数
/// </summary>
public class CommonAtlasSprite
{
    /// <summary>
    /// The integer value of each member, from NONE=0 through GOD=6, is the index used into every
    /// table below.
    /// </summary>
    public enum ATTR
    {
        NONE,
        FIRE,
        WATER,
        TREE,
        LIGHT,
        DARK,
        GOD
    }

    /// <summary>
    /// The sprite-name helpers here only tell BIG apart from the rest, so NORMAL, SMALL and
    /// ORIGINAL give the same name.
    /// </summary>
    public enum SCALE
    {
        NORMAL,
        SMALL,
        BIG,
        ORIGINAL
    }

    /// <summary>
    /// Maps an attribute index to the number embedded in sprite names; e.g. FIRE (1) gives 1, WATER
    /// (2) gives 3, LIGHT (4) gives 2 and NONE (0) gives 7.
    /// </summary>
    private static readonly List<int> AttrConverter = new List<int> { 7, 1, 3, 4, 2, 5, 6 };
    /// <summary>
    /// Lowercase attribute words in the same index order, used by SkillBgSpriteName.
    /// </summary>
    private static readonly List<string> AttrNameConverter = new List<string> { "none", "fire", "water", "tree", "light", "dark", "god" };
    /// <summary>
    /// Attribute words in ATTR order, returned by AttrName and used to build plate and mark sprite
    /// names.
    /// </summary>
    public static readonly List<string> AttrNameTable = new List<string> { "nothing", "flame", "water", "wood", "light", "darkness", "god" };
    /// <summary>
    /// Only the listed rarity values have a label, so a value such as 40 yields an empty string
    /// from CharRarityName.
    /// </summary>
    public static readonly Dictionary<int, string> CharRarityNameTable = new Dictionary<int, string>() {
		{ 10,	"N" },
		{ 20,	"HN" },
		{ 30,	"R" },
		{ 50,	"UR" },
		{ 60,	"GOD" },
        { 65,   "SGOD" },
		{ 90,	"MR" },
    };
    /// <summary>
    /// Skill rarity labels go up in steps of 5 up to 50, then in steps of 10.
    /// </summary>
    public static readonly Dictionary<int, string> SkillRarityNameTable = new Dictionary<int, string>() {
		{ 10,	"C" },
		{ 15,	"C+" },
		{ 20,	"B" },
		{ 25,	"B+" },
		{ 30,	"A" },
		{ 35,	"A+" },
		{ 40,	"S" },
		{ 45,	"S+" },
		{ 50,	"SS" },
        { 60,   "SSS" },
        { 70,   "infinity" },
    };

    /// <summary>
    /// Pairs an attribute with its localized label and its display color.
    /// </summary>
    public class AttrInfo
    {
        public LocalizeText name;
        public Color32 col;
        public ATTR attr;

        public AttrInfo(LocalizeText name, Color32 col, ATTR attr)
        {
            this.name = name;
            this.col = col;
            this.attr = attr;
        }
    }

    /// <summary>
    /// Indexed by ATTR value; the eighth entry repeats NONE, so index 7 finds an entry directly
    /// instead of taking the fallback in the lookups below.
    /// </summary>
    public static readonly AttrInfo[] AttrInfoTable = {
        new AttrInfo(new LocalizeText("CMN_ATTR_NONE"), new Color32(190, 190, 190, 255), ATTR.NONE),
        new AttrInfo(new LocalizeText("CMN_ATTR_FIRE"), new Color32(255, 59, 59, 255), ATTR.FIRE),
        new AttrInfo(new LocalizeText("CMN_ATTR_WATER"), new Color32(131, 230, 255, 255), ATTR.WATER),
        new AttrInfo(new LocalizeText("CMN_ATTR_TREE"), new Color32(131, 254, 146, 255), ATTR.TREE),
        new AttrInfo(new LocalizeText("CMN_ATTR_LIGHT"), new Color32(255, 241, 80, 255), ATTR.LIGHT),
        new AttrInfo(new LocalizeText("CMN_ATTR_DRAK"), new Color32(201, 149, 255, 255), ATTR.DARK),
        new AttrInfo(new LocalizeText("CMN_ATTR_GOD"), new Color32(255, 186, 233, 255), ATTR.GOD),
        new AttrInfo(new LocalizeText("CMN_ATTR_NONE"), new Color32(190, 190, 190, 255), ATTR.NONE),
    };

    /// <summary>
    /// 属性の変換
    /// </summary>
    public static int ConvertAttr(int attr)
    {
        // Negative or too-large values fall back to index 0, so ConvertAttr(-1) and ConvertAttr(9)
        // both return 7.
        if (attr < 0 || AttrConverter.Count <= attr) attr = 0;
        return AttrConverter[attr];
    }

    /// <summary>
    /// 属性の名前を返す
    /// </summary>
    public static string AttrName(int attr)
    {
        // Unlike ConvertAttr, an out-of-range index gives an empty string, not the NONE word.
        if (0 <= attr && attr < AttrNameTable.Count) {
            return AttrNameTable[attr];
        }
        return string.Empty;
    }

    /// <summary>
    /// キャラのレア状態を返す		
    /// </summary>
    public static string CharRarityName(int rarity, bool fgod=false)
    {
        // fgod overrides the rarity value completely.
        if (fgod)
        {
            return "falseGOD";
        }
        else
        {
            if (CharRarityNameTable.ContainsKey(rarity)) {
                return CharRarityNameTable[rarity];
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// スキルのレア状態を返す		
    /// </summary>
    public static string SkillRarityName(int rarity, bool skillbook = false)
    {
        // The skillbook flag only changes rarity 70, which otherwise reads "infinity".
        if (skillbook && rarity == 70)
            return "inf";

        if (SkillRarityNameTable.ContainsKey(rarity)) {
            return SkillRarityNameTable[rarity];
        }
        return string.Empty;
    }

    /// <summary>
    /// スキルアイコン背景superspriteの名前を返す
    /// </summary>
    public static string SkillPlateName(int attr, bool large = false)
    {
        // AttrName(1) gives "skill_flame", and with large set, "skill_flame_l"; an invalid attr
        // gives "skill_".
        string name = string.Format("skill_{0}", AttrName(attr));
        if( large ) {
            name += "_l";
        }
        return name;
    }
	
    /// <summary>
    /// 天恵アイコン背景superspriteの名前を返す
    /// </summary>
    public static string AbilityPlateName(int attr, bool large = false)
    {
        string name = string.Format("ability_{0}", AttrName(attr));
        if (large)
        {
            name += "_l";
        }
        return name;
    }

    /// <summary>
    /// 天恵アイコン背景superspriteの名前を返す
    /// </summary>
    public static string GetAbilityPlateName(int attr)
    {
        // Same result as AbilityPlateName(attr, false).
        return string.Format("ability_{0}", AttrName(attr));
    }

    /// <summary>
    /// 属性マークのスプライト名を返す
    /// </summary>
    public static string GetAttrMarkSpriteName(int attr)
    {
        // e.g. attr 6 gives "attribute_god_150".
        return string.Format("attribute_{0}_150", AttrName(attr));
    }

    /// <summary>
    /// 属性のスプライト名を返す		
    /// </summary>
    public static string AttrSpriteName(int attr, SCALE scale=SCALE.NORMAL)
    {
        // Clamped before indexing AttrConverter, so an invalid attribute uses the NONE number 7.
        if (attr < 0 || AttrConverter.Count <= attr) attr = 0;
		
        string name = "common_chara_material_icon_type_{0}";
        // Only BIG keeps the name without a suffix; every other scale adds "_s", e.g. WATER at
        // NORMAL gives "common_chara_material_icon_type_3_s".
        switch (scale)
        {
            case SCALE.BIG:
                break;
            default:
			name = "common_chara_material_icon_type_{0}_s";
                break;
        }
        return string.Format(name, AttrConverter[attr]);
    }

    /// <summary>
    /// レアリティのスプライト名を返す
    /// </summary>
    public static string RareSpriteName(int rare, bool fgod = false, bool disabled=false)
    {
	// The disabled variant only inserts "off_" into the prefix; e.g. rare 30 gives
	// "chara_icon110_off_rarity_R".
	if (disabled)
        {
            return "chara_icon110_off_rarity_" + CharRarityName(rare, fgod);
        }
	else
        {
            return "chara_icon110_rarity_" + CharRarityName(rare, fgod);
        }
    }

    /// <summary>
    /// スキルレアリティのスプライト名を返す
    /// </summary>
    public static string SkillRareSpriteName(int rare, bool large = false)
    {
        // Passes skillbook as false, so rarity 70 gives "rarity_infinity", never "rarity_inf".
        string name = "rarity_" + SkillRarityName(rare, false);
        if( large ) {
            name += "_l";
        }
        return name;
    }

    /// <summary>
    /// 覚醒数のスプライト名を返す		
    /// </summary>
    public static string AwakeSpriteName(int awake, SCALE scale=SCALE.NORMAL)
    {
        // Values outside 0–4 are shown as 0 awakenings.
        if (awake < 0 || 4 < awake) awake = 0;
        string name = "chara_icon110_awake_{0}";
        switch (scale)
        {
            // BIG picks the "@2x" variant, e.g. awake 3 gives "chara_icon110_awake_3@2x".
            case SCALE.BIG:
			name = "chara_icon110_awake_{0}@2x";
                break;
            default:
                break;
        }
        return string.Format(name, awake);
    }

    /// <summary>
    /// スキル属性無しのスプライト名を返す		
    /// </summary>
    public static string SkillAttrBlankSpriteName()
    {
        return "common_skill_material_blank";
    }
    
    /// <summary>
    /// スキル属性のスプライト名を返す		
    /// </summary>
    public static string SkillAttrSpriteName(int attr)
    {
        // A negative input returns type_0 directly, whereas a too-large input is clamped to NONE
        // and gives type_7.
        if (attr < 0)
        {
            return "common_skill_material_type_0";
        }

        if (attr < 0 || AttrConverter.Count <= attr) attr = 0;
        return string.Format("common_skill_material_type_{0}", AttrConverter[attr]);
    }


    /// <summary>
    /// スキル背景のスプライト名を返す
    /// </summary>
    public static string SkillBgSpriteName(int attr)
    {
        if (attr < 0 || AttrConverter.Count <= attr) attr = 0;
        // Uses the lowercase words, e.g. attr 5 gives "common_skill_bg_dark".
        return string.Format("common_skill_bg_{0}", AttrNameConverter[attr]);
    }

    /// <summary>
    /// キャラアイコンフレームのスプライト名を返す		
    /// </summary>
    public static string CharIconFrameSpriteName(int attr, SCALE scale=SCALE.NORMAL)
    {
        if (attr < 0 || AttrConverter.Count <= attr) attr = 0;
        // The literal 0 before the number gives two digits, e.g. FIRE gives
        // "chara_icon110_type_01".
        string name = "chara_icon110_type_0{0}";//atlas("chara_icon")
        switch (scale)
        {
            case SCALE.BIG:
                name = "chara_icon110_type_0{0}@2x"; 
                break;
            default:
                break;
        }
        return string.Format(name, AttrConverter[attr]);
    }

    /// <summary>
    /// モンスターアイコンフレームのスプライト名を返す
    /// </summary>
    public static string MonsterIconFrameSpriteName(int attr)
    {
        if (attr < 0 || AttrConverter.Count <= attr) attr = 0;
        // e.g. DARK (5) gives "monster_icon_type05".
        return string.Format("monster_icon_type0{0}", AttrConverter[attr]);
    }

    /// <summary>
    /// 属性情報テーブルから属性情報を返す
    /// </summary>
    public static AttrInfo GetAttrInfo(int attr)
    {
        // The bound is AttrInfoTable's length of 8, not AttrConverter's count of 7.
        if (0 <= attr && attr < AttrInfoTable.Length) {
            return AttrInfoTable[attr];
        }
        // GetAttrColor and GetAttrName below use the same NONE fallback.
        return AttrInfoTable[(int)ATTR.NONE];
    }

    /// <summary>
    /// 属性情報テーブルから属性カラーを返す
    /// </summary>
    public static Color GetAttrColor(int attr)
    {
        if (0 <= attr && attr < AttrInfoTable.Length) {
            return AttrInfoTable[attr].col;
        }
        return AttrInfoTable[(int)ATTR.NONE].col;
    }

    /// <summary>
    /// 属性情報テーブルから属性名を返す
    /// </summary>
    public static string GetAttrName(int attr)
    {
        if (0 <= attr && attr < AttrInfoTable.Length) {
            return AttrInfoTable[attr].name.ToString();
        }
        return AttrInfoTable[(int)ATTR.NONE].name.ToString();
    }
}
