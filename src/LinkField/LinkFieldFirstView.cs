/*
 * Drives the top screen of the link field mode. AddAsset registers the background bundle with a
 * shared loader and fills the status panel, and OnLoadAsset applies the background texture once
 * the loader has finished. Show and Hide toggle the object and, from the second Show on, the scene
 * header and footer. The nested status class chooses the message, time label and button states
 * from the status code, guild membership and entry state. The result and member setting popups are
 * initialised with the same loader on their first tap. UpdateNextBattleTimeLabel refreshes the
 * relative countdown and reports whether the next battle time has passed.
 */
using UnityEngine;
using System;

namespace LinkField
{
	/// <summary>
	/// Geki No Hate First View
	/// </summary>
	public class LinkFieldFirstView : MonoBehaviour
	{
		[SerializeField] private LinkFieldResultPopup resultView;
		[SerializeField] private LinkFieldMemberSettingPopup memberSettingview;
		[SerializeField] private UITexture bgTexture;
		[SerializeField] LinkFieldStatusShowUI statusShowUI;

		AssetBundleLoader loader;
		TopData data;
		bool isInited;

		/// <summary>
		/// The bundle path comes from data. With collaboId 5 and bgid 2 it is
		/// "collabo/5/linkfield/bg/2", without a collabo it is "linkfield/bg/2", and with no data
		/// it is the common background. AddAsset and OnLoadAsset must see the same data so that
		/// both resolve the same bundle.
		/// </summary>
		string assetName
		{
			get
			{
				if (data != null)
				{
					if (data.collaboId > 0)
					{
						return string.Format("collabo/{0}/linkfield/bg/{1}", data.collaboId, data.bgid);
					}
					else
					{
						return string.Format("linkfield/bg/{0}", data.bgid);
					}
				}
				else
				{
					return "common_bg/common_bg_19";
				}
			}
		}

		/// <summary>
		/// 表示
		/// </summary>
		internal void Show()
		{
			// The first Show only activates the object and sets isInited, so the header and footer
			// are shown only on later calls. Hide likewise leaves them alone until Show has run
			// once.
			if(isInited)
			{
				MonoSingleton<SceneManager>.instance.ShowHeader(true);
				MonoSingleton<SceneManager>.instance.ShowFooter(true);
			}
			this.gameObject.SetActive(true);
			isInited = true;
		}

		/// <summary>
		/// 非表示
		/// </summary>
		internal void Hide()
		{
			if(isInited)
			{
				MonoSingleton<SceneManager>.instance.HideHeader(true);
				MonoSingleton<SceneManager>.instance.HideFooter(true);
			}
			this.gameObject.SetActive(false);
		}

		internal void AddAsset(AssetBundleLoader loader, TopData data)
		{
			this.loader = loader;
			this.data = data;
			// The bundle is only registered here. Its texture is read in OnLoadAsset, which has to
			// run after the loader finishes.
			loader.Add(assetName);
			Reload(data);
		}

		internal void OnLoadAsset()
		{
			// The file read inside the bundle differs: "top.png" for event backgrounds, and
			// "bg.png" for the common fallback used when data is null.
			bgTexture.mainTexture = loader.LoadObject(assetName, data != null ? "top.png" : "bg.png") as Texture2D;
		}

		internal void Reload(TopData data)
		{
			statusShowUI.Init(data);
		}

		internal bool UpdateNextBattleTimeLabel()
		{
			// Reports no expiry while there is no data or before the first Show.
			if (data == null || !isInited)
			{
				return false;
			}
			// Only the relative countdown text is refreshed; when an absolute time is set, the
			// label keeps what Init wrote. The result is true once the device-adjusted next battle
			// time is at or before the current UTC time.
			if (string.IsNullOrEmpty(data.absoluteNextBattleTime)) statusShowUI.UpdateNextBattleTimeLabel(data.relativeNextBattleTime);
			return data.nextBattleTimeOnDevice <= DateTime.UtcNow;
		}

		#region onTap
		public void OnTapRuleButton()
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.LINKFIELD));
		}

		public void OnTapResultButton()
		{
			// The first tap initialises the popup with the shared loader; later taps only show it.
			if (resultView.isInited)
			{
				resultView.Show();
			}
			else
			{
				resultView.Init(loader);
			}
		}

		public void OnTapPrizeButton()
		{
			// Does nothing without a prize URL, and Init hides the prize button in that same case.
			if(!string.IsNullOrEmpty(data.prizeAnnonceUrl))
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, new AnnounceWebView.BootParam() { url = data.prizeAnnonceUrl });
			}
		}

		public void OnTapRankingButton()
		{
			// An eventId below 1 opens no ranking, which matches Init showing the ranking button
			// only when eventId > 0.
			if(data.eventId < 1) return;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, new Ranking.CommonRanking.Param(Ranking.AddSceneParam.EVENT_GUILD, 4, data.eventId.ToString()));
		}

		public void OnTapMemberSettingButton()
		{
			if (memberSettingview.isInited)
			{
				memberSettingview.Show();
			}
			else
			{
				memberSettingview.Init(loader);
			}
		}

		public void OnBackKey()
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
		}
		#endregion

		/// <summary>
		/// Serializable so that its widget references are assigned in the inspector as part of the
		/// parent component.
		/// </summary>
		[Serializable]
		class LinkFieldStatusShowUI
		{
			[SerializeField] GameObject baseObject;
			[SerializeField] GameObject nextTimeObject;
			[SerializeField] UITable table;
			[SerializeField] UILabel descLabel;
			[SerializeField] UILabel remainingTimeLabel;
			[SerializeField] GameObject afterDescLabel;
			[SerializeField] GameObject otherDescObject;
			[SerializeField] UILabel otherDescLabel;
			[SerializeField] GameObject prizeButton;
			[SerializeField] GameObject rankingButton;
			[SerializeField] Commons.LongTap entryButton;
			[SerializeField] UILabel entryButtonLabel;
			[SerializeField] Commons.LongTap memberSettingButton;
			[SerializeField] UILabel memberSettingButtonLabel;

			string lastText = string.Empty;

			public LinkFieldStatusShowUI()
			{
			}

			/// <summary>
			/// 初期化
			/// </summary>
			internal void Init(TopData data)
			{
				// Conditions are checked in priority order: finished, disabled, no guild, not
				// entered, then the per-status layout. A finished event therefore shows its
				// message even to a user without a guild.
				if (data.statusCode == TopData.STATUS_CODE.FINISHED)
				{
					nextTimeObject.SetActive(false);
					otherDescObject.SetActive(true);
					baseObject.SetActive(true);
					otherDescLabel.text = Localization.Get("LF_MSG_FINISHED");
					entryButton.isEnabled = false;
					memberSettingButton.isEnabled = false;
				}
				else if (data.statusCode == TopData.STATUS_CODE.DISABLE)
				{
					nextTimeObject.SetActive(false);
					otherDescObject.SetActive(true);
					baseObject.SetActive(true);
					otherDescLabel.text = Localization.Get("LF_MSG_DISABLE");
					entryButton.isEnabled = false;
					memberSettingButton.isEnabled = false;
				}
				else if(data.guildId == 0)
				{
					nextTimeObject.SetActive(false);
					otherDescObject.SetActive(true);
					baseObject.SetActive(true);
					if(data.isDebugMode)
					{
						otherDescLabel.text = Localization.Get("LF_MSG_DEBUGMODE");
						entryButton.isEnabled = true;
						memberSettingButton.isEnabled = false;
					}
					else
					{
						otherDescLabel.text = Localization.Get("LF_MSG_GUILD_NONE");
						entryButton.isEnabled = false;
						memberSettingButton.isEnabled = false;
					}
				}
				else if (!data.isEntried)
				{
					nextTimeObject.SetActive(false);
					otherDescObject.SetActive(true);
					baseObject.SetActive(true);
					otherDescLabel.text = Localization.Get("LF_MSG_ENTRY_MASTER_ONLY");
					// Before the guild has entered, only a guild master can press entry.
					entryButton.isEnabled = data.isGuildMaster;
					memberSettingButton.isEnabled = false;
				}
				else
				{
					switch (data.statusCode)
					{
						case TopData.STATUS_CODE.ENTRY_ONLY:
							nextTimeObject.SetActive(false);
							otherDescObject.SetActive(true);
							baseObject.SetActive(true);
							otherDescLabel.text = Localization.Get("LF_MSG_ENTRIED");
							entryButton.isEnabled = false;
							memberSettingButton.isEnabled = true;
							break;
						case TopData.STATUS_CODE.BREAK_TIME:
							nextTimeObject.SetActive(true);
							otherDescObject.SetActive(false);
							baseObject.SetActive(true);
							// Without an absolute time, the label shows the relative countdown
							// plus afterDescLabel, and later text updates arrive through
							// UpdateNextBattleTimeLabel. Reposition lays the table out again after
							// afterDescLabel is toggled.
							if (string.IsNullOrEmpty(data.absoluteNextBattleTime))
							{
								descLabel.text = Localization.Get(data.isWaitingToFinishCron ? "LF_BREAK_TIME_MATCHING" : "LF_BREAK_TIME_NEXT");
								remainingTimeLabel.text = data.relativeNextBattleTime;
								afterDescLabel.SetActive(true);
							}
							else
							{
								descLabel.text = Localization.Get("LF_BATTLE_START_TIME");
								remainingTimeLabel.text = data.absoluteNextBattleTime;
								afterDescLabel.SetActive(false);
							}
							table.Reposition();
							entryButton.isEnabled = false;
							memberSettingButton.isEnabled = true;
							break;
						case TopData.STATUS_CODE.IN_SESSION:
						default:
							// In session, and any status code not listed, hides the whole status
							// panel and enables both buttons.
							baseObject.SetActive(false);
							entryButton.isEnabled = true;
							memberSettingButton.isEnabled = true;
							break;
					}
				}
				// The label of a disabled button is drawn at half alpha.
				entryButtonLabel.alpha = entryButton.isEnabled ? 1 : 0.5f;
				memberSettingButtonLabel.alpha = memberSettingButton.isEnabled ? 1 : 0.5f;
				prizeButton.SetActive(!string.IsNullOrEmpty(data.prizeAnnonceUrl));
				rankingButton.SetActive(data.eventId > 0);
			}

			internal void UpdateNextBattleTimeLabel(string text)
			{
				// Skips the label write when the text is unchanged from the previous call.
				if (lastText == text)
				{
					return;
				}
				this.remainingTimeLabel.text = lastText = text;
			}
		}
	}
}
