/*
 * Parses the co-op battle home response into typed fields. Every key is read with TryGetValue and
 * parsed from its ToString text, so a missing key leaves the previous value in place; "bonus" is
 * the one exception. LinkFieldData keeps a single Status, created on the first "status" key and
 * reloaded in place by ReloadStatus after that. Status tracks field moves, the current and
 * previous spark arrays, the index of the last spark whose effect has played, grid states and stun
 * timing. Several Status properties and isFirstAccess clear themselves when read, so each should
 * be read once per decision.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

namespace LinkField
{
	// 共闘戦ホームで取得するデータのラッパークラス
	public class LinkFieldData
	{
		/// <summary>
		/// Cast directly from the "rcode" integer. DISMATCH_DEFEATED follows FIELD_RELOAD, so it is
		/// 21.
		/// </summary>
		public enum RESPONSE_CODE
		{
			OK = 0,							// 参戦済み
			FINISHED,						// 開催終了済み

			PREPARING	= 10,				// エントリー中
			FIELD_RELOAD = 20,
			DISMATCH_DEFEATED,				// 敗北済み
		}

		// ギルド情報の重複を避けるため定義
		internal class GuildData
		{
			internal long gid { get; private set; }							// ギルドID
			internal string name { get; private set; }						// ギルド名
			internal long mid { get; private set; }							// ギルドマスターのID

			internal GuildData(IDictionary<string, object> data)
			{
				object tmp = null;
				// Any absent key leaves gid and mid at 0 and name at null.
				if (data.TryGetValue("gid", out tmp)) gid = long.Parse(tmp.ToString());
				if (data.TryGetValue("name", out tmp)) name = tmp.ToString();
				if (data.TryGetValue("mid", out tmp)) mid = long.Parse(tmp.ToString());
			}
		}

		// メンバーごとのデータ処理をわかりやすくするクラス
		internal class GuildMember
		{
			internal string uid { get; private set; }						// プレイヤーID
			internal string name { get; private set; }						// プレイヤー名
			internal int position { get; private set; }						// 役職
			internal CharacterIconBase.Data iconData { get; private set; }	// 共闘戦ホームで表示するアイコンデータ

			internal GuildMember(IDictionary<string, object> data)
			{
				object tmp = null;
				if ( data.TryGetValue( "uid", out tmp ) ) uid = tmp.ToString();
				if ( data.TryGetValue( "name", out tmp ) ) name = tmp.ToString();
				if ( data.TryGetValue( "position", out tmp ) ) position = int.Parse(tmp.ToString());
				if ( data.TryGetValue( "char", out tmp ) ) iconData = new CharacterIconBase.Data( tmp as IDictionary<string, object> );
			}

			/// <summary>
			/// True only for position 1. IsSubMaster is true only for 2. Any other value, including
			/// 0 from a missing key, is neither.
			/// </summary>
			internal bool IsMaster 
			{
				get
				{
					return position == 1;
				}
			}

			internal bool IsSubMaster
			{
				get
				{
					return position == 2;
				}
			}

			// ゲストの可能性があるためメンバーのユーザーIDに対してアイコンアセットを追加
			internal void AddAsset( CharacterIconAsset iconAsset )
			{
				// Queues an icon load only for a non-zero mid.
				if (iconData.mid != 0) iconAsset.AddLoadMasterId( iconData.mid );
			}
		}

		// クライアント側で表示に利用するステータスデータ
		internal class Status
		{
			// ミッション用の動的なデータ
			internal class BonusSparkData
			{
				internal int spid { get; private set; }							// マスタップレイヤーに表示するボーナススパークの画像を利用するために必要なID
				internal int grid { get; private set; }							// どのグリッドに配置されているか？

				public BonusSparkData(IDictionary<string, object> data ) 
				{
					object tmp = null;
					if ( data.TryGetValue("spid", out tmp) ) spid = int.Parse(tmp.ToString());
					if ( data.TryGetValue("grid", out tmp) ) grid = int.Parse(tmp.ToString());
				}
			}
			
			// 前回開催の情報が不要に重複することを避けるため定義
			internal class LastInfo
			{
				internal string userName { get; private set; }					// 前回開催で最も活躍したユーザーの名前
				internal int point { get; private set; }						// 前回開催で最も活躍したユーザーのスパーク獲得数
				
				internal LastInfo( IDictionary<string, object> data )
				{
					object tmp = null;
					if ( data.TryGetValue("name", out tmp) ) userName = tmp.ToString();
					if ( data.TryGetValue("point", out tmp) ) point = int.Parse(tmp.ToString());
				}
			}

			/// <summary>
			/// -1 means not yet based on a spark array. nextSparkIndex is this value plus one.
			/// </summary>
			private int _lastSparkIndex = -1;							// 開始時点に配布されているスパークの長さを管理しアクセスされる度にインクリメントする
			private int _remain;										// 残り時間
			/// <summary>
			/// Cleared by every Reload and set by the first read of isPlayableFieldChange.
			/// </summary>
			private bool isPlayedFieldChange = false;					// 演出を再生した状態になったらtrue	※演出バグで同じ演出が流れてしまうため
			private bool isJustNowOpenGrid = false;						// 今,光の壁を開封してきたか？

			internal int ticketNum { get; private set; }				// 利用回数
			internal int ticketRecoverySecond { get; private set; }		// 回復時間 リアルタイムで増減しない
			internal int myPoint { get; private set; }					// 自分のグループスパーク数(DB参照のサーバーキャッシュ値)
			internal int vsPoint { get; private set; }					// 相手のグループスパーク数(DB参照のサーバーキャッシュ値)
			internal int nowField { get; private set; }					// 現在ユーザーがいるフィールドNo
			            internal int lastField { get; private set; }					// 前回進行時に存在したフィールドNo
			internal BonusSparkData bonusSparkData { get; private set; }// 取得済みの場合はnull
			internal LastInfo lastInfo { get; private set; }			// 一番好成績を残したユーザーの記録
			internal Grid[] gridItemDataList { get; private set; }		// シャッフルされたグリッド情報のリスト 全てのメッセージを格納
			internal int lastGridNo { get; private set; }				// 最後に解放されたグリッドNoが入る
			internal int stunSecond { get; private set; }				// スタン期間
			internal Spark[] sparks { get; private set; }				// フィールド配置
			internal Spark[] oldSparks { get; private set; }			// 変更前のスパーク値(例:ボスのライフ毎)
			internal int numEnemy { get; private set; }					// 残りのボスのライフ数
			internal int maxEnemy { get; private set; }					// 最大ボスライフ数
			internal DateTime recoverStunTime { get; private set; }		// 状態判定をするための終了時刻

			internal int remainTime { get { return _remain; } }							// 残り時間
			internal string timeLimit { get { return Utility.ConvertToTextFromSecond(_remain); } }	// 表示用残り時間

			internal Status( IDictionary<string, object> data )
			{
				// Starts with lastField -1, so isJustOpenedMainfield is true until a field change
				// arrives. The grid array has 25 slots until a "grid" key replaces it.
				recoverStunTime = DateTime.MinValue;
				nowField = 0;
				lastField = -1;
				_lastSparkIndex = -1;
				sparks = new Spark[ 0 ];
				oldSparks = new Spark[ 0 ];
				gridItemDataList = new Grid[ 25 ];	// 開始時点に固定されているグリッドの個数を必要とする 現状当ゲーム基準の値
				Reload( data );
			}
			
			internal void Reload( IDictionary<string, object> data )
			{
				isPlayedFieldChange = false;

				object tmp = null;
				if (data.TryGetValue("field", out tmp))
				{
					// Every "field" key shifts nowField into lastField, even when the value is the
					// same. After two reloads on field 3, lastField and nowField are both 3.
					lastField = nowField;
					nowField = int.Parse(tmp.ToString());
				}
				if (data.TryGetValue("oldspark" , out tmp))
				{
					var dic = tmp as IDictionary<string, object>;
					int oldSparkFieldNo = 0;
					object _tmp = null;
					if (dic.TryGetValue("field", out _tmp)) oldSparkFieldNo = int.Parse(_tmp.ToString());
					// Old sparks take their field number from the nested "field" key, or 0 when it
					// is absent.
					if (dic.TryGetValue("spark", out _tmp)) oldSparks = (_tmp as object[]).Select( o => new Spark(o as IDictionary<string, object>, oldSparkFieldNo) ).ToArray();
				}
				if (data.TryGetValue("spark", out tmp)) 
				{
					// The base is taken from the array being replaced. For example, an old array
					// of 4 sparks with index -1 gives 3, so nextSparkIndex 4 is the first new
					// spark.
					if ( _lastSparkIndex == -1 ) {	// 初期化代入
						_lastSparkIndex = sparks.Length - 1;
					}
					sparks = (tmp as object[]).Select( o => new Spark(o as IDictionary<string, object>, nowField) ).ToArray();
					// Coming from field 0, the index moves to the end of the new array, so no
					// new-spark effect is pending.
					if ( lastField == 0 ) _lastSparkIndex = sparks.Length - 1;	// メインフィールドに遷移した場合はフィールド遷移演出が終わった場所が起点を再開地点とする
				}
				if (data.TryGetValue("remain", out tmp)) _remain = int.Parse(tmp.ToString());
				if (data.TryGetValue("ticket", out tmp)) ticketNum = int.Parse(tmp.ToString());
				if (data.TryGetValue("tickettm", out tmp)) ticketRecoverySecond = int.Parse(tmp.ToString());
				if (data.TryGetValue("mypoint", out tmp)) myPoint = int.Parse(tmp.ToString());
				if (data.TryGetValue("vspoint", out tmp)) vsPoint = int.Parse(tmp.ToString());
				// Unlike the other keys, a missing "bonus" clears bonusSparkData to null.
				if (data.TryGetValue("bonus", out tmp)) bonusSparkData = new BonusSparkData(tmp as IDictionary<string, object>);
				else bonusSparkData = null;
				if (data.TryGetValue("lastinfo", out tmp)) lastInfo = new LastInfo(tmp as IDictionary<string, object>);
				if (data.TryGetValue("grid", out tmp)) gridItemDataList = (tmp as object[]).Select( p => new Grid(p as IDictionary<string, object>) ).ToArray();
				if (data.TryGetValue("lastgrid", out tmp))
				{
					int lastGrid = int.Parse(tmp.ToString());
					// True only when lastgrid changes to a non-zero value. 5→7 is true, 7→7 is
					// false, and 7→0 is false.
					isJustNowOpenGrid = lastGridNo != lastGrid && lastGrid != 0;
					lastGridNo = lastGrid;

					// 最後に解放されたグリッドに最終フラグを立てる
					if ( lastGrid > 0 && gridItemDataList.Length > (lastGrid - 1) )
					{
						gridItemDataList[lastGrid - 1].LastAttacked();
					}
				}
				if (data.TryGetValue("stun", out tmp))
				{
					stunSecond = int.Parse(tmp.ToString());
					// The end time is set only when no stun is running. A stun of 30 at time t
					// ends at t+30, and a reload at t+10 with stun 20 keeps t+30.
					if ( stunSecond > 0 && recoverStunTime < DateTime.UtcNow ) recoverStunTime = DateTime.UtcNow + TimeSpan.FromSeconds(stunSecond);
				}
				if (data.TryGetValue("numenemy", out tmp)) numEnemy = int.Parse(tmp.ToString());
				if (data.TryGetValue("maxenemy", out tmp)) maxEnemy = int.Parse(tmp.ToString());
			}

			#region // custom func
			/// <summary>
			/// Own share of both points, with 0.5 when both are zero. For example, 30 against 10
			/// gives 0.75.
			/// </summary>
			internal float myGuildBarRate { get { return myPoint + vsPoint == 0 ? 0.5f : (float)myPoint / (float)(myPoint + vsPoint) ; } }
			internal int nextSparkIndex { get { return _lastSparkIndex + 1; } }
			internal bool isPlayableNewSparkEffect { get { return sparks.Length > nextSparkIndex; } }
			/// <summary>
			/// true sets -1, so nextSparkIndex is 0 and the next "spark" reload rebases on the
			/// array it replaces. false marks every current spark as played.
			/// </summary>
			internal void ResetSparkIndex(bool isOldSparkNow) { _lastSparkIndex = isOldSparkNow ? -1 : sparks.Length - 1; }
			/// <summary>
			/// True when lastField is 0 or below: before any field change, or after coming from
			/// field 0.
			/// </summary>
			internal bool isJustOpenedMainfield { get { return 0 >= lastField; } }
			/// <summary>
			/// One-shot: the first read after a Reload may be true, and every later read is false
			/// until the next Reload.
			/// </summary>
			internal bool isPlayableFieldChange { get {
				bool b = !isPlayedFieldChange && lastField != nowField && !isJustOpenedMainfield;
				isPlayedFieldChange = true; return b;	// 演出を見ると1フレームごとに参照される可能性がある  trueになった1度だけ利用できる
			} }
			internal bool isPlayableOldSpark { get {
				// Needs the field to have advanced by exactly one, for example 2→3. It also needs
				// an old spark from lastField with a range entry whose newStatus is BOSS_DEFEATED.
				bool b = lastField + 1 == nowField && oldSparks.Count( s => s.fieldNo == lastField && s.sparkRange.Count( e => e.newStatus == Grid.STATUS.BOSS_DEFEATED ) > 0 ) > 0;
				return b;
			} }
			internal bool isOpenedNoneGrid { get {
				// One-shot: reading it clears isJustNowOpenGrid. It is true only when a grid
				// opened on the same field and that grid's status is NPC.
				bool b = isJustNowOpenGrid && lastField == nowField && gridItemDataList[ lastGridNo - 1 ].status == Grid.STATUS.NPC;
				isJustNowOpenGrid = false;
				return b;
			} }

			internal bool isUnfinishedStun { get { return recoverStunTime > DateTime.UtcNow; } }
			/// <summary>
			/// Forces ticketNum to 1.
			/// </summary>
			internal void SetDummyTicketNum() { ticketNum = 1; }
			#endregion
		}

		/// <summary>
		/// Backing value for isFirstAccess, consumed on read.
		/// </summary>
		private bool _first;	// 1回のアクセスのみ有効

		internal RESPONSE_CODE rCode { get; private set; }				// サーバーパラメータを反映した返却状態コード
		internal int collaboId { get; private set; }					// 表示に利用する共闘IDを表すコード
		internal int atlasNo { get; private set; }						// 表示に利用するアトラス重複を避けるためのNo
		internal int round { get; private set; }						// エフェクトの量を決定する変数

		internal GuildData myGuild;
		internal GuildData vsGuild;
		internal List<GuildMember> memberList = new List<GuildMember>();// GuildMember型のリスト 参戦しているギルドメンバー情報を格納
		internal Status status;
		internal Commons.ChatRoomPopupPrefab.BootParam chatBootParam;	// 起動時に渡される共通で利用するパラメータ

		internal int bgid;												// バックグラウンド

		// クライアント側で表示に利用する項目はこの中で定義
		internal LinkFieldData ( AssetBundleLoader loader, IDictionary<string, object> data )
		{
			// status.Reload(data) にて新規代入する特性上、
			// このstatus変数のインスタンス生成数をインクリメントしていってしまうため、
			// 0のときのみ代入する ※アクセスを始めてから終了までを1のインスタンスで管理するため
			ReloadStatus(data);

			// ReloadStatus runs first, so rCode, ids and the single Status are set before the
			// remaining keys are read.
			object tmp;
			if ( data.TryGetValue("round", out tmp) ) round = int.Parse(tmp.ToString());
			if ( data.TryGetValue("interval", out tmp) ) interval = float.Parse(tmp.ToString());
			if ( data.TryGetValue("update", out tmp) ) update = float.Parse(tmp.ToString());
			if ( data.TryGetValue("first", out tmp) )
			{
				// Only the value 1 turns on first access.
				isFirstAccess = int.Parse(tmp.ToString()) == 1;
			}
			if ( data.TryGetValue("myguild", out tmp) ) myGuild = new GuildData( tmp as IDictionary<string, object> );
			if ( data.TryGetValue("vsguild", out tmp) ) vsGuild = new GuildData( tmp as IDictionary<string, object> );
			if ( data.TryGetValue("mbrs", out tmp) ) memberList.AddRange( (tmp as object[]).Select( p => 
			{
				GuildMember member = new GuildMember( p as IDictionary<string, object> );
				// Each member gets its own CharacterIconAsset on the shared loader.
				member.AddAsset( new CharacterIconAsset( loader ) );
				return member;
			}) );
			// 開催時のホーム画面専用キー
			chatBootParam = new Commons.ChatRoomPopupPrefab.BootParam( data );
		}

		internal float interval { get; private set; }					// DailyCron実行サイクル時間	※チュートリアルを除く
		internal float update { get; private set; }						// クライアント側実行非向けで利用するための速度の基準値

		/// <summary>
		/// The getter returns the stored flag and clears it. After true is set, the first read
		/// gives true and every later read gives false.
		/// </summary>
		internal bool isFirstAccess { get { bool b = _first; _first = false; return b; } set { _first = value; } }						// true でチュートリアルを利用する

		internal void ReloadStatus( IDictionary<string, object> data )
		{
			object tmp = null;
			// Once rCode is FINISHED it stays FINISHED. For example, rcode 1 followed by rcode 0
			// leaves it FINISHED.
			if ( data.TryGetValue("rcode", out tmp)
				&& rCode != RESPONSE_CODE.FINISHED ) rCode = (RESPONSE_CODE)int.Parse(tmp.ToString());	// 開催終了状態を保存し続ける

			if ( data.TryGetValue("collabo", out tmp) ) collaboId = int.Parse(tmp.ToString());
			if ( data.TryGetValue("atlasno", out tmp) ) atlasNo = int.Parse(tmp.ToString());
			if ( data.TryGetValue("status", out tmp) ) {
				// Later "status" values reload the existing instance, so references to it stay
				// current.
				if(status == null) status = new Status( tmp as IDictionary<string, object> );	// 初回挿入
				else status.Reload( tmp as IDictionary<string, object> );		// 再挿入
			}
		}
	}
}
