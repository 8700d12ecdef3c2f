/*
 * Turns the loosely typed dictionaries of multi-battle responses into typed objects: matching
 * results, room state, battle results, bonuses, reward lists, skills, enemy formations and the
 * top-level battle data with its areas, navi lines, sound lists and level-ups. Every constructor
 * that takes a dictionary returns at once on null and keeps its field defaults. After that it
 * overwrites a field only when its key is present. Numbers are read through ToString and Parse, so
 * a boxed number and a numeric string both work. Yes/no fields compare the text with "1", or with
 * "0" in one case. Nested dictionaries and arrays are handed down to the child type constructors,
 * so one top-level call builds the whole tree.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtocolService;
using System.Linq;

namespace MultiBattle
{
	/** リクエスト結果 */
	public class MatchingData
	{
		/// <summary>
		/// rcode starts as MAINTENANCE, so a response without "rcode" reads as that code.
		/// </summary>
		public RCODE rcode = RCODE.MAINTENANCE; // 結果コード
		public List<MemberData> npcs = new List<MemberData>(); // ユーザーが配置しているNPC

		/// <summary>
		/// Each "npcs" entry is handed to MemberData as a dictionary. The value must be an object[]
		/// for the loop to run.
		/// </summary>
		public MatchingData(IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object obj;
			if (data.TryGetValue ("rcode", out obj))
				rcode = (RCODE)(int.Parse (obj.ToString ()));
			if (data.TryGetValue ("npcs", out obj )) {
				foreach (object npc in (obj as object[])) {
					npcs.Add (new MemberData(npc as IDictionary<string, object>));
				}
			}
		}
	}


	/** ルーム状態情報 */
	public class RoomStatus
	{
		public WAITSTATUS roomsts; // ルーム状態
		public ROOMTYPE type = ROOMTYPE.PRIVATE;		// ルームタイプ
		public long roomid = 0;			// ルームID
		public int areaid = 0;			// バトル場所ID
		public int level = 1;			// 指御史域ID
		public int remain = 0;			// 残り人数
		public List<MemberData> members = new List<MemberData>(); // ルーム参加メンバー
		public List<MemberData> npcs = new List<MemberData>(); // ユーザーが配置しているNPC
		public List<int> stampAtlasAssetIds = new List<int>(); // スタンプ画像を含む可能性のあるAtlasAssetContent.assetIDのリスト（スタンプなしは0）
		public List<long> myOwnStampMids = new List<long>(); // スタンプ画像を含む可能性のあるスタンプのmidのリスト

		public RoomStatus()
		{
		}

		/// <summary>
		/// Enum fields go through int.Parse and a cast, so a code the enum does not define is kept
		/// as a bare number rather than rejected.
		/// </summary>
		public RoomStatus(IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object obj;
			if (data.TryGetValue ("roomsts", out obj))
				this.roomsts = (WAITSTATUS)(int.Parse (obj.ToString ()));
			if( data.TryGetValue( "roomid", out obj ) )
				this.roomid = long.Parse( obj.ToString() );
			if( data.TryGetValue( "type", out obj ) )
				this.type = (ROOMTYPE)(int.Parse (obj.ToString ()));
			if( data.TryGetValue( "areaid", out obj ) )
				this.areaid = int.Parse( obj.ToString() );
			if( data.TryGetValue( "level", out obj ) )
				this.level = int.Parse( obj.ToString() );
			if( data.TryGetValue( "remain", out obj ) )
				this.remain = int.Parse( obj.ToString() );
			if (data.TryGetValue ("members", out obj)) {
				foreach (object member in (obj as object[])) {
					// A null entry is kept as a null slot rather than dropped, so list positions
					// match the server's array. Readers of members and npcs must allow for null.
					members.Add (member != null ? new MemberData (member as IDictionary<string, object>) : null);
				}
			}
			if (data.TryGetValue ("npcs", out obj)) {
				foreach( object npc in (obj as object[]) ) {
					this.npcs.Add( npc != null ? new MemberData( npc as IDictionary<string,object> ) : null );
				}
			}

			if (data.TryGetValue ("atlases", out obj)) { // スタンプ
				this.stampAtlasAssetIds.Clear ();
				// 重複削除
				this.stampAtlasAssetIds.AddRange (((object[])obj).Select (o => int.Parse (o.ToString ())).Distinct ());
			}
			if (data.TryGetValue ("mystamps", out obj)) {
				this.myOwnStampMids.Clear ();
				// 重複削除
				this.myOwnStampMids.AddRange (((object[])obj).Select (o => long.Parse (o.ToString ())).Distinct ());
			}
		}
	}

	/** ルーム情報 */
	public class RoomInfo
	{
		public RCODE rcode = RCODE.MAINTENANCE;		// 結果コード
		public string err_info = string.Empty;		// エラー時のメッセージ
		/// <summary>
		/// Starts as an empty RoomStatus, so status is non-null when "status" is absent. A value
		/// that is not a dictionary also gives a default RoomStatus, because that constructor
		/// returns early on null.
		/// </summary>
		public RoomStatus status = new RoomStatus();	// ルーム状態

		public RoomInfo(IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object obj;
			if (data.TryGetValue ("rcode", out obj))
				this.rcode = (RCODE)(int.Parse (obj.ToString ()));
			if( data.TryGetValue( "err_info", out obj ) )
				this.err_info = obj.ToString();
			if (data.TryGetValue ("status", out obj))
				this.status = new RoomStatus (obj as IDictionary<string, object>);
		}
	}

	/** 個人戦結果 */
	public class ResultData
	{
		public bool isfriend = false;
		public bool win = false;
		public MemberData user = new MemberData(); // ユーザー情報
		public MemberData npc = new MemberData ();	// NPC情報
		/// <summary>
		/// Stays null unless "replay" is present and non-null. By contrast, user and npc start as
		/// empty MemberData and are never left null by a missing key.
		/// </summary>
		public BattleData.BattleDirection direct; // 敵編成修正後の編成情報

		public ResultData(IDictionary<string, object> data)
		{
			if (data == null)
				return;

			object obj;
			if( data.TryGetValue("isfriend", out obj) )
				isfriend = obj.ToString() == "1";
			if (data.TryGetValue ("win", out obj))
				win = obj.ToString () == "1";

            // 演出
            if (data.TryGetValue("replay", out obj) && obj != null)
            {
                this.direct = new BattleData.BattleDirection(obj as IDictionary<string, object>);
            }

            if (data.TryGetValue ("user", out obj))
				user = new MemberData (obj as IDictionary<string, object>);
			if (data.TryGetValue ("npc", out obj))
				npc = new MemberData (obj as IDictionary<string, object>);
		}
	}

	public class MultiResultData
	{
		public RCODE rcode = RCODE.MAINTENANCE;			// 結果コード
		public int areaid = 0;				// バトルエリア
		public int level = 1;				// 指御史域エリア
		public bool win = false;			// 個人戦勝敗
		public int background = 0;			// 背景
		public int bgm = 0;					// BGM
		public int naviid = 0;				// ナビシートのキャラ
		public int s_voice = 0;				// 勝利音声
		public int e_voice = 0;
		public int ticket = 0;				// マルチチケット
		/// <summary>
		/// Keeps the whole response dictionary for callers that need keys this class does not
		/// parse. It stays null when the constructor got null.
		/// </summary>
		public IDictionary<string, object> data = null;
		public List<ResultData> results = new List<ResultData>();

		public MultiResultData(IDictionary<string, object> data)
		{
			if (data == null)
				return;

			this.data = data;

			object obj;
			if (data.TryGetValue ("rcode", out obj))
				this.rcode = (RCODE)(int.Parse (obj.ToString ()));

			// Only rcode sits at the top level. Every other field comes from the nested "result"
			// dictionary, and if that is missing or not a dictionary they all keep their defaults.
			if ( data.TryGetValue("result", out obj))
			{
				IDictionary<string, object> result = obj as IDictionary<string, object>;
				if (result != null) {
					if( result.TryGetValue("areaid", out obj) )
						this.areaid = int.Parse(obj.ToString());
					if( result.TryGetValue("level", out obj) )
						this.level = int.Parse(obj.ToString());
					if( result.TryGetValue("win", out obj) )
						this.win = obj.ToString() == "1";
					if( result.TryGetValue("background", out obj) )
						this.background = int.Parse(obj.ToString());
					if( result.TryGetValue("bgm", out obj) )
						this.bgm = int.Parse(obj.ToString());
					if( result.TryGetValue("naviid", out obj) )
						this.naviid = int.Parse(obj.ToString());
					if( result.TryGetValue("s_voice", out obj) )
						this.s_voice = int.Parse(obj.ToString());
					if( result.TryGetValue("e_voice", out obj) )
						this.e_voice = int.Parse(obj.ToString());
					if( result.TryGetValue("ticket", out obj) )
						ticket = int.Parse(obj.ToString());
					// Each entry becomes a ResultData. A non-dictionary entry reaches it as null
					// and gives a result with default values.
					if (result.TryGetValue ("results", out obj)) {
						var items = obj as object[];
						foreach (var item in items) {
							results.Add (new ResultData (item as IDictionary<string,object>));
						}
					}
				}
			}
		}
	}

	/** バトルボーナス情報 */
	public class BattleBonus
	{
		public string title = string.Empty;	// ヘッダ
		public BonusData.Item bonus = null;	// ギフト内容

		/** コンストラクタ */
		public BattleBonus( BonusData.Loaders loaders, IDictionary<string, object> data )
		{
			// loaders is only passed through to BonusData.Item, which is built only when "bonus"
			// is present; otherwise bonus stays null.
			if (data == null)
				return;
			
			object obj;
			if( data.TryGetValue( "title", out obj ) )
				this.title = obj.ToString();
			if( data.TryGetValue( "bonus", out obj ) )
				this.bonus = new BonusData.Item( loaders, obj as IDictionary<string, object> );
		}
	}

	/** マルチボーナス情報 */
	public class UserBonus
	{
		public MemberData user = new MemberData(); // ユーザー情報
		public List<BattleBonus> bonuses = new List<BattleBonus>();	// ボーナス情報

		/** コンストラクタ */
		public UserBonus( BonusData.Loaders loaders ,IDictionary<string, object> data )
		{
			if (data == null)
				return;
			
			object obj;
			if (data.TryGetValue ("user", out obj)) {
				this.user = new MemberData (obj as IDictionary<string, object>);

				// アイコンをロード
				if (loaders.iconAsset != null && this.user.favorite != null && this.user.favorite.mid != 0) {
					// Only registers the favorite's mid with iconAsset; loading itself is left to
					// that loader. loaders must be non-null whenever "user" is present, because
					// the check above reads loaders.iconAsset. A user with no favorite, or with
					// mid 0, adds nothing.
					loaders.iconAsset.AddLoadMasterId (this.user.favorite.mid);
				}
			}
			if (data.TryGetValue ("bonuses", out obj)) {
				var items = obj as object[];
				foreach (var item in items) {
					bonuses.Add (new BattleBonus (loaders, item as IDictionary<string, object>));
				}
			}
		}
	}

	/** ナビシート情報 */
	public class NaviData
	{
		public string comment; // コメント
		public List<ColosseumData.NaviAction> actions = new List<ColosseumData.NaviAction>(); // アクション

		/// <summary>
		/// Actions are added in server order. comment stays null when the key is absent, unlike the
		/// string fields elsewhere in this file, which default to string.Empty.
		/// </summary>
		public NaviData( IDictionary<string, object> data )
		{
			if (data == null)
				return;

			object obj;
			if (data.TryGetValue ("comment", out obj))
				comment = obj.ToString ();
			if (data.TryGetValue ("actions", out obj)) {
				var items = obj as object[];
				foreach (var item in items) {
					actions.Add (new ColosseumData.NaviAction (item as IDictionary<string, object>));
				}
			}
		}
	}

	/** 報酬アイテム */
	public class RewardItem
	{
		/** 表示タイプ */
		public enum TYPE
		{
			TITLE,	/**< タイトル */
			ITEM,	/**< 報酬アイテム */
		}

		public TYPE type = TYPE.ITEM;			// 表示タイプ
		public string title = string.Empty;	// タイトル名
		public int rare = 0;					// レアリティ
		public BonusData.Item reward = null;	// 報酬

		/** コンストラクタ */
		public RewardItem( TYPE type, string title, int rare, BonusData.Item reward )
		{
			this.type = type;
			this.title = title;
			this.rare = rare;
			this.reward = reward;
		}

		// アイテムを作る
		private static RewardItem CreateItem( BonusData.Loaders loaders, IDictionary<string, object> data )
		{
			// Starts as an untitled ITEM with rarity 0 and no reward. A missing "rare" or "reward"
			// keeps those defaults.
			RewardItem item = new RewardItem( TYPE.ITEM, string.Empty, 0, null );

			object obj;
			if( data.TryGetValue( "rare", out obj ) )
				item.rare = int.Parse(obj.ToString());
			if( data.TryGetValue( "reward", out obj ) )
				item.reward = new BonusData.Item( loaders, obj as IDictionary<string, object> );

			return item;
		}

		// 報酬をリストに追加
		private static void ParseItems( BonusData.Loaders loaders, List<RewardItem> items, IDictionary<string, object> data )
		{
			// The title row is added before the group's rewards, so each group's heading comes
			// first. A group without "title" adds only item rows.
			object obj;
			// タイトル
			if( data.TryGetValue("title", out obj) )
				items.Add( new RewardItem(TYPE.TITLE, obj.ToString(), 0, null ) );

			// 報酬
			if( data.TryGetValue( "rewards", out obj ) )
			{
				var ary = obj as object[];
				foreach( var item in ary )
				{
					// Every entry must be a dictionary, because CreateItem reads it without a null
					// check.
					items.Add( CreateItem( loaders, item as IDictionary<string, object> ) );
				}
			}
		}

		/// <summary>
		/// Flattens "rewardlist" into one display list. For each group, ParseItems adds a TITLE
		/// row, then one ITEM row per "rewards" entry. Example: two groups, each with a title and
		/// two rewards, give six rows: T, I, I, T, I, I. data must be non-null because it is read
		/// without a check. A missing "rewardlist" gives an empty list.
		/// </summary>
		public static List<RewardItem> BuildList( BonusData.Loaders loaders, IDictionary<string, object> data )
		{
			List<RewardItem> items = new List<RewardItem>();

			object obj;
			if( data.TryGetValue( "rewardlist", out obj ) )
			{
				var ary = obj as object[];
				foreach( var item in ary )
				{
					ParseItems( loaders, items, item as IDictionary<string, object> );
				}
			}

			return items;
		}
	}

	/** マルチスキル情報 */
	public class AbilityData
	{
		public long msid;				// マルチスキルID
		public bool isowned = false;		// 持ってるか
		public bool isset = false;			// セットしているか
		public MasterData.MultiSkill master; // マスター情報

		/// <summary>
		/// Not read from the data; starts false.
		/// </summary>
		public bool selected = false;

		public AbilityData( IDictionary<string,object> data )
		{
			if (data == null)
				return;
			
			object obj;
			if (data.TryGetValue ("msid", out obj))
				this.msid = long.Parse(obj.ToString ());
			if( data.TryGetValue( "isowned", out obj ) )
				this.isowned = obj.ToString() == "1";
			if( data.TryGetValue( "isset", out obj ) )
				this.isset = obj.ToString() == "1";

			// The master is looked up only for a nonzero msid, so an entry without "msid" leaves
			// master null. DataManager.instance must be available when a nonzero id is parsed.
			if( msid != 0 )
				this.master = DataManager.instance.GetMultiMaster( msid );
		}
	}

	/** バトル相手キャラデータ */
	public class EnemyCharaData
	{
		public string name = string.Empty;		// 名前
		public int hp = 0;				// HP
		public int offense = 0;			// 攻撃力
		public int defense = 0;			// 防御力
		public int agility = 0;			// 速度
		/// <summary>
		/// Stays null when "chara" is absent.
		/// </summary>
		public CharaData chara;			// キャラデータ
		public List<int> skills = new List<int>(); // スキルリスト
		public List<int> abilities = new List<int>(); // マルチスキルリスト

		public EnemyCharaData( IDictionary<string, object> data )
		{
			if (data == null)
				return;
			
			object obj;
			if (data.TryGetValue ("name", out obj))
				this.name = obj.ToString ();
			if (data.TryGetValue ("hp", out obj))
				this.hp = int.Parse (obj.ToString ());
			if (data.TryGetValue ("offense", out obj))
				this.offense = int.Parse (obj.ToString ());
			if (data.TryGetValue ("defense", out obj))
				this.defense = int.Parse (obj.ToString ());
			if (data.TryGetValue ("agility", out obj))
				this.agility = int.Parse (obj.ToString ());
			// skills and abilities hold ints parsed from each entry's text, in server order.
			if (data.TryGetValue ("skills", out obj)) {
				var items = obj as object[];
				foreach (var item in items) {
					skills.Add (int.Parse (item.ToString ()));
				}
			}
			if (data.TryGetValue ("abilities", out obj)) {
				var items = obj as object[];
				foreach (var item in items) {
					this.abilities.Add (int.Parse (item.ToString ()));
				}
			}
			if (data.TryGetValue ("chara", out obj))
				this.chara = new CharaData (obj as IDictionary<string, object>);
		}
	}

	/** バトル相手編成情報 */
	public class EnemyData
	{
		public int index = 0;			// 番号
		public List<EnemyCharaData> chars = new List<EnemyCharaData>();	// 敵キャラデータ

		public EnemyData( IDictionary<string, object> data )
		{
			if (data == null)
				return;
			
			object obj;
			if (data.TryGetValue ("index", out obj))
				this.index = int.Parse (obj.ToString ());
			if (data.TryGetValue ("chars", out obj)) {
				var items = obj as object[];
				foreach (var item in items) {
					chars.Add (new EnemyCharaData (item as IDictionary<string, object>));
				}
			}
		}
	}

	// マルチスキルのレベルアップ情報
	public class LevelUpData
	{
		/// <summary>
		/// before and after are multi-skill master ids. MultiBattleHome passes both to
		/// DataManager.instance.GetMultiMaster to show the old and new skill names.
		/// </summary>
		public long before = 0;	// 変更前
		public long after = 0;	// 変更後

		// コンストラクタ
		public LevelUpData( IDictionary<string, object> data )
		{
			if (data == null)
				return;
			
			object obj;
			if (data.TryGetValue ("before", out obj))
				this.before = long.Parse (obj.ToString ());
			if (data.TryGetValue ("after", out obj))
				this.after = long.Parse (obj.ToString ());
		}
	}

	/** バトルデータ */
	public class MultiBattleData
	{
		public RCODE rcode = RCODE.MAINTENANCE;	// 結果コード
		public int ticket = 0;			// マルチチケット
		public List<AreaData> normals = new List<AreaData>(); // 本イベント
		public List<AreaData> events = new List<AreaData>(); // イベント
		public string defaultname = string.Empty; // 編成デフォルト名
		public int interval = 15;		// マッチング可能時間
		public bool isany = false;		// マッチングボタンが押せるかどうか
		public string anyinfo = string.Empty;	// マッチング誘導文章
		public int naviid = 0;		// ナビシートのキャラ
		public string navi_pos; // ナビシートのキャラの表示位置（left,right)
		/// <summary>
		/// Keyed by the numeric value of each "pattern" key. Keys that parse to the same number,
		/// such as "1" and "01", collapse into one entry, and the one enumerated last wins.
		/// </summary>
		public Dictionary<int,NaviData> pattern = new Dictionary<int,NaviData>();	// ナビシート情報
		public List<int> start_se = new List<int>();	// ナビシート登場時のSEリスト(初期と負けた時)
		public List<int> match_se = new List<int>();	// ナビシート台詞のランダムSEリスト(育成終わり、マッチング中)
		public List<int> vs_se = new List<int>();		// ナビシート台詞のランダムSEリスト(VS画面)
		public string scenarioName;		// ゴールドシナリオ名
		public string scenarioTitle;	// ゴールドシナリオ話数名
		/// <summary>
		/// MultiBattleHome.ShowLevelupPopup removes entries from the front as it shows them, so
		/// this list shrinks while the home panel is active.
		/// </summary>
		public List<LevelUpData> levelups = new List<LevelUpData>(); // レベルアップ情報
		/// <summary>
		/// True only when "isms" is exactly "0"; a missing key leaves it false.
		/// </summary>
		public bool disableSkills; // スキルを使わない

		public MultiBattleData( IDictionary<string, object> data )
		{
			if (data == null)
				return;

			object obj;
			if (data.TryGetValue ("rcode", out obj))
				this.rcode = (RCODE)(int.Parse (obj.ToString ()));

			if( data.TryGetValue( "ticket", out obj ) )
				this.ticket = int.Parse( obj.ToString() );
			if( data.TryGetValue( "interval", out obj ) )
				this.interval = int.Parse( obj.ToString() );
			if( data.TryGetValue( "defaultname", out obj ) )
				this.defaultname = obj.ToString();
			if( data.TryGetValue( "isany", out obj ) )
				this.isany = obj.ToString() == "1";
			if( data.TryGetValue( "anyinfo", out obj ) )
				this.anyinfo = obj.ToString();

			// Areas sit under a nested "areas" dictionary with "normal" and "event" arrays. A
			// missing or non-dictionary "areas" leaves both lists empty.
			if( data.TryGetValue( "areas", out obj ) )
			{
				IDictionary<string,object> areas = obj as IDictionary<string,object>;

				if( areas != null )
				{
					if( areas.TryGetValue( "normal", out obj ) )
					{
						List<object> items = new List<object>(obj as object[]);
						foreach (var item in items) {
							this.normals.Add (new AreaData (item as IDictionary<string, object>));
						}
					}

					if( areas.TryGetValue( "event", out obj ) )
					{
						List<object> items = new List<object>(obj as object[]);
						foreach (var item in items) {
							this.events.Add (new AreaData (item as IDictionary<string, object>));
						}
					}
				}
			}

			// The navi block is optional. Without it, naviid stays 0, navi_pos stays null and
			// pattern stays empty.
			if( data.TryGetValue( "navi", out obj ) )
			{
				var navi = obj as IDictionary<string, object>;
				if (navi != null) {
					if (navi.TryGetValue ("naviid", out obj))
						this.naviid = int.Parse (obj.ToString ());
					if (navi.TryGetValue ("navi_pos", out obj))
						this.navi_pos = obj.ToString ();
					if (navi.TryGetValue ("pattern", out obj)) {
						var patterns = obj as IDictionary<string,object>;
						foreach (var pattern in patterns) {
							this.pattern [int.Parse (pattern.Key)] = new NaviData (pattern.Value as IDictionary<string,object>);
						}
					}
				}
			}

			// Each sound list holds ints parsed from entry text, in server order. The three keys
			// are independent, so any of them may be absent and leave its list empty.
			if( data.TryGetValue( "start_se", out obj ) )
			{
				List<object> start_se_list = new List<object>(obj as object[]);
				foreach (var start_se in start_se_list) {
					this.start_se.Add (int.Parse (start_se.ToString ()));
				}
			}
			if( data.TryGetValue( "match_se", out obj ) )
			{
				List<object> match_se_list = new List<object>(obj as object[]);
				foreach (var match_se in match_se_list) {
					this.match_se.Add (int.Parse (match_se.ToString ()));
				}
			}
			if( data.TryGetValue( "vs_se", out obj ) )
			{
				List<object> vs_se_list = new List<object>(obj as object[]);
				foreach (var vs_se in vs_se_list) {
					this.vs_se.Add (int.Parse (vs_se.ToString ()));
				}
			}

			if( data.TryGetValue( "scenario_name", out obj ) )
				this.scenarioName = obj.ToString();
			if( data.TryGetValue( "scenario_title", out obj ) )
				this.scenarioTitle = obj.ToString();

			// レベルアップ情報
			if( data.TryGetValue( "levelups", out obj ) )
			{
				List<object> levelup_list = new List<object>(obj as object[]);
				foreach (var levelup in levelup_list) {
					this.levelups.Add (new LevelUpData (levelup as IDictionary<string, object>));
				}
			}
			if( data.TryGetValue( "isms", out obj ) )
				this.disableSkills = obj.ToString() == "0";
		}
	}

}
