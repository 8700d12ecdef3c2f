/*
 * Runs a two-player free-battle room: the local user creates or joins a room, picks a party and
 * toggles ready, while the room is polled until the server reports a battle. IsReady requests a
 * new room when roomData is null, or reloads icons for the current room. Every room reply goes
 * through OnReceiveProtocol, which replaces roomData and reloads icons, and OnLoadAsset then calls
 * OnActive or OnShowReady. OnActive shows errors for statuses 2 to 6, starts the battle on status
 * 1, and otherwise schedules the next CheckBattleStatus five seconds later through Update, so the
 * room keeps refreshing until a battle, an error or an exit.
 */
using UnityEngine;


namespace FreeBattle
{
	public class FreeBattleRoom : BattlePanel
	{
		[SerializeField]
		AssetBundleLoader loader;			// アセットバンドル
		[SerializeField]
		UIPopup exitConfirmPopup;			// 退室時確認ポップアップ
		[SerializeField]
		Commons.LongTap battleButton;		// バトル開始ボタン
		[SerializeField]
		Commons.LongTap nextButton;			// 次へボタン
		[SerializeField]
		UILabel roomNoLabel;				// 部屋ＮＯ
		[SerializeField]
		UILabel buttonLabel;				// ボタン文言
		[SerializeField]
		FreeBattleSelect selectPopup;		// パーティ選択
		[SerializeField]
		ErrorPopup errorPopup;				// エラーポップアップ

		[SerializeField]
		CharaInfo hostInfo;					// 部屋を建てたユーザの情報
		[SerializeField]
		CharaInfo chgrInfo;					// 部屋に入ったユーザの情報

		CharacterIconAsset iconAsset = null;
		/// <summary>
		/// Seconds between room status polls.
		/// </summary>
		private static float CHECKTIMEPERIOD = 5.0f;		// バトル開始ルームチェックの時間
		/// <summary>
		/// Absolute Time.time of the next poll, with 0 meaning none; e.g. OnActive at time 12.0
		/// sets 17.0, and the first Update after 17.0 sends the check.
		/// </summary>
		private float checkTime;							// チェックタイム 0より大きいときにカウントダウン
		/// <summary>
		/// Index into battleData.party_list; it survives between visits and is reset only on exit.
		/// </summary>
		private int partySelectIndex;						// 自分のパーティのインデックス値
		/// <summary>
		/// Set when the local user has just turned ready, so the next OnActive greys out the battle
		/// button for three seconds.
		/// </summary>
		private bool disableButton = false;

		[System.Serializable]
		private class CharaInfo
		{
			public GameObject charaPanel;
			public CharacterIconBase icon;
			[SerializeField]
			internal Commons.UserTitlePrefab titlePrefab;
			public UILabel name;
			public UILabel level;
			public UILabel guild;
			public GameObject partyPanel;
			public UILabel partyNo;
			public Commons.LongTap button;
			public UILabel okLabel;
			public GameObject winAnim;
		}

		public override bool IsReady()
		{
			// Stops any poll scheduled on an earlier visit.
			checkTime = 0f;

			battleButton.gameObject.SetActive(true);
			nextButton.gameObject.SetActive(false);
			hostInfo.winAnim.gameObject.SetActive(false);
			chgrInfo.winAnim.gameObject.SetActive(false);
			// Reset to 0 when it no longer falls inside the current party list.
			if (partySelectIndex < 0 || partySelectIndex >= battleData.party_list.Count)
			{
				partySelectIndex = 0;
			}
			if (roomData == null)
			{
				ProtocolService.DefaultService req = new ProtocolService.DefaultService();
				req.url = "freebattle/room/in/";
				req.onRecieveResponse += OnReceiveProtocol;
				req.request.param.Add("no", "0");		// 新規ルーム作成
				req.isLoading = false;
				ProtocolManager.Request(req);
				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
			}
			else
			{
				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
				Reload();
			}

			// Always false here; OnLoadAsset later calls OnShowReady.
			return false;
		}

		private void CheckBattleStatus(bool isLoading = false)
		{
			// Reset before sending, so Update does not resend every frame while the reply is
			// pending; OnActive sets the next time.
			checkTime = 0f;
			long pid = 0;
			if (0 <= partySelectIndex && partySelectIndex < battleData.party_list.Count)
			{
				pid = battleData.party_list[partySelectIndex].pid;
			}
			// With pid 0 no request is sent and checkTime stays 0, so polling stops until another
			// call.
			if (pid != 0)
			{
				ProtocolService.DefaultService req = new ProtocolService.DefaultService();
				req.url = "freebattle/room/battle/";
				req.onRecieveResponse += OnReceiveProtocol;
				req.request.param.Add("no", roomData.no.ToString());
				// Sends the local ready flag, so a ready toggle reaches the server only through
				// this request.
				req.request.param.Add("ready_flg", isReady() ? "1" : "0");
				req.request.param.Add("pid", pid.ToString());
				req.isLoading = false;
				ProtocolManager.Request(req);

				if (isLoading)
				{
					MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
				}
			}
		}

		void Update()
		{
			// A value of 0 means no poll is pending.
			if (checkTime > 0)
			{
				if (Time.time > checkTime)
				{
					CheckBattleStatus(false);
				}
			}
		}

		/// <summary>
		/// Returns the local user's side, checking the host first, or null when neither side is the
		/// local user.
		/// </summary>
		UserData GetSelfData()
		{
			// どのユーザになるか
			if (roomData.host_info != null && roomData.host_info.self)
			{
				return roomData.host_info;
			}
			if (roomData.chgr_info != null && roomData.chgr_info.self)
			{
				return roomData.chgr_info;
			}
			return null;
		}

		bool isReady()
		{
			UserData data = GetSelfData();
			if (data != null)
			{
				// The local user's ready flag, or false when the user is on neither side; it is
				// separate from the panel's IsReady.
				return data.ready;
			}
			return false;
		}

		// プロトコル受取
		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// Every room reply, whether from joining or polling, replaces roomData wholesale.
			roomData = new BattleRoomData(service.responseObject.param);
			Reload();
		}
		void Reload()
		{
			// Clears the loader so only the current host and challenger icons are queued.
			loader.Clear();

			// アセットの追加
			if (iconAsset == null)
			{
				iconAsset = new CharacterIconAsset(loader);
			}
			if (roomData.host_info != null)
			{
				iconAsset.AddLoadMasterId(roomData.host_info.favorite.mid);
			}
			if (roomData.chgr_info != null)
			{
				iconAsset.AddLoadMasterId(roomData.chgr_info.favorite.mid);
			}

			loader.Load(true);
		}

		public override void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();

			// トーナメント用のダウンロードから来ている場合の対策
			if (gameObject.activeSelf)
			{
				// When the panel is already showing, for example after a poll reply, OnActive
				// refreshes it directly.
				OnActive();
			}
			else
			{
				OnShowReady();
			}
		}

		private void OnErrorPopupClosed(object obj)
		{
			// Clearing roomData makes the next IsReady ask for a new room.
			roomData = null;
			MonoSingleton<SceneManager>.instance.ShowFooter(true);
			SetContent(CONTENT.HOME);
		}

		public override void OnActive()
		{
			string errorStr = null;
			switch (roomData.status)
			{
				case 2:
					errorStr = Localization.Get("FREE_BTL_ROOM_REMOVED");
					break;
				case 3:
					errorStr = Localization.Get("FREE_BTL_ROOM_CANT_CREATE");
					break;
				case 4:
					errorStr = Localization.Get("FREE_BTL_ROOM_FULL");
					break;
				case 5:
					errorStr = Localization.Get("FREE_BTL_ROOM_NOT_EXIST");
					break;
				case 6:
					errorStr = Localization.Get("FREE_BTL_ROOM_SERVER_ERROR");
					break;
			}
			// On an error both panels are cleared, the room number shows "--" and the battle
			// button is disabled, and no poll is scheduled, because checkTime is still the 0 set
			// by IsReady or CheckBattleStatus.
			if (!string.IsNullOrEmpty(errorStr))
			{
				SetUserParam(hostInfo, null);
				SetUserParam(chgrInfo, null);
				roomNoLabel.text = "--";
				SetButtonState(false);

				errorPopup.Show(errorStr, OnErrorPopupClosed);
				return;
			}
			MonoSingleton<SceneManager>.instance.HideFooter(true);

			// Zero-padded to five digits, e.g. room 42 shows "00042".
			roomNoLabel.text = roomData.no.ToString("00000");
			SetUserParam(hostInfo, roomData.host_info);
			SetUserParam(chgrInfo, roomData.chgr_info);
			// disableButton is used up here, and EnableButton is invoked by name three seconds
			// later, so renaming that method breaks the re-enable.
			if (disableButton)
			{
				disableButton = false;
				SetButtonState(false);
				Invoke("EnableButton", 3f);
			}
			else
			{
				SetButtonState(true);
			}

			// Status 1 carries the battle in roomData.direct, and polling stops while it plays.
			if (roomData.status == 1)
			{
				checkTime = 0f;
				ExecuteBattle(roomData.direct);
			}
			else
			{
				checkTime = Time.time + CHECKTIMEPERIOD;
			}
		}

		private void EnableButton()
		{
			SetButtonState(true);
		}

		public override void OnBattleFinished()
		{
			MonoSingleton<SceneManager>.instance.ShowHeader(false);

			if (roomData.host_info != null && roomData.host_info.self)
			{
				// Clearing the local ready flag makes the next check send ready_flg 0.
				roomData.host_info.ready = false;
				// A non-zero result shows the win animation on the local user's side, and zero
				// shows it on the opponent's.
				if (roomData.direct.result != 0)
				{
					hostInfo.winAnim.gameObject.SetActive(true);
				}
				else
				{
					chgrInfo.winAnim.gameObject.SetActive(true);
				}
			}
			else if (roomData.chgr_info != null && roomData.chgr_info.self)
			{
				roomData.chgr_info.ready = false;
				if (roomData.direct.result != 0)
				{
					chgrInfo.winAnim.gameObject.SetActive(true);
				}
				else
				{
					hostInfo.winAnim.gameObject.SetActive(true);
				}
			}

			// Only the Next button remains, and OnPressNext restores the battle button and polls
			// again.
			hostInfo.button.gameObject.SetActive(false);
			chgrInfo.button.gameObject.SetActive(false);
			hostInfo.okLabel.gameObject.SetActive(false);
			chgrInfo.okLabel.gameObject.SetActive(false);
			battleButton.gameObject.SetActive(false);
			nextButton.gameObject.SetActive(true);
		}
		private void SetButtonState(bool enable)
		{
			if (enable)
			{
				battleButton.isEnabled = true;
				battleButton.GetComponent<UISprite>().spriteName = "tournament_btn_battlestart";
			}
			else
			{
				battleButton.isEnabled = false;
				battleButton.GetComponent<UISprite>().spriteName = "tournament_btn_battlestart_disable";
			}
		}
		/// <summary>
		/// Fills one side, or hides it when user is null. Only the local user's side shows the
		/// party panel and sets the shared buttonLabel: in range, the label is the party name, or
		/// the pid in the ordinal format; out of range it is the 1-based index in the number
		/// format.
		/// </summary>
		void SetUserParam(CharaInfo info, UserData user)
		{
			if (user != null)
			{
				info.charaPanel.SetActive(true);

				// アイコン
				info.icon.Init(user.favorite, iconAsset, null);
				info.icon.profile = CharacterIconBase.PROFILE.TAP;
				info.icon.userID = user.favorite.uid;
				info.titlePrefab.Init(user.title1, user.title2);

				info.name.text = user.uname;
				info.level.text = user.level.ToString();
				info.guild.text = user.guildname;

				if (user.self)
				{
					info.partyPanel.SetActive(true);
					if (0 <= partySelectIndex && partySelectIndex < battleData.party_list.Count)
					{
						if (string.IsNullOrEmpty(battleData.party_list[partySelectIndex].name))
						{
							info.partyNo.text = Localization.Format("BTL_PARTY_ORDINAL_FORMAT", battleData.party_list[partySelectIndex].pid);
						}
						else
						{
							info.partyNo.text = battleData.party_list[partySelectIndex].name;
						}
					}
					else
					{
						info.partyNo.text = Localization.Format("BTL_PARTY_NO_FORMAT", partySelectIndex + 1);
					}

					if (user.ready)
					{
						info.button.gameObject.SetActive(false);
						buttonLabel.text = Localization.Get("FREE_BTL_ROOM_CANCEL_READY");
					}
					else
					{
						info.button.gameObject.SetActive(true);
						buttonLabel.text = Localization.Get("FREE_BTL_ROOM_MATCH");
					}
				}
				else
				{
					info.partyPanel.SetActive(false);
				}
				// Either side shows OK when that user is ready.
				info.okLabel.gameObject.SetActive(user.ready);
			}
			else
			{
				info.charaPanel.SetActive(false);
				info.partyPanel.SetActive(false);
				info.okLabel.gameObject.SetActive(false);
			}
		}
		public void OnPressBattle()
		{
			if (roomData.host_info != null && roomData.host_info.self)
			{
				// Flips the local ready flag and sends it at once with the loading indicator; the
				// reply updates roomData through OnReceiveProtocol.
				roomData.host_info.ready = !roomData.host_info.ready;

				disableButton = roomData.host_info.ready;
				CheckBattleStatus(true);
			}
			else if (roomData.chgr_info != null && roomData.chgr_info.self)
			{
				roomData.chgr_info.ready = !roomData.chgr_info.ready;
				disableButton = roomData.chgr_info.ready;
				CheckBattleStatus(true);
			}
		}
		public void OnPressNext()
		{
			hostInfo.winAnim.gameObject.SetActive(false);
			chgrInfo.winAnim.gameObject.SetActive(false);
			nextButton.gameObject.SetActive(false);
			battleButton.gameObject.SetActive(true);
			// Resumes polling with the loading indicator after the result screen; OnBattleFinished
			// already cleared the ready flag.
			CheckBattleStatus(true);
		}

		public void OnPressParty(GameObject go)
		{
			selectPopup.Show(battleData.dic, OnSelectPopupClosed, 0, true);
		}

		public void OnSelectPopupClosed(object obj)
		{
			string no = obj as string;
			if (!string.IsNullOrEmpty(no))
			{
				// The popup returns the index as text, with no range check; SetUserParam and
				// CheckBattleStatus both handle an index outside the list, and the new party
				// reaches the server only with the next check.
				partySelectIndex = int.Parse(no);
				// パーティ情報のセット
				SetUserParam(hostInfo, roomData.host_info);
				SetUserParam(chgrInfo, roomData.chgr_info);
			}
		}
		public void OnPressExit()
		{
			exitConfirmPopup.Show(OnConfirmClosed);
		}

		private void OnConfirmClosed(object obj)
		{
			// Only a "yes" result sends the exit request.
			if (obj != null && obj.ToString() == "yes")
			{
				ProtocolService.DefaultService req = new ProtocolService.DefaultService();
				req.url = "freebattle/room/exit/";
				req.onRecieveResponse += OnReceiveExitProtocol;
				req.request.param.Add("no", roomData.no.ToString());
				req.isLoading = false;
				ProtocolManager.Request(req);
				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
			}
		}
		public void OnReceiveExitProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// ルーム処理をクリアする
			roomData = null;
			// With roomData null and the index reset, the next visit creates a new room with the
			// first party.
			partySelectIndex = 0;
			MonoSingleton<SceneManager>.instance.HideLoading();
			MonoSingleton<SceneManager>.instance.ShowFooter(true);
			SetContent(CONTENT.HOME);
		}
	}
}
