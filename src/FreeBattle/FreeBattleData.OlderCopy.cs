/*
 * Turns the free-battle top response dictionary into typed fields for the screens in this
 * namespace. The constructor reads a key only when it is present and non-null, so absent keys
 * leave the defaults shown here, and guild, dic and party_list stay null when their keys are
 * missing. The party list is kept twice: raw under dic["forms"] for the party selection popup, and
 * parsed into BattlePartyData in the same order, so one index addresses the same party in both.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FreeBattle
{
	/// <summary>
	/// フリーバトルデータ
	/// </summary>
	public class FreeBattleData
	{
		// リクエストフラグ
		public bool account_flg = false;				// 管理者権限
		public bool team_flg = false;					// チーム編成フラグ

		public GuildDetail guild = null;				// ギルドデータ
		public Dictionary<string, object> dic;			// パーティー選択用データ

		public List<BattlePartyData> party_list;		// パーティリスト

		public bool battalion_flg = false;				// 大隊フラグ ユーザのBattalionIDが0であればfalse
		public string subscribeMessage = string.Empty;				// 大隊登録メッセージ
		public List<BattalionData> battalion_list;		// 参加可能大隊リスト

		public string closedID = string.Empty;					// 予選エントリー
		public string closedText = string.Empty;				// 予選エントリーテキスト
		public string closedImage = string.Empty;				// 予選エントリーイメージ
		public string closedTitle = string.Empty;				// 予選エントリータイトル

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="param"></param>
		public FreeBattleData(IDictionary<string, object> param)
		{
			object obj;
			// The "request" value must be a dictionary; only its "admin" entry is read.
			if (param.TryGetValue("request", out obj) && obj != null)
			{
				IDictionary<string, object> req = obj as IDictionary<string, object>;
				if (req.TryGetValue("admin", out obj) && obj != null)
				{
					// The value is parsed as an integer and then mapped to bool, so "0" gives
					// false and "1" or any other integer gives true; non-numeric text makes
					// int.Parse throw.
					account_flg = System.Convert.ToBoolean(int.Parse(obj.ToString()));
				}
			}

			if (param.TryGetValue("guild", out obj) && obj != null)
			{
				guild = new GuildDetail(obj as IDictionary);
			}
			if (param.TryGetValue("party_list", out obj) && obj != null)
			{
				IList party_list = obj as IList;
				dic = new Dictionary<string, object>();
				dic["forms"] = party_list;

				this.party_list = new List<BattlePartyData>(party_list.Count);
				foreach (object party_obj in party_list)
				{
					this.party_list.Add(new BattlePartyData(party_obj as IDictionary));
				}
			}

			// Unlike the other keys there is no null check here: a missing key gives false, but a
			// present key must hold integer text, e.g. "1" gives true and "0" false.
			battalion_flg = param.TryGetValue("battalion_flg", out obj) ? Convert.ToBoolean(int.Parse(obj.ToString())) : false;
			if (param.TryGetValue("apply_message", out obj) && obj != null)
			{
				subscribeMessage = obj.ToString();
			}
			if (param.TryGetValue("closed_id", out obj) && obj != null)
			{
				closedID = obj.ToString();
			}
			if (param.TryGetValue("closed_text", out obj) && obj != null)
			{
				closedText = obj.ToString();
			}
			if (param.TryGetValue("closed_image", out obj) && obj != null)
			{
				closedImage = obj.ToString();
			}
			if (param.TryGetValue("closed_title", out obj) && obj != null)
			{
				closedTitle = obj.ToString();
			}
		}
	}
}
