/*
 * Runs the tournament home screen. Before the screen shows, it queues the background, navigator
 * and character-icon bundles and waits for them to load. When it becomes active, it fills one of
 * three layouts from the shared tournament data: a result layout when the view type says results,
 * a final-round layout from day 6 on, and otherwise a per-day layout listing round results. Button
 * handlers open popups or ask the parent to switch content. IsReady must run before OnActive,
 * because OnActive reads the background and navigator from the loader that IsReady filled.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tournament
{
	public class TournamentHome : TournamentPanel
	{
		/// <summary>
		/// Order matters: OnActive casts tdata.battle_flg straight to this type, so a flag value of
		/// 3 selects NOBATTLE and 4 selects COLLECT.
		/// </summary>
		public enum MSGTYPE
		{
			NONE,		// メッセージ表示しない
			OK,			// 通常挑戦中
			ENTRY,		// 挑戦者エントリー
			NOBATTLE,
			COLLECT,	// 集計中
		}

		[SerializeField] private AssetBundleLoader loader;
		[SerializeField] private UITexture		bgTexture;
		[SerializeField] private SpineUtility	naviChara;

		/// <summary>
		/// All buttons in this list are enabled or disabled together, and each label in the
		/// matching list gets the same text.
		/// </summary>
		[SerializeField] private List<Commons.LongTap>	battleButton;
		[SerializeField] private List<UILabel>			battleButtonTitle;
		
		[SerializeField] private TournamentBattle	battlePopup;
		[SerializeField] private Schedule			schedulePopup;
		[SerializeField] private Reward				rewardPopup;
		[SerializeField] private Help				helpPopup;
		[SerializeField] private PastTitle			pastTitlePopup;
		[SerializeField] private TournamentRanking	rankingPopup;
		[SerializeField] private PastRanking		pastRankingPopup;

		/// <summary>
		/// Hidden for an event tournament (nonzero tournamentID) and shown for the regular one.
		/// </summary>
		[SerializeField] private List<Commons.LongTap>	tounamentButtons = new List<Commons.LongTap>();

		[SerializeField] private GameObject	resultPrefab;
		[SerializeField] private UIGrid		resultGrid;
		
		[SerializeField] private UISprite	roundSprite;
		[SerializeField] private UISprite	daySprite;

		[SerializeField] private UITable	roundTable;

		[SerializeField] private UILabel		areaLabel;
		[SerializeField] private UILabel		pointLabel;
		[SerializeField] private UILabel		statusLabel;

		[SerializeField] private GameObject	normalPanel;
		[SerializeField] private GameObject	finalPanel;
		[SerializeField] private GameObject	resultPanel;

		[SerializeField] private UIGrid			iconGrid;
		[SerializeField] private GameObject		iconPrefab;
		[SerializeField] private UILabel		finalPointLabel;
		[SerializeField] private UILabel		finalStatusLabel;
		[SerializeField] private UILabel		finalRankLabel;

		[SerializeField] private UILabel		titleLabel;
		[SerializeField] private UILabel		winLabel;
		[SerializeField] private UILabel		loseLabel;
		[SerializeField] private UILabel		countLabel;

		[SerializeField] private UILabel		messageLabel;

		/// <summary>
		/// Created on the first IsReady and reused on later visits; the result icon, the finalist
		/// icons and the loader's icon requests all share it.
		/// </summary>
		private CharacterIconAsset		iconAsset;

		public BattleResult				battleResult;

		[SerializeField] private RankCharaIcon	resultChara;

		[SerializeField] private Commons.LongTap	tipsButton;
		[SerializeField] private UIGrid				buttonGrid;
		[SerializeField] private UILabel			title;

		[SerializeField] private Commons.LongTap	partyEditBtn;

		[SerializeField] private UILabel			entryButtonLabel;

		private static int ROWCNT = 3;

		/// <summary>
		/// Queues every bundle the screen needs and returns false so the base Show does not
		/// continue at once; OnLoadAsset resumes the open sequence once loading ends. The loader is
		/// cleared first, which drops requests left from an earlier visit.
		/// </summary>
		public override bool IsReady()
		{
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			if(iconAsset == null)
				iconAsset = new CharacterIconAsset(loader);
			loader.Clear();
			loader.Add("common_bg/common_bg_7");
			loader.Add("quest/navi/navi_char_" + tdata.navi_id);
			schedulePopup.AddAsset(loader);

			// Either level may be null; the icon for the player's own result is then simply not
			// queued.
			if(tdata.my_result != null && tdata.my_result.favorite != null)
				iconAsset.AddLoadMasterId(tdata.my_result.favorite.mid);

			foreach(FinalistData data in tdata.finalists)
				iconAsset.AddLoadMasterId(data.favorite.mid);

			// パーティ編集ボタン押下可能状態にする
			partyEditBtn.gameObject.SetActive(tdata.my_status.partyBtnStatus != 0);
			// Any nonzero status shows the button, but only a positive one makes it tappable, so a
			// status of -1 leaves it visible and disabled.
			if(partyEditBtn.gameObject.activeSelf)
			    partyEditBtn.isEnabled = 0 < tdata.my_status.partyBtnStatus;

			// EventDelegate.Set replaces earlier handlers rather than adding to them, so repeated
			// visits do not stack OnLoadAsset calls.
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load();
			return false;
		}

		public void OnTapPartyEdit() {
			parent.TournamentPartyEdit();
		}

		/// <summary>
		/// Closes the loading overlay opened in IsReady and continues the base-class open sequence
		/// that IsReady held back.
		/// </summary>
		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();

			OnShowReady();
		}

		public override void OnActive()
		{
			MonoSingleton<SceneManager>.instance.ShowHeader(false);

			// The path and asset name must match what IsReady queued, or the cast yields null.
			bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_7", "bg") as Texture2D;

			// The navigator is built only on the first activation; later activations keep the
			// existing instance.
			if(!naviChara.created)
			{
				naviChara.Create(new SpineUtility.SpineAssetDirect("quest/navi/navi_char_" + tdata.navi_id, "motion"), loader, 0.2f);
				if(naviChara.isValid)
					naviChara.SetAnimation("001", true);
				naviChara.sortingOrder = 1;
			}

			areaLabel.text = tdata.my_status.area.GetTitle();

			if(Tournament.tournamentID != 0) {
				title.text = Localization.Get("TNMT_EVENT_TOURNAMENT");
				tipsButton.gameObject.SetActive(false);
				foreach(var button in tounamentButtons) button.gameObject.SetActive(false);
			}
			else {
				title.text = Localization.Get("TNMT_TOURNAMENT");
				tipsButton.gameObject.SetActive(tdata.enableTips);
				foreach(var button in tounamentButtons) button.gameObject.SetActive(true);
			}
			// Repositioned after the visibility changes so the grid closes gaps left by hidden
			// buttons.
			buttonGrid.Reposition();

			if(tdata.view_type == (int)APIManager.VIEWTYPE.RESULT)
			{
				normalPanel.SetActive(false);
				finalPanel.SetActive(false);
				resultPanel.SetActive(true);

				SetMessage(MSGTYPE.NONE);

				roundSprite.spriteName		= "tournament_text_result";
				roundSprite.MakePixelPerfect();

				daySprite.gameObject.SetActive(false);
				if(tdata.my_result != null && tdata.my_result.favorite != null) {
					resultChara.asset	= iconAsset;
					resultChara.data	= tdata.my_result;
				}
				
				// The server's text is used unless it is exactly empty, in which case the
				// localized default is shown.
				entryButtonLabel.text = (tdata.entryButtonText != string.Empty ? tdata.entryButtonText : Localization.Get("TNMT_ENTRY"));
			}
			else
			{
				resultPanel.SetActive(false);

				// Stays false outside the final-round layout, so the per-day layout never shows
				// the battle-end label for this reason.
				bool hiddenButton = false;
				if(tdata.day >= 6)
				{
					finalStatusLabel.text = (tdata.my_status.rank > 0 ? tdata.my_status.rank.ToString() : "--");
					finalPointLabel.text = "" + tdata.my_status.score;

					// The win/loss summary is shown only while battles are open and the player has
					// not lost.
					if(tdata.battle_flg == (int)APIManager.BATTLE_FLAG.OK && tdata.my_status.lose_flg == (int)APIManager.USER_STATUS.OK)
					{
						HomeBattleHistoryData data = null;
						// The first history entry for day 6 is used; if none exists, the title
						// label is shown instead of the counts.
						foreach(HomeBattleHistoryData hdata in tdata.battle_histories)
						{
							if(hdata.day == 6)
							{
								data				= hdata;
								break;
							}
						}
						
						if(data != null)
						{
							titleLabel.gameObject.SetActive(false);
							winLabel.gameObject.SetActive(true);
							
							int win				= 0;
							int lose				= 0;
							// WIN and EXCELENT count as wins, LOSE as a loss, and other marks only
							// add to the total: [WIN, EXCELENT, LOSE, ENTRY] gives 2 wins, 1 loss
							// and a total of 4.
							foreach(ResultStar.TYPE type in data.battle_list)
							{
								switch(type)
								{
									case ResultStar.TYPE.WIN:
									case ResultStar.TYPE.EXCELENT:
										win++;
										break;
										
									case ResultStar.TYPE.LOSE:
										lose++;
										break;
								}
							}
							winLabel.text			= win.ToString();
							loseLabel.text			= lose.ToString();
							countLabel.text			= Localization.Format("TNMT_LOSE_TOTAL_GAME_FORMAT", data.battle_list.Count);
						}
						else
						{
							titleLabel.gameObject.SetActive(true);
							winLabel.gameObject.SetActive(false);
						}
						
						finalRankLabel.text			= Localization.Get("TNMT_YOUR_RANK");
					}
					else
					{
						titleLabel.gameObject.SetActive(true);
						winLabel.gameObject.SetActive(false);

						finalRankLabel.text			= Localization.Get("TNMT_RANK_NOW");
					}

					normalPanel.SetActive(false);
					finalPanel.SetActive(true);
					
					daySprite.gameObject.SetActive(false);
					// A decided ranking takes priority; otherwise a player who has lost sees the
					// lost-round sprite and a player still in sees the final sprite.
					if(tdata.my_status.decide_flg == (int)APIManager.DEFINE_FLAG.OK) {
						roundSprite.spriteName	= "tournament_text_rank";
					}
					else {
						roundSprite.spriteName	= tdata.my_status.lose_flg != (int)APIManager.USER_STATUS.OK ? "tournament_text_round_lose" : "tournament_text_final";
					}
					roundSprite.MakePixelPerfect();
					
					// Finalist icons are rebuilt from scratch on each activation, so no icons from
					// a previous visit remain.
					NGUITools.DestroyChildren(iconGrid.transform);
					bool existEntryOrBattle = false;
					foreach(FinalistData data in tdata.finalists)
					{
						FinalIcon item		= NGUITools.AddChild(iconGrid.gameObject, iconPrefab).GetComponent<FinalIcon>();
						// Icons show results under the same condition as the summary above:
						// battles open and player not lost.
						item.enableResult		= tdata.battle_flg == (int)APIManager.BATTLE_FLAG.OK && tdata.my_status.lose_flg == (int)APIManager.USER_STATUS.OK;
						item.asset				= iconAsset;
						item.data				= data;
						
						// hiddenButton becomes true only when no finalist has the OLD_DEFENDER
						// result.
						if(data.result == RESULTTYPE.OLD_DEFENDER)
							existEntryOrBattle	= true;
					}
					hiddenButton				= !existEntryOrBattle;
					
					iconGrid.Reposition();
				}
				else
				{
					statusLabel.text				= (tdata.my_status.rank > 0 ? tdata.my_status.rank.ToString() : "--");
					pointLabel.text				= "" + tdata.my_status.score;

					normalPanel.SetActive(true);
					finalPanel.SetActive(false);

					daySprite.gameObject.SetActive(true);

					// Days 4–5 are round 2 (or repechage for a consolation entry), numbered from 1
					// again: day 5 gives "tournament_text_day_2". Days up to 3 use their own
					// number.
					if(tdata.day > 3) {
						roundSprite.spriteName		= tdata.my_status.type == ENTRYTYPE.CONSOLATION ? "tournament_text_repechage" : "tournament_text_round_2";
						daySprite.spriteName			= "tournament_text_day_" + (tdata.day - 3);
					}
					else {
						roundSprite.spriteName		= "tournament_text_round_1";
						daySprite.spriteName			= "tournament_text_day_" + tdata.day;
					}

					roundSprite.MakePixelPerfect();
					daySprite.MakePixelPerfect();

					NGUITools.DestroyChildren(resultGrid.transform);

					// Only histories from the current round's days are listed. In round 2, day 4
					// becomes item day 1 with type 1; in round 1, days 1–3 keep their number with
					// type 0.
					foreach(HomeBattleHistoryData data in tdata.battle_histories)
					{
						if(tdata.day > 3) {
							if(data.day >= 4 && data.day <= 5) {
								SetParam(NGUITools.AddChild(resultGrid.gameObject, resultPrefab).GetComponent<ResultItem>(), data, data.day - 3, 1);
							}
						}
						else {
							if(data.day >= 1 && data.day <= 3) {
								SetParam(NGUITools.AddChild(resultGrid.gameObject, resultPrefab).GetComponent<ResultItem>(), data, data.day, 0);
							}
						}
					}

					resultGrid.Reposition();
				}

				if(tdata.battle_flg == (int)APIManager.BATTLE_FLAG.OK)
				{
					foreach(Commons.LongTap lt in battleButton) lt.isEnabled = true;
				}
				else
				{
					foreach(Commons.LongTap lt in battleButton) lt.isEnabled = false;
				}
				foreach(UILabel label in battleButtonTitle) {
					// A player who has lost gets the live-score label regardless of hiddenButton;
					// otherwise hiddenButton chooses between battle-end and go-to-battle.
					label.text = Localization.Get(tdata.my_status.lose_flg != (int)APIManager.USER_STATUS.OK ? "TNMT_LIVE_SCORE" : (hiddenButton ? "TNMT_BATTLE_END" : "TNMT_GO_BATTLE"));
				}
				// Both NONE and OK fall into SetMessage's default case and hide the message.
				SetMessage((MSGTYPE)tdata.battle_flg);
			}


			// Counts the ENTRY marks in today's history and sends the count to the footer; the
			// count stays 0 when battles are closed or the player has lost.
			int battleCount = 0;
			if(tdata.my_status.lose_flg == (int)APIManager.USER_STATUS.OK && tdata.battle_flg == (int)APIManager.BATTLE_FLAG.OK)
			{
				foreach(HomeBattleHistoryData data in tdata.battle_histories)
				{
					if(data.day != tdata.day) continue;

					foreach(ResultStar.TYPE type in data.battle_list)
					{
						if(type == ResultStar.TYPE.ENTRY) battleCount++;
					}
					// Only the first history matching today is counted.
					break;
				}
			}
			MonoSingleton<SceneManager>.instance.GetFooter().tournamentBattleCount(battleCount.ToString());

			// Done last, after the panels, sprites and grids inside the table may have changed
			// size.
			roundTable.Reposition();
		}

		/// <summary>
		/// Summarizes one day's history into a result item using the same win/loss rule as the
		/// final layout; the day and type arguments are the values to display, while data.day is
		/// used for the state checks.
		/// </summary>
		private void SetParam(ResultItem item, HomeBattleHistoryData data, int day, int type)
		{
			int win				= 0;
			int lose				= 0;
			foreach(ResultStar.TYPE rtype in data.battle_list)
			{
				switch(rtype)
				{
					case ResultStar.TYPE.WIN:
					case ResultStar.TYPE.EXCELENT:
						win++;
						break;
						
					case ResultStar.TYPE.LOSE:
						lose++;
						break;
				}
			}

			// With tdata.day 2, history day 1 is enabled but not active, day 2 is enabled and
			// active, and day 3 is neither. A zero on either side disables the item.
			item.isEnable	= data.day != 0 && tdata.day != 0 && data.day <= tdata.day;
			item.type		= type;
			item.day			= day;
			item.win			= win;
			item.lose		= lose;
			item.count		= data.battle_list.Count;
			item.active		= data.day != 0 && tdata.day != 0 && data.day == tdata.day;
		}

		public void OnPressSchedule()
		{
			schedulePopup.Show(tdata, null);
		}

		public void OnPressTips()
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.TOURNAMENT));
		}

		public void OnPressReward()
		{
			rewardPopup.Show(tdata, null);
		}

		public void OnPressHelp()
		{
			helpPopup.Show(tdata, null, true);
		}

		public void OnPressHistory()
		{
			SetContent(TournamentPanel.CONTENT.HISTORY);
		}

		public override void OnBattleFinished()
		{
			MonoSingleton<SceneManager>.instance.ShowHeader(false);
			MonoSingleton<SceneManager>.instance.ShowFooter(false);
		}

		public void OnPressNextEntry()
		{
			SetContent(TournamentPanel.CONTENT.ENTRY);
		}

		/// <summary>
		/// Opens the past-ranking popup for the player's current area, passing its title, id and
		/// both counts.
		/// </summary>
		public void OnPressResult()
		{
			string areaTitle		= tdata.my_status.area.GetTitle();
			int areaId			= tdata.my_status.area.aid;
			int areaTotalCount	= tdata.my_status.area.total_count;
			int areaLocalCount	= tdata.my_status.area.local_count;

			pastRankingPopup.Show(areaTitle, areaId, areaTotalCount, areaLocalCount, tdata, null);
		}

		public void OnPressPastRanking()
		{
			pastTitlePopup.Show(this.tdata, null);
		}

		public void OnPressCurrentRanking()
		{
			rankingPopup.Show(this.tdata, null);
		}

		/// <summary>
		/// Final-round and decided areas go to the selection content first; every other area type
		/// goes straight to battle.
		/// </summary>
		public void OnPressBattle()
		{
			if(tdata.my_status.area.type == ENTRYTYPE.FINALROUND
				|| tdata.my_status.area.type == ENTRYTYPE.DECIDE)
				SetContent(TournamentPanel.CONTENT.SELECT);
			else
				SetContent(TournamentPanel.CONTENT.BATTLE);
		}

		/// <summary>
		/// Only ENTRY, NOBATTLE and COLLECT show the label, each with its own localized text; every
		/// other value hides it.
		/// </summary>
		private void SetMessage(MSGTYPE type)
		{
			switch(type)
			{
				case MSGTYPE.ENTRY:
					messageLabel.gameObject.SetActive(true);
					messageLabel.text		= Localization.Get("TNMT_ENTRY_MSG");
					break;
					
				case MSGTYPE.NOBATTLE:
					messageLabel.gameObject.SetActive(true);
					messageLabel.text		= Localization.Get("TNMT_BATTLE_END_MSG");
					break;

				case MSGTYPE.COLLECT:
					messageLabel.gameObject.SetActive(true);
					messageLabel.text		= Localization.Get("TNMT_AGGREGATING_MSG");
					break;

				default:
					messageLabel.gameObject.SetActive(false);
					break;
			}
		}
	}
}
