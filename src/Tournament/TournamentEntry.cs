/*
 * Turns server dictionaries into tournament status, battle history, finalist and top-level
 * tournament records, and drives the panel where the player enters a tournament. TournamentEntry
 * loads a background bundle, fills the area popup from tdata.area_list, counts down the remaining
 * time and can show a downloaded image. Pressing entry opens a confirmation; on "yes" it sends a
 * tournament/entry/ request. If the response asks for party setup, party editing runs and the
 * entry is resent with partysetup=1. Otherwise the response replaces tdata, and the panel either
 * moves to the home content or shows the rejection popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Tournament
{
	/*
		トーナメント中の状況を取得用データ
	*/
	public class HomeStatusData
	{
		/// <summary>
		/// エリア情報
		/// </summary>
		public AreaInfoData area;

		/// <summary>
		/// 特典獲得予定ptの合計
		/// </summary>
		public int score;

		/// <summary>
		/// 順位＆決勝Ｔ圏内用パーティー判定
		/// </summary>
		public int rank;

		/// <summary>
		/// Stays NOENTRY when the "type" key is absent; otherwise the server integer is cast
		/// straight to ENTRYTYPE.
		/// </summary>
		public ENTRYTYPE type = ENTRYTYPE.NOENTRY;

		public int lose_flg;

		public int partyBtnStatus;
		public int decide_flg;

		public HomeStatusData(IDictionary<string, object> data)
		{
			// Null input leaves every field at its default: area null, numbers 0, type NOENTRY.
			if (data == null) return;

			object wk;

			// エリア情報
			if (data.TryGetValue("area", out wk))
				area = new AreaInfoData(wk as IDictionary<string, object>);

			// Each number is read through ToString and int.Parse, so a boxed number or a numeric
			// string both work; a non-numeric value throws FormatException and stops construction.
			if (data.TryGetValue("score", out wk)) score = int.Parse(wk.ToString());

			if (data.TryGetValue("rank", out wk))
			{
				rank = int.Parse(wk.ToString());
			}

			if (data.TryGetValue("type", out wk))
			{
				type = (ENTRYTYPE)int.Parse(wk.ToString());
			}

			if (data.TryGetValue("lose_flg", out wk)) lose_flg = int.Parse(wk.ToString());
			if (data.TryGetValue("partybtn", out wk)) partyBtnStatus = int.Parse(wk.ToString());
			if (data.TryGetValue("decide_flg", out wk)) decide_flg = int.Parse(wk.ToString());
		}
	}

	/*
		履歴用データ
	*/
	public class BattleListData
	{
		/// <summary>
		/// True only for a placeholder row built from null data; every other field then keeps its
		/// default.
		/// </summary>
		public bool spacer;

		public string uname = string.Empty;
		/// <summary>
		/// 称号１
		/// </summary>
		public int title1;

		/// <summary>
		/// 称号２
		/// </summary>
		public int title2;

		/// <summary>
		/// レベル
		/// </summary>
		public int level;

		/// <summary>
		/// お気に入りデータ
		/// </summary>
		public FavoriteData favorite;


		public long total_score;
		/// <summary>
		/// 獲得ポイント
		/// </summary>
		public long score;

		/// <summary>
		/// 自分の順位
		/// </summary>
		public long rank;

		/// <summary>
		/// バトル結果
		/// </summary>
		public RESULTTYPE result;

		/// <summary>
		/// バトル日時
		/// </summary>
		public long rectime;

		public long replayid;

		/// <summary>
		/// 勝ち数
		/// </summary>
		public int win;

		/// <summary>
		/// 負け数
		/// </summary>
		public int lose;

		/// <summary>
		/// 引き分け数
		/// </summary>
		public int rest;

		public BattleListData(IDictionary<string, object> data)
		{
			// Null data yields a spacer row instead of an exception.
			if (data == null)
			{
				spacer = true;
				return;
			}
			object o;
			if (data.TryGetValue("uname", out o)) uname = o.ToString();
			if (data.TryGetValue("title1", out o)) title1 = int.Parse(o.ToString());
			if (data.TryGetValue("title2", out o)) title2 = int.Parse(o.ToString());
			if (data.TryGetValue("level", out o)) level = int.Parse(o.ToString());
			if (data.TryGetValue("favorite", out o)) favorite = new FavoriteData(o as IDictionary<string, object>);
			// Parsed as int and then widened to long, so a value above 2147483647 throws
			// OverflowException.
			if (data.TryGetValue("total_score", out o)) total_score = int.Parse(o.ToString());
			if (data.TryGetValue("score", out o)) score = int.Parse(o.ToString());
			if (data.TryGetValue("rank", out o)) rank = int.Parse(o.ToString());
			if (data.TryGetValue("result", out o)) result = (RESULTTYPE)((int)int.Parse(o.ToString()));
			if (data.TryGetValue("rectime", out o))
			{
				// An empty rectime string leaves rectime at 0 instead of reaching int.Parse.
				if (!string.IsNullOrEmpty(o.ToString())) rectime = int.Parse(o.ToString());
			}
			// Parsed with long.Parse, so it accepts the full 64-bit range.
			if (data.TryGetValue("replayid", out o)) replayid = long.Parse(o.ToString());
			if (data.TryGetValue("win", out o)) win = int.Parse(o.ToString());
			if (data.TryGetValue("lose", out o)) lose = int.Parse(o.ToString());
			if (data.TryGetValue("rest", out o)) rest = int.Parse(o.ToString());
		}

	}

	/// <summary>
	/// 決勝Ｔ進出者用データ
	/// </summary>
	public class FinalistData
	{
		public FavoriteData favorite;
		/// <summary>
		/// Stays LOSE when data is null or has no "result" key.
		/// </summary>
		public RESULTTYPE result = RESULTTYPE.LOSE;

		public FinalistData( IDictionary<string, object> data )
		{
			if( data == null ){ return; }

			object wk;
			if( data.TryGetValue( "favorite", out wk ) ) favorite   = new FavoriteData( wk as IDictionary<string, object> );
			if( data.TryGetValue( "result",   out wk ) ) result     = (RESULTTYPE)int.Parse( wk.ToString() );
		}
	}

	// トーナメント トップ情報プロトコル
	public class TournamentData
	{
		/// <summary>
		/// 表示タイプ
		/// </summary>
		public int view_type;

		// ここから下、view_type=１のときに必要な情報

		// トーナメント中
		//----------------------------------------------------
		/// <summary>
		/// トーナメント中の状況
		/// </summary>
		public HomeStatusData my_status;

		/// <summary>
		/// 对战记录标志（true:可见）
		/// </summary>
		public int first_history_flg;

		public int second_history_flg;

		/// <summary>
		/// 対戦履歴
		/// </summary>
		public List<HomeBattleHistoryData> battle_histories = new List<HomeBattleHistoryData>();

		public int day;

		/// <summary>
		/// トーナメントに行けるかどうか（０：未参加　１：本日対戦可能　２：本日対戦済み
		/// </summary>
		public int battle_flg;

		/// <summary>
		/// スケジュールデータ
		/// </summary>
		public ScheduleData schedule;

		/// <summary>
		/// 次回対戦開始時間
		/// </summary>
		public long starttime;

		//----------------------------------------------------

		/// <summary>
		/// オペレータイベントのＩＤ
		/// </summary>
		public int navi_id;

		/// <summary>
		/// 自分の結果
		/// </summary>
		public RankingMyData my_result;

		/// <summary>
		/// 決勝Ｔ進出者リスト
		/// </summary>
		public List<FinalistData> finalists = new List<FinalistData>();

		/// <summary>
		/// Tips開放フラグ
		/// </summary>
		public bool enableTips;

		/// <summary>
		/// 動作制限フラグ
		/// </summary>
		public bool disableTournament;

		/// <summary>
		/// エントリ停止メッセージ
		/// </summary>
		public string titleMessage;

		/// <summary>
		/// エントリ確認メッセージ
		/// </summary>
		public string confirmMessage;

		public string imgUrl;


		public string imgPos;

		/// <summary>
		/// エントリー無効理由
		/// </summary>
		public string ng_reason = string.Empty;

		/// <summary>
		/// エリア情報
		/// </summary>
		public List<AreaData> area_list = new List<AreaData>();
		public string entryButtonText = string.Empty;

		/// <summary>
		/// Only keys that are present are assigned, so absent keys keep the field initializers; the
		/// three lists stay empty rather than null.
		/// </summary>
		public TournamentData(IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;

			if (data.TryGetValue("view_type", out wk)) view_type = int.Parse(wk.ToString());
			if (data.TryGetValue("ng_reason", out wk)) ng_reason = wk.ToString();

			if (data.TryGetValue("area_list", out wk))
			{
				// The value must be an object[]; any other type casts to null and the foreach
				// throws.
				foreach (object o in wk as object[])
				{
					area_list.Add(new AreaData(o as IDictionary<string, object>));
				}
			}

			if (data.TryGetValue("my_status", out wk)) my_status = new HomeStatusData(wk as IDictionary<string, object>);
			if (data.TryGetValue("first_history_flg", out wk)) first_history_flg = int.Parse(wk.ToString());
			if (data.TryGetValue("second_history_flg", out wk)) second_history_flg = int.Parse(wk.ToString());

			if (data.TryGetValue("battle_histories", out wk))
			{
				foreach (object o in wk as object[])
				{
					battle_histories.Add(new HomeBattleHistoryData(o as IDictionary<string, object>));
				}
			}

			if (data.TryGetValue("day", out wk))
			{
				day = int.Parse(wk.ToString());
			}

			if (data.TryGetValue("battle_flg", out wk)) battle_flg = int.Parse(wk.ToString());

			if (data.TryGetValue("schedule", out wk)) schedule = new ScheduleData(wk as IDictionary<string, object>);

			if (data.TryGetValue("starttime", out wk)) starttime = long.Parse(wk.ToString());

			if (data.TryGetValue("navi_id", out wk)) navi_id = int.Parse(wk.ToString());

			if (data.TryGetValue("my_result", out wk)) my_result = new RankingMyData(wk as IDictionary<string, object>);

			if (data.TryGetValue("finalists", out wk))
			{
				foreach (object o in wk as object[])
					finalists.Add(new FinalistData(o as IDictionary<string, object>));
			}

			// 以下はスクリプトからの取得ではない場合にあるかもしれないデータ

			if (data.TryGetValue("enable_tips", out wk))
				enableTips = (wk.ToString() == "1");

			// True only when the value's text is exactly "1"; for example "2" or "true" give
			// false.
			if (data.TryGetValue("disable", out wk))
			{
				disableTournament = (wk.ToString() == "1");
			}
			if (data.TryGetValue("disable", out wk))
			{
				disableTournament = (wk.ToString() == "1");
			}
			// Message and image fields are stored raw; OnActive applies them only when they are
			// non-empty.
			if (data.TryGetValue("title_msg", out wk))
			{
				titleMessage = wk.ToString();
			}
			if (data.TryGetValue("confirm_msg", out wk))
			{
				confirmMessage = wk.ToString();
			}

			if (data.TryGetValue("img_url", out wk))
			{
				imgUrl = wk.ToString();
			}
			if (data.TryGetValue("img_pos", out wk))
			{
				imgPos = wk.ToString();
			}
			if (data.TryGetValue("entry_btn_text", out wk))
			{
				entryButtonText = wk.ToString();
			}
		}
	}

	/*
		大会へエントリーシーン
	*/
	public class TournamentEntry : TournamentPanel
	{
		/// <summary>
		/// Loads the background bundle in IsReady; its onLoad event leads to OnLoadAsset.
		/// </summary>
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private UITexture bgTexture;

		[SerializeField]
		private UIScrollablePopupList popupList;

		[SerializeField]
		private EntyConfirm confirmPopup;

		[SerializeField]
		private Help helpPopup;

		[SerializeField]
		private PastTitle pastTitlePopup;

		[SerializeField]
		private GameObject msgLabel1; // 開催中メッセージ用
		[SerializeField]
		private GameObject msgLabel2; // 次回の大会メッセージ用

		[SerializeField]
		private UILabel remainLabel; // 残り時間用ラベル

		[SerializeField]
		private GameObject maskPanel; // エントリー受付アラート用マスク

		[SerializeField]
		private UILabel titleMessage; // タイトルメッセージ
		[SerializeField]
		private UITexture texture;

		/// <summary>
		/// An inspector-serialized group for the rejection popup; Show fills both labels before
		/// activating the base object.
		/// </summary>
		[System.Serializable]
		class EntryRejectPopup
		{
			[SerializeField]
			private GameObject popupBase;
			[SerializeField]
			private UILabel areaNameLabel;
			[SerializeField]
			private UILabel enrtyQualificationLabel;
			public void Show(string areaName, string qualification)
			{
				areaNameLabel.text = areaName;
				enrtyQualificationLabel.text = qualification;
				popupBase.SetActive(true);
			}
			public void Hide()
			{
				popupBase.SetActive(false);
			}
		}
		[SerializeField]
		private EntryRejectPopup entryRejectPopup;

		/// <summary>
		/// Set by OnPressEntry from the chosen popup name, then reused by OnEntry for aid, by the
		/// response handler for the area name, and by party editing.
		/// </summary>
		private AreaData selectArea;
		/// <summary>
		/// The last displayed remaining time; OnActive sets it to -1 so Update redraws for any
		/// other value.
		/// </summary>
		private long remainTime;

		#region YWrappers.ILoadable member

		/// <summary>
		/// Always returns false; readiness is signalled later when OnLoadAsset calls OnShowReady.
		/// Clear drops earlier requests, and the loading overlay shown here is hidden in
		/// OnLoadAsset.
		/// </summary>
		public override bool IsReady()
		{
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

			loader.Clear();
			loader.Add("common_bg/common_bg_7");
			// EventDelegate.Set replaces the handler list, so repeated IsReady calls do not
			// register OnLoadAsset twice.
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load(true);

			return false;
		}

		/// <summary>
		/// ロードアセット終了
		/// </summary>
		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();

			bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_7", "bg") as Texture2D;


			// Popup items follow area_list order; the value is cleared here and set to the first
			// item in OnActive.
			List<string> wk = new List<string>();
			foreach (AreaData area in tdata.area_list)
			{
				wk.Add(area.name);
			}
			popupList.items = wk;
			popupList.value = string.Empty;

			OnShowReady();
		}
		#endregion

		#region YUIScene member


		public override void OnActive()
		{
			// The mask covers the panel while the tournament is disabled.
			maskPanel.SetActive(tdata.disableTournament);
			if (popupList.items.Count > 0)
			{
				popupList.value = popupList.items[0];
			}
			remainTime = -1;
			// Called directly so the labels are drawn at once, without waiting for the next frame.
			Update();

			// Hidden until DownloadImage gets a texture.
			texture.gameObject.SetActive(false);
			if (!string.IsNullOrEmpty(tdata.imgPos))
			{
				// imgPos must be an integer string and sets only the y offset; for example "120"
				// gives (0, 120, 0), and non-numeric text throws.
				texture.transform.localPosition = new Vector3(0, int.Parse(tdata.imgPos), 0);
			}

			if (!string.IsNullOrEmpty(tdata.titleMessage))
			{
				titleMessage.text = tdata.titleMessage;
			}

			if (!string.IsNullOrEmpty(tdata.imgUrl))
			{
				StartCoroutine(DownloadImage(tdata.imgUrl, texture));
			}
		}
		#endregion

		/// <summary>
		/// Polls the WWW every frame until it finishes or reports an error. The URL is the protocol
		/// domain plus the filtered path. On error the message is logged and the texture stays
		/// hidden. tex is read before the using block disposes the request.
		/// </summary>
		IEnumerator DownloadImage(string url, UITexture texture)
		{
			Texture2D tex = null;

			using (var www = new WWW(MonoSingleton<ProtocolManager>.instance.GetDomain() + CommonURL.Filter(url)))
			{
				while (!www.isDone && www.error == null)
				{
					yield return 0;
				}

				if (string.IsNullOrEmpty(www.error))
				{
					tex = www.texture;
				}
				else
				{
					Debug.LogError("www Error:" + www.error);
				}
			}
			if (tex != null)
			{
				texture.gameObject.SetActive(true);
				texture.mainTexture = tex;
				texture.MakePixelPerfect();
			}
		}
		/// <summary>
		/// 毎フレーム処理更新
		/// </summary>
		private void Update()
		{
			// The labels are rebuilt only when the remaining time changes, not on every frame.
			long wk = GetRemainTime();

			if (wk != remainTime)
			{
				remainTime = wk;

				if (remainTime > 0)
				{
					msgLabel1.SetActive(true);
					msgLabel2.SetActive(false);

					//１分間はみだすため加算
					wk = remainTime + 60;

					long h = wk / 3600;
					long m = (wk % 3600) / 60;

					remainLabel.text = string.Format("{0:00}:{1:00}", h, m);
				}
				else
				{
					// Zero or negative remaining time switches to the next-tournament message.
					msgLabel1.SetActive(false);
					msgLabel2.SetActive(true);
				}
			}

		}

		/// <summary>
		/// エントリーボタンプレス
		/// </summary>
		public void OnPressEntry()
		{
			// The area is matched by name, and the first match wins when names repeat; an area
			// with aid 0 opens no confirmation.
			string value = popupList.value;
			if (!string.IsNullOrEmpty(value))
			{
				foreach (AreaData area in tdata.area_list)
				{
					if (value == area.name)
					{
						selectArea = area;
						break;
					}
				}

				if (selectArea != null && selectArea.aid != 0)
				{
					confirmPopup.Show(tdata, OnEntryCallback);
				}
			}
		}


		/// <summary>
		/// 大会に関してプレス
		/// </summary>
		public void OnPressHelp()
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(Tips.CONTENT.TOURNAMENT));
		}

		/// <summary>
		/// エントリー確認後のコールバック
		/// </summary>
		/// <param name="obj"></param>
		private void OnEntryCallback(object obj)
		{
			// Only the answer "yes" proceeds; null or any other answer does nothing. selectArea is
			// checked again before sending.
			if (obj != null)
			{
				if (obj.ToString() == "yes")
				{
					if (selectArea != null && selectArea.aid != 0)
					{
						OnEntry();
					}
				}
			}
		}

		/// <summary>
		/// サーバーにエントリー処理依頼
		/// </summary>
		public void OnEntry(bool setuped = false)
		{
			// Sends aid and tid. setuped adds partysetup=1 for the resend after party editing. The
			// service's own loading display is off, so the overlay is shown here and hidden in
			// OnReceiveProtocol.
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();

			service.url = "tournament/entry/";
			service.onRecieveResponse += OnReceiveProtocol;
			service.request.param.Add("aid", selectArea.aid.ToString());
			service.request.param.Add("tid", Tournament.tournamentID);
			
			if(setuped) service.request.param.Add("partysetup", "1");

			service.isLoading = false;

			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		/// <summary>
		/// サーバーにエントリー処理した結果の応答を受け取る
		/// </summary>
		/// <param name="service"></param>
		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading();

			object o;
			// A partysetup value of 1 opens party editing and returns without replacing tdata;
			// when editing finishes, OnFinishedPartyEdit resends the entry.
			if (service.responseObject.param.TryGetValue("partysetup", out o))
			{
				var w = int.Parse(o.ToString());
				if (1 == w)
				{
					parent.TournamentPartyEdit(OnFinishedPartyEdit, selectArea);
					return;
				}
			}

			// The response is parsed into a fresh TournamentData and passed to UpdateData before
			// the content is chosen.
			tdata = new TournamentData(service.responseObject.param);

			UpdateData(tdata);

			// A non-zero view_type moves to the home content; zero shows the rejection popup with
			// ng_reason.
			if (tdata.view_type != 0)
			{
				SetContent(CONTENT.HOME, null);
			}
			else
			{
				string areaName = selectArea.name;
				// （）の部分を削る
				if (areaName.IndexOfAny(new char[] { '(', '（' }) != -1)
				{
					areaName = areaName.Substring(0, (areaName.IndexOfAny(new char[] { '(', '（' })));
				}
				entryRejectPopup.Show(Localization.Format("TNMT_AREA_FORMAT", areaName), tdata.ng_reason);
			}
		}

		/// <summary>
		/// Passed to party editing as its finish callback; resends the entry with partysetup set.
		/// </summary>
		void OnFinishedPartyEdit()
		{
			OnEntry(true);
		}

		/// <summary>
		/// 過去のタイトルを押下
		/// </summary>
		public void OnPressPastRanking()
		{
			// The popup is shown with no callback.
			pastTitlePopup.Show(tdata, null);
		}

		public void OnCloseEntryRejectPopup()
		{
			entryRejectPopup.Hide();
		}
	}
}
