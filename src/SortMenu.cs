/*
 * Runs the sort and filter dialog. OnStartScene reads a BootParam, shows the view that matches the
 * Result's mode and points that view's onClickSortMenu at OnClickDone, which hands the view's
 * Result to the onSelected callback. A background tap calls onSelected with null instead. The
 * enums hold the sort keys, orders, filters and label keys, and Result carries one choice of each
 * between the caller, the view and the callback. Utility.getSortString turns a finished Result
 * into a short summary text, picking its fields by mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SortMenu : MonoBehaviour
{
	// ボタンの箱
	[SerializeField] private GameObject main;

	// キャラ、装備、スキルのビュー
	[SerializeField] private SortMenuCharView charView;
	[SerializeField] private SortMenuEquipmentView equipmentView;
	[SerializeField] private SortMenuSkillView skillView;
	[SerializeField] private SortMenuAbilityView abilityView;
	[SerializeField] private SortMenuGuildView guildView;
	[SerializeField] private SortMenuBookView bookView;
	[SerializeField] private SortMenuAlchemyView alchemyView;

	/// <summary>
	/// 選択された際の結果
	/// </summary>
	public OnSelectedCallback onSelected;

	/// <summary>
	/// 実行モード
	/// </summary>
	public enum MODE
	{
		CHAR = 1,
		EQUIPMENT = 2,
		SKILL = 3,
		ABILITY = 4,
		GUILD = 5,
		BOOK = 6,
		ALCHEMY = 7,
		/// <summary>
		/// Shares ABILITY's value 4, so a switch case for ABILITY also catches SKILLBOOK, and a
		/// separate case label for SKILLBOOK would not compile because it duplicates ABILITY's.
		/// </summary>
		SKILLBOOK = ABILITY,	// アビリティ図鑑
	}

	/// <summary>
	/// ソート種別
	/// </summary>
	public enum TYPE
	{
		[LocalizeText("CMN_EMPTY")]
		NONE	= 0,			// なし

		/// <summary>
		/// RARE carries two labels told apart by index: getSortString passes 1 to ToText, while the
		/// views call ToText with no index.
		/// </summary>
		[LocalizeText("CMN_RARE", 1)]
		[LocalizeText("CMN_RARITY", 0)]
		RARE	= 1,			// レア度順

		[LocalizeText("CMN_LEVEL")]
		LEVEL	= 2,			// レベル順

		[LocalizeText("CMN_HP")]
		HP		= 3,			// 体力順

		[LocalizeText("CMN_ATK")]
		OFFENSE	= 4,			// 攻撃力順

		[LocalizeText("CMN_DEF")]
		DEFENSE	= 5,			// 防御力順

		[LocalizeText("CMN_AGI")]
		AGILITY	= 6,			// 素早さ順

		[LocalizeText("CMN_AWAKE_COUNT")]
		AWAKE	= 7,			// 覚醒回数順

		[LocalizeText("CMN_ADD_ORDER")]
		CREATED	= 8,			// 生成順

		[LocalizeText("CMN_NAME")]
		NAME	= 9,			// キャラ名

		// 前回のソートに戻す（なし扱い）. They carry NONE's label, since ToText may look the
		// value up under any of its names.
		[LocalizeText("CMN_EMPTY")]
		INITIALIZE	= NONE,
		/// <summary>
		/// All four aliases equal 0, so any TYPE that compares equal to NONE also compares equal to
		/// INITIALIZE, ALLCLEAR, CANCEL and BASIC.
		/// </summary>
		[LocalizeText("CMN_EMPTY")]
		ALLCLEAR	= NONE,
		[LocalizeText("CMN_EMPTY")]
		CANCEL		= NONE,
		[LocalizeText("CMN_EMPTY")]
		BASIC		= NONE,
	}

	/// <summary>
	/// ソートの種類
	/// </summary>
	public enum ORDER_TYPE
	{
		[LocalizeText("MYPG_ASC_ORDER")]
		ASC	= 0,			// 昇順

		[LocalizeText("MYPG_DESC_ORDER")]
		DESC = 1,			// 降順
	}

	/// <summary>
	/// Other names the lists give to ORDER_TYPE's ascending value.
	/// </summary>
	public static class ORDER
	{
		/// <summary>
		/// These constants are the same ORDER_TYPE value, so ORDER.ASC == ORDER_TYPE.ASC; neither
		/// class names the descending value.
		/// </summary>
		public const ORDER_TYPE ASC = ORDER_TYPE.ASC;
		public const ORDER_TYPE ASCEND = ORDER_TYPE.ASC;
	}

	/// <summary>
	/// The same, as the character lists spell it (UP: ascending).
	/// </summary>
	public static class ORDERTYPE
	{
		public const ORDER_TYPE ASC = ORDER_TYPE.ASC;
		public const ORDER_TYPE UP = ORDER_TYPE.ASC;
	}

	/// <summary>
	/// 属性の種類
	/// </summary>
	public enum ATTR
	{
		NONE = 0,			// 属性未選択
		FIRE = 1,			// かぐら
		WATER = 2,			// ミヅキ
		TREE = 3,			// キキョウ
		LIGHT = 4,			// コハル
		DARK = 5,			// ソユキ
		GOD = 6,			// 神
	}

	/// <summary>
	/// スキルの種類
	/// </summary>
	public enum SKILL_TYPE
	{
		[LocalizeText("CMN_NO_SETTING")]
		NONE = 0,			// 未選択

		[LocalizeText("CMN_ATK")]
		ATTACK = 1,			// 攻撃

		[LocalizeText("CMN_RECOVER")]
		HEAL = 2,			// 回復

		[LocalizeText("CMN_RESURRECTION")]
		RESURRECTION = 3,	// 復活

		[LocalizeText("CMN_PARAMETER_STRENGTHEN")]
		[LocalizeText("CMN_STRENGTHEN", 1)]
		POWER_UP = 4,		// 強化

		[LocalizeText("CMN_WEAKEN", 1)]
		[LocalizeText("CMN_PARAMETER_WEAKEN", 0)]
		POWER_DOWN = 5,		// 弱体
	}

	/// <summary>
	/// アビリティの種類
	/// </summary>
	public enum ABILITY_TYPE
	{
		[LocalizeText("CMN_NO_SETTING")]
		NONE = 0,			// 未追加
		[LocalizeText("CMN_COUNTERSTROKE")]
		REFLECTION = 1,		// 反撃
		[LocalizeText("CMN_AT_TIME_DEATH")]
		DEATH_TRIGGER = 2,	// 死に戻り
		[LocalizeText("CMN_AVOIDANCE")]
		AVOIDANCE = 3,		// 回避
		[LocalizeText("CMN_FIRST_STRIKE")]
		PRE_EMPT = 4,		// 先制
		[LocalizeText("CMN_ABNORMAL_STATE")]
		BAD_STATUS = 5,		// 状態異常
		[LocalizeText("CMN_STATE_STRENGTHEN")]
		GOOD_STATUS = 6,	// 状態強化
		[LocalizeText("CMN_PARAMETER_STRENGTHEN")]
		[LocalizeText("CMN_STRENGTHEN", 1)]
		POWER_UP = 7,		// パラメータ強化
		[LocalizeText("CMN_PARAMETER_WEAKEN")]
		[LocalizeText("CMN_WEAKEN", 1)]
		POWER_DOWN = 8,		// パラメータ弱体
	}

	/// <summary>
	/// ギルドソートの種別
	/// </summary>
	public enum GUILD_TYPE
	{
		[LocalizeText("CMN_RANK")]
		USER_RANK	= 0,		// ギルドランク

		[LocalizeText("CMN_JOIN_DATE")]
		JOIN_DATE	= 1,		// ギルド加入時期

		[LocalizeText("CMN_LOGIN")]
		LAST_LOGIN	= 2,		// 最終ログイン

		[LocalizeText("CMN_POWER")]
		USER_POWER	= 3,		// 総合戦力
	}

	/// <summary>
	/// ソートタイプ
	/// </summary>
	[Flags]
	public enum BOOKTYPE
	{
		NONE = 0,			// 未選択
		/// <summary>
		/// Bit flags built by SortMenuBookView.GetResult, so ticking both gives SKILL|ABILITY = 3.
		/// </summary>
		SKILL = 1<<0,			// スキル
		ABILITY = 1<<1,			// アビリティ
		/// <summary>
		/// ALL is 0, so (filter &amp; ALL) != 0 is never true; 0 means nothing is ticked, and
		/// getSortString labels it the same as both.
		/// </summary>
		ALL = NONE,				// 未選択は全表示
	}
	/// <summary>
	/// ソートタイプ
	/// </summary>
	public enum BOO_KTYPE
	{
		[LocalizeText("CMN_EMPTY")]
		NONE = 0,			// なし
		[LocalizeText("CMN_RARE", 1)]
		[LocalizeText("CMN_RARITY", 0)]
		RARE = 1,			// レア
		/// <summary>
		/// The values are 0, 1, 9 and 10 with nothing between them, so an int cast to this type is
		/// a named key only when it is one of these.
		/// </summary>
		[LocalizeText("CMN_SKILL_ORDER")]
		[LocalizeText("CMN_SKILL", 1)]
		SKILL = 9,			// スキル
		[LocalizeText("CMN_POSSESSION_NUM", 1)]
		[LocalizeText("CMN_POSSESSION_NUM", 0)]
		NUM = 10,			// 所持数
		[LocalizeText("CMN_EMPTY")]
		ALLCLEAR = NONE,	// 初期化 (NONE's label: ToText may look the value up under either name)
	}
	/// <summary>
	/// ソートタイプ
	/// </summary>
	[Flags]
	public enum ALCHEMYTYPE
	{
		/// <summary>
		/// Flags built by SortMenuAlchemyView.GetResult, so ticking both gives NORMAL|EVENT = 3.
		/// </summary>
		NONE = 0,
		NORMAL = 1<<0,
		EVENT = 1<<1,
	}

	/// <summary>
	/// 結果を処理するためのデリゲート
	/// </summary>
	public delegate void OnSelectedCallback(Result result);

	/// <summary>
	/// 結果
	/// </summary>
	public class Result
	{
		/// <summary>
		/// getSortString reads different fields by mode: CHAR and EQUIPMENT use sortType, SKILL
		/// uses skillType, ABILITY uses abilityType, GUILD uses guildType, and BOOK and ALCHEMY use
		/// bookType plus their own filter.
		/// </summary>
		public MODE mode;											// 実行モード
		public bool isBookSort;										// 図鑑ソートフラグ
		public ORDER_TYPE orderType = ORDER_TYPE.DESC;				// オーダータイプ.
		/// <summary>
		/// Both lists start empty rather than null, so the views can call Clear on them without a
		/// check.
		/// </summary>
		public List<ATTR> attrFilterList = new List<ATTR>();		// 属性絞り込み.
		public List<TYPE> filterList = new List<TYPE>();			// 絞り込み種別.
		public TYPE sortType;										// ソート種別.
		public bool isSelected_SingleTarget;						// 単体ソース種別.
		public bool isSelected_MultipleTarget;						// 複数ソース種別.
		public SKILL_TYPE skillType;								// スキルの種類
		public ABILITY_TYPE abilityType;							// アビリティの種類
		/// <summary>
		/// A Result made without a guild choice sorts by join date, and any new Result sorts
		/// descending.
		/// </summary>
		public GUILD_TYPE guildType = GUILD_TYPE.JOIN_DATE;			// ギルドの種類
		public BOOKTYPE bookfilter;									//図鑑条件
		public ALCHEMYTYPE alchemyfilter;							//錬金条件	
		public BOO_KTYPE bookType;										//図鑑ソートタイプ	


		/// <summary>
		/// This is the only constructor, so every Result starts with a mode; the views that build
		/// their own default pass their mode here.
		/// </summary>
		public Result(MODE mode)
		{
			this.mode = mode;
		}
	}

	/// <summary>
	/// ソート結果の文字列を生成します
	/// </summary>
	public static class Utility
	{
		/// <summary>
		/// 指定された結果からソートを表す文字列を生成します
		/// </summary>
		/// <returns>The sort string.</returns>
		/// <param name="result">Result.</param>
		public static string getSortString(Result result)
		{
			// The target label is set only when exactly one of single and multiple is chosen. For
			// example, single=true with multiple=true, or neither, leaves it empty.
			string singleMultiple = string.Empty;
			if (result.isSelected_SingleTarget && !result.isSelected_MultipleTarget)
				singleMultiple = Localization.Get("SORT_TARGET_SINGLE");
			else if (!result.isSelected_SingleTarget && result.isSelected_MultipleTarget)
				singleMultiple = Localization.Get("SORT_TARGET_MUITIPLE");

			switch (result.mode)
			{
				case SortMenu.MODE.CHAR:
				case SortMenu.MODE.EQUIPMENT:
					// Gives "sort/order", e.g. LEVEL with DESC becomes the LEVEL label, a slash,
					// then the descending label.
					return string.Format("{0}/{1}", result.sortType.ToText(1), result.orderType.ToText());

				case SortMenu.MODE.SKILL:
					// SKILL and ABILITY share one format key, filled with the type label, the
					// target label (possibly empty) and the order label.
					return Localization.Format("SORT_SKILL_FILTER_FORMAT", result.skillType.ToText(1), singleMultiple, result.orderType.ToText());

				case SortMenu.MODE.ABILITY:
					return Localization.Format("SORT_SKILL_FILTER_FORMAT", result.abilityType.ToText(1), singleMultiple, result.orderType.ToText());

				case SortMenu.MODE.GUILD:
					return string.Format("{0}/{1}", result.guildType.ToText(1), result.orderType.ToText());

				case SortMenu.MODE.BOOK:
					string skill = string.Empty;
					// This tests equality, not bits. SKILL (1) or ABILITY (2) alone picks a
					// one-sided label, while 0 and SKILL|ABILITY (3) both fall to the combined
					// label.
					if(result.bookfilter == BOOKTYPE.SKILL){
						skill = Localization.Get("SORT_SKILL_ONLY");
					}else if(result.bookfilter == BOOKTYPE.ABILITY){
						skill = Localization.Get("SORT_ABILITY_ONLY");
					}else{
						skill = Localization.Get("SORT_SKILL_ABILITY");
					}
					return string.Format("{0}/{1}\n{2}", result.bookType.ToText(1), result.orderType.ToText(), skill);

				case SortMenu.MODE.ALCHEMY:
					string alchemy = string.Empty;
					// Same rule as the book branch: exactly NORMAL or exactly EVENT picks a
					// one-sided label, and 0 or 3 gives the combined one.
					if(result.alchemyfilter == ALCHEMYTYPE.NORMAL){
						alchemy = Localization.Get("SORT_NORMAL_ONLY");
					}else if(result.alchemyfilter == ALCHEMYTYPE.EVENT){
						alchemy = Localization.Get("SORT_EVENT_ONLY");
					}else{
						alchemy = Localization.Get("SORT_NORMAL_EVENT");
					}
					// Alchemy also sorts by bookType, the same BOO_KTYPE key the book view uses.
					return string.Format("{0}/{1}\n{2}", result.bookType.ToText(1), result.orderType.ToText(), alchemy);
			}

			// Reached only for an int cast to MODE that matches none of the cases above.
			return string.Empty;
		}
	}

	/// <summary>
	/// Passed to OnStartScene as an object; a null or any other type is replaced by an empty
	/// BootParam.
	/// </summary>
	public class BootParam
	{
		public OnSelectedCallback onSelected;
		/// <summary>
		/// OnStartScene reads initStatus.mode with no null check, so this must be set.
		/// </summary>
		public Result initStatus;
		public bool useEvoFilter;
	}

	void Awake()
	{
		// Keeps the dialog hidden until OnStartScene has prepared a view; OnStartScene turns it
		// back on as its last step.
		this.main.gameObject.SetActive(false);
	}

	public void OnStartScene(object param)
	{
		BootParam p = param as BootParam;

		if(p == null) p = new BootParam();

		// Replaced on each start, so only the latest caller receives the result.
		this.onSelected = p.onSelected;

		// Hides earlier views before the one for the new mode is shown.
		charView.Hide();
		equipmentView.Hide();
		skillView.Hide();
		abilityView.Hide();
	
		// The chosen view keeps a reference to initStatus and edits it in place as the player
		// clicks, so the caller's own Result object changes too.
		switch(p.initStatus.mode)
		{
		case MODE.CHAR:
			charView.Show(p.initStatus);
			// The view's OK button routes its Result back through OnClickDone.
			charView.onClickSortMenu = OnClickDone;
			break;

		case MODE.EQUIPMENT:
			equipmentView.Show(p.initStatus);
			equipmentView.onClickSortMenu = OnClickDone;
			break;

		case MODE.SKILL:
			skillView.Show(p.initStatus);
			skillView.onClickSortMenu = OnClickDone;
			break;

		case MODE.ABILITY:
			abilityView.Show(p.initStatus);
			abilityView.onClickSortMenu = OnClickDone;
			break;

		case MODE.GUILD:
			guildView.Show(p.initStatus);
			guildView.onClickSortMenu = OnClickDone;
			break;

		case MODE.BOOK:
			bookView.Show(p.initStatus);
			bookView.onClickSortMenu = OnClickDone;
			break;

		case MODE.ALCHEMY:
			alchemyView.Show(p.initStatus);
			alchemyView.onClickSortMenu = OnClickDone;
			break;
		}

		this.main.gameObject.SetActive(true);
	}

	/// <summary>
	/// 背景タップイベント
	/// </summary>
	public void OnClickBackground()
	{
		// Passes null in place of a Result, so nothing the view collected is sent.
		if(onSelected != null)
		{
			onSelected(null);
		}
	}

	/// <summary>
	/// 決定押下時のイベント
	/// </summary>
	public void OnClickDone(Result param = null)
	{
		// Forwards the view's Result as it is; the view's GetResult has already copied its toggle
		// states into it.
		Result result = param;

		if(onSelected != null)
		{
			onSelected(result);
		}
	}

}
