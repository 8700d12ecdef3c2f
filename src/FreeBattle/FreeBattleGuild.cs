/*
 * Drives the guild free-battle panel, where the player picks a guild member and fights that
 * member's party with one of their own. IsReady shows the entry panel when the player has no
 * guild; otherwise it loads the guild master's icon and returns false, and OnGuildLoadAsset later
 * calls OnShowReady so OnActive can fill the guild labels. Picking a member sends
 * "freebattle/guild/user/", whose reply fills guildUserData and loads both users' icons;
 * OnLoadAsset, which reads guildUserData, then shows the battle panel. The chosen party indexes
 * and userType are shared between the party popup callbacks and OnPressBattle, which posts both
 * party ids and runs the returned battle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace FreeBattle
{
	public class FreeBattleGuild : BattlePanel
	{
		[SerializeField]
		AssetBundleLoader guildLoader;		// アセットバンドル
		[SerializeField]
		AssetBundleLoader battleLoader;		// アセットバンドル
		[SerializeField]
		GameObject entryPanel;				// ギルド未参加時
		[SerializeField]
		GameObject selectPanel;				// 選択パネル
		[SerializeField]
		GameObject battlePanel;				// バトル用パネル

		[SerializeField]
		SelectGuildMember selectMemberPopup;	// ギルドメンバー選択
		[SerializeField]
		FreeBattleSelect selectPartyPopup;		// パーティ選択
		[SerializeField]
		ErrorPopup errorPopup;					// エラーポップアップ

		[SerializeField]
		GuildInfo guildInfo;						// ギルド情報
		[SerializeField]
		CharaInfo hostInfo;						// ギルド所有者のパーティ情報
		[SerializeField]
		CharaInfo chgrInfo;						// ギルドメンバーのパーティ情報

		CharacterIconAsset guildIconAsset = null;
		CharacterIconAsset battleIconAsset = null;
		private GuildUserData guildUserData;	// ギルドメンバーの情報
		/// <summary>
		/// Index into battleData.party_list of the player's chosen party; reset to 0 in IsReady.
		/// </summary>
		private int hostSelctIndex;
		/// <summary>
		/// Index into guildUserData.party_list of the opponent's chosen party; reset to 0 in
		/// IsReady.
		/// </summary>
		private int chgrSelctIndex;
		/// <summary>
		/// Records which side's party button was pressed, so the shared callback
		/// OnPartySelectPopupClosed updates the right index.
		/// </summary>
		private USERTYPE userType;				// ユーザのタイプ

		[System.Serializable]
		public class GuildInfo
		{
			public CharacterIconBase icon;
			public UILabel name;
			public UILabel level;
			public UILabel average;
			public UILabel policy;
			public UILabel master;
		}

		[System.Serializable]
		class CharaInfo
		{
			public GameObject charaPanel;
			public CharacterIconBase icon;
			[SerializeField]
			internal Commons.UserTitlePrefab titlePrefab;
			public UILabel name;
			public UILabel level;
			public UILabel partyNo;
		}

		private enum USERTYPE : int
		{
			HOST,
			CHGR
		}

		public override bool IsReady()
		{
			// Icon assets are created once per component and reused on later visits; only the
			// loaders are cleared.
			if (guildIconAsset == null)
			{
				guildIconAsset = new CharacterIconAsset(guildLoader);
			}
			if (battleIconAsset == null)
			{
				battleIconAsset = new CharacterIconAsset(battleLoader);
			}

			// Every visit starts on the player's side, with the first party of each list and no
			// chosen member.
			userType = USERTYPE.HOST;
			guildUserData = null;
			hostSelctIndex = 0;
			chgrSelctIndex = 0;
			battlePanel.SetActive(false);
			// With no guild there is nothing to load, so returning true lets the panel show at
			// once with only the entry panel.
			if (battleData.guild == null)
			{
				selectPanel.SetActive(false);
				entryPanel.SetActive(true);
				return true;
			}

			selectPanel.SetActive(true);
			entryPanel.SetActive(false);

			// Clearing first drops icons queued on an earlier visit.
			guildLoader.Clear();

			// アセットの追加
			if (battleData.guild.mcard.mid != 0)
			{
				// A master id of 0 queues nothing, but the loader still runs, so the ready path is
				// the same either way.
				guildIconAsset.AddLoadMasterId(battleData.guild.mcard.mid);
			}

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
			guildLoader.Load(true);

			// False means not ready yet; OnGuildLoadAsset hides the loading indicator and calls
			// OnShowReady.
			return false;
		}

		public void OnGuildLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			OnShowReady();
		}

		public override void OnActive()
		{
			// Without a guild only the entry panel is visible, so the guild labels are left
			// untouched.
			if (battleData.guild == null)
			{
				return;
			}

			// ギルドの情報
			guildInfo.icon.Init(battleData.guild.mcard, guildIconAsset, null);
			guildInfo.icon.profile = CharacterIconBase.PROFILE.TAP;
			guildInfo.icon.userID = battleData.guild.mcard.uid;
			guildInfo.name.text = battleData.guild.gname;
			guildInfo.level.text = battleData.guild.glv.ToString();
			guildInfo.average.text = battleData.guild.avglv.ToString();
			guildInfo.policy.text = battleData.guild.policy;
			guildInfo.master.text = battleData.guild.mname;
		}

		/// <summary>
		/// アセットロード完了
		/// </summary>
		public override void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			battlePanel.SetActive(true);
			selectPanel.SetActive(false);

			// The player's side uses the player's own parties from battleData, and the opponent's
			// side uses the parties returned for that member.
			SetUserParam(hostInfo, guildUserData.hostUser, hostSelctIndex, battleData.party_list);
			SetUserParam(chgrInfo, guildUserData.chgrUser, chgrSelctIndex, guildUserData.party_list);
		}
		/// <summary>
		/// Fills one side's panel, or hides it when data is null. For an index in range, the party
		/// label is the party's name, or the formatted pid when the name is empty; out of range it
		/// falls back to the 1-based index, e.g. index 2 with two parties formats 3.
		/// </summary>
		void SetUserParam(CharaInfo info, UserData data, int index, List<BattlePartyData> party_list)
		{
			if (data != null)
			{
				info.charaPanel.SetActive(true);

				// アイコン
				info.icon.Init(data.favorite, battleIconAsset, null);
				info.icon.profile = CharacterIconBase.PROFILE.TAP;
				info.icon.userID = data.favorite.uid;
				info.titlePrefab.Init(data.title1, data.title2);

				info.name.text = data.uname;
				info.level.text = data.level.ToString();

				if (0 <= index && index < party_list.Count)
				{
					if (string.IsNullOrEmpty(party_list[index].name))
					{
						info.partyNo.text = Localization.Format("BTL_PARTY_NO_FORMAT", party_list[index].pid);
					}
					else
					{
						info.partyNo.text = party_list[index].name;
					}
				}
				else
				{
					info.partyNo.text = Localization.Format("BTL_PARTY_NO_FORMAT", index + 1);
				}
			}
			else
			{
				info.charaPanel.SetActive(false);
			}
		}
		public void OnPressBattle()
		{
			string pid1 = string.Empty;
			string uid2 = string.Empty;
			string pid2 = string.Empty;

			// An index outside the list leaves the id empty, so the request below is not sent.
			if (0 <= hostSelctIndex && hostSelctIndex < battleData.party_list.Count)
			{
				pid1 = battleData.party_list[hostSelctIndex].pid.ToString();
			}
			uid2 = guildUserData.chgrUser.favorite.uid;
			if (0 <= chgrSelctIndex && chgrSelctIndex < guildUserData.party_list.Count)
			{
				pid2 = guildUserData.party_list[chgrSelctIndex].pid.ToString();
			}

			// All three ids are required; if any is empty the press does nothing.
			if (!string.IsNullOrEmpty(pid1) && !string.IsNullOrEmpty(uid2) && !string.IsNullOrEmpty(pid2))
			{
				ProtocolService.DefaultService req = new ProtocolService.DefaultService();
				req.url = "freebattle/guild/battle/";
				req.onRecieveResponse += OnReceiveBattleProtocol;
				req.request.param.Add("pid1", pid1);
				req.request.param.Add("uid2", uid2);
				req.request.param.Add("pid2", pid2);
				req.isLoading = false;
				ProtocolManager.Request(req);

				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
			}
		}

		// バトル要求の応答受取
		public void OnReceiveBattleProtocol(ProtocolService.ProtocolServiceBase service)
		{


			object obj;
			if (!service.responseObject.param.TryGetValue("status", out obj))
			{
				return;
			}
			// The status text must be an integer: 3 shows the BTL_USER_NOT_EXISTS message, 0
			// carries the battle, and any other value throws.
			var status = int.Parse(obj.ToString());
			if (status == 3)
			{
				errorPopup.Show(Localization.Get("BTL_USER_NOT_EXISTS"), OnErrorPopupClosed);
			}
			else if (status == 0)
			{
				// A status of 0 without a "battle" entry does nothing.
				if (service.responseObject.param.TryGetValue("battle", out obj))
				{
					ExecuteBattle(new BattleData.BattleDirection(obj as IDictionary<string, object>));
				}
			}
            else
            {
                throw new System.Exception("不正なパラメータ");
            }
        }

        private void OnErrorPopupClosed(object obj)
        {
        }

        public override void OnBattleFinished()
        {
            // After a battle, both header and footer stay hidden.
            MonoSingleton<SceneManager>.instance.ShowHeader(false);
            MonoSingleton<SceneManager>.instance.ShowFooter(false);
        }

        /// <summary>
        /// パーティー選択
        /// </summary>
        public void OnPressParty(GameObject go)
		{
			// The button's GameObject name picks the side: "chgr" is the opponent, and any other
			// name is the player.
			if (go.name == "chgr")
			{
				userType = USERTYPE.CHGR;
				// Each side shows its own raw party list; the popup returns the chosen index as a
				// string.
				selectPartyPopup.Show(guildUserData.dic, OnPartySelectPopupClosed, 0, true);
			}
			else
			{
				userType = USERTYPE.HOST;
				selectPartyPopup.Show(battleData.dic, OnPartySelectPopupClosed, 0, true);
			}
		}

		private void OnPartySelectPopupClosed(object obj)
		{
			// Null or empty leaves the current index unchanged.
			string no = obj as string;
			if (!string.IsNullOrEmpty(no))
			{
				if (userType == USERTYPE.CHGR)
				{
					// The string must be an integer; there is no range check here, because
					// SetUserParam handles an index outside the list.
					chgrSelctIndex = int.Parse(no);
					// パーティ情報のセット
					SetUserParam(chgrInfo, guildUserData.chgrUser, chgrSelctIndex, guildUserData.party_list);
				}
				else
				{
					hostSelctIndex = int.Parse(no);
					// パーティ情報のセット
					SetUserParam(hostInfo, guildUserData.hostUser, hostSelctIndex, battleData.party_list);
				}
			}
		}
		public void OnPressTop()
		{
			// Returns to member selection without clearing guildUserData or the indexes.
			battlePanel.SetActive(false);
			selectPanel.SetActive(true);
		}
		void OnMemberSelectPopupClosed(object go)
		{
			string uid = go as string;
			// An empty uid sends nothing and leaves the select panel showing.
			if (!string.IsNullOrEmpty(uid))
			{
				ProtocolService.DefaultService req = new ProtocolService.DefaultService();
				req.url = "freebattle/guild/user/";
				req.onRecieveResponse += OnReceiveUserProtocol;
				req.request.param.Add("uid", uid);
				req.isLoading = false;
				ProtocolManager.Request(req);

				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
				// The select panel is hidden while waiting; OnLoadAsset shows the battle panel
				// later.
				selectPanel.SetActive(false);
			}
		}
		public void OnReceiveUserProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// The whole reply is parsed before the status check, and a non-zero status throws.
			guildUserData = new GuildUserData(service.responseObject.param);
			if (guildUserData.status != 0)
			{
				throw new System.Exception("不正なパラメータ");
			}

			// Clearing drops the previous member's icons before this pair's icons are queued.
			battleLoader.Clear();

			// アセットの追加
			if (guildUserData.hostUser != null && guildUserData.hostUser.favorite.mid != 0)
			{
				// Either user may be absent, and a master id of 0 is skipped.
				battleIconAsset.AddLoadMasterId(guildUserData.hostUser.favorite.mid);
			}
			if (guildUserData.chgrUser != null && guildUserData.chgrUser.favorite.mid != 0)
			{
				battleIconAsset.AddLoadMasterId(guildUserData.chgrUser.favorite.mid);
			}
			battleLoader.Load(true);
		}
		// ギルドメンバー選択
		public void OnPressSelect()
		{
			// The popup is given the guild name, and its callback receives the chosen member's uid
			// as a string.
			selectMemberPopup.Show(battleData.guild.gname, OnMemberSelectPopupClosed);
		}

		public void OnPressGuild()
		{
			// Leaves this screen for the guild entry scene.
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildEntry, null);
		}
	}
}
