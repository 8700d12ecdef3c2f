/*
 * Shows the player's saved parties in a popup so one can be picked for a free battle. Show
 * rebuilds a Commons.PartySelector from the prefab, turns each non-empty PartyData.Party into
 * selector data, queues an icon load for each character with a nonzero mid and starts the loader.
 * OnLoadAsset then makes the popup visible and hands the loaded assets to the selector. The
 * selector reports back through the callbacks wired in Show, which update the party label, show or
 * hide the skill panel, and open accessory or character detail scenes. OnPressSelect closes with
 * the current index as text, and OnPressBackKey closes with an empty string.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FreeBattle
{
	/// <summary>
	/// フリーバトル対戦相手パーティ選択
	/// </summary>
	public class FreeBattleSelect : UIPopup
	{
		/// <summary>
		/// ローダ
		/// </summary>
		[SerializeField]
		private AssetBundleLoader loader = null;

		/// <summary>
		/// デッキコンテナ
		/// </summary>
		[SerializeField]
		private GameObject selectorContainer = null;

		/// <summary>
		/// デッキプレハブ
		/// </summary>
		[SerializeField]
		private GameObject selectorPrefab = null;

		/// <summary>
		/// パーティNo
		/// </summary>
		[SerializeField]
		private UILabel partyNo = null;

		/// <summary>
		/// スキルパネル
		/// </summary>
		[SerializeField]
		private PartyEditSkillPanel skillPanel = null;

		/// <summary>
		/// アイコンアセットデータ
		/// </summary>
		CharacterIconAsset iconAsset = null;

		/// <summary>
		/// 現在のパーティデータ
		/// </summary>
		private Commons.PartySelector.Data psData = null;
		private Commons.PartySelector.Data.Party psPartyData = null;
		private Commons.PartySelector partySelector;

		private PartyData.Parties dataparties = new PartyData.Parties();

		/// <summary>
		/// When false, the label always shows the numbered party format, even when the party has
		/// its own name.
		/// </summary>
		private bool enablePartyName = true;

		// 使用しない
		[System.Obsolete("cannot use this function.", true)]
		public override void Show(Callback callback)
		{
		}

		/// <summary>
		/// 初期化
		/// </summary>
		void Awake()
		{
			// Set in Awake so the panel's close callback is in place before any Show; closing the
			// panel clears the selector's skill selection.
			skillPanel.onClose = OnCloseSkillPanel;
		}

		/// <summary>
		/// 表示
		/// </summary>
		/// <param name="callback"></param>
		public virtual void Show(IDictionary<string, object> data, Callback callback, int index = 0, bool enablePartyName = true)
		{
			//保存
			this.onClose = callback;
			this.enablePartyName = enablePartyName;
			if (iconAsset == null)
			{
				iconAsset = new CharacterIconAsset(loader);
			}

			// ローダークリア
			loader.Clear();

			// デッキ削除
			if (partySelector != null)
			{
				// A selector left from an earlier Show is destroyed at once, so only one exists
				// under selectorContainer; after OnPressSelect it is already null and this step is
				// skipped.
				Object.DestroyImmediate(partySelector.gameObject);
			}

			// デッキ生成
			partySelector = NGUITools.AddChild(selectorContainer, selectorPrefab).GetComponent<Commons.PartySelector>();
			partySelector.activeOnly = true;
			partySelector.onChange = OnChangePartyCallback;
			partySelector.onTapCharSkills = OnTapCharSkills;
			partySelector.onTapAccessary = OnTapAccessory;
			partySelector.onTapCharacter = OnTapCharacter;


			dataparties.Init(loader, data, 5);

			// データセット
			psData = new Commons.PartySelector.Data();
			// Empty parties are not added, so positions in psData.parties can differ from
			// dataparties.parties: if the second of three parties is empty, psData entry 1 is the
			// third party.
			foreach (PartyData.Party partydata in dataparties.parties)
			{
				// パーティに編集中の物などもでる
				if (partydata.is_empty) continue;

				Commons.PartySelector.Data.Party party = new Commons.PartySelector.Data.Party();
				PartyEdit.SetPartySelectorPartyData(party, partydata);
				psData.parties.Add(party);

				foreach (PartyData.Char a in partydata.chars)
				{
					// Slots with mid 0 queue no icon.
					if (a.mid != 0)
					{
						// 味方側だけ
						iconAsset.AddLoadMasterId(a.mid);
					}
				}
			}
			// Selector assets are added to the same loader before Load is called, so the single
			// Load below covers them and the icons.
			partySelector.AddAssets(loader, psData, 0);

			// ロード
			loader.Load(true);
		}

		/// <summary>
		/// アセットの読み込みが終わった時のコールバック
		/// </summary>
		public void OnLoadAsset()
		{
			// 表示
			base.Show(onClose);

			// The popup is shown first, and then the selector receives the loaded assets together
			// with the psData built in Show, so this relies on Show having run.
			partySelector.OnLoadAssets(loader, psData);
		}

		public void OnChangePartyCallback(int index, Commons.PartySelector.Data.Party party)
		{
			// Example: with enablePartyName true and an empty name, a party with pid 3 shows the
			// BTL_PARTY_NO_FORMAT text for 3; a non-empty name is shown as is.
			if (!enablePartyName || string.IsNullOrEmpty(party.name))
			{
				partyNo.text = Localization.Format("BTL_PARTY_NO_FORMAT", party.pid);
			}
			else
			{
				partyNo.text = party.name;
			}
		}

		// 変更ボタンを押した
		public void OnPressChange()
		{
			partySelector.OnTapSwitch();
		}

		// 選択ボタンを押した
		public void OnPressSelect()
		{
			// The index is read before the selector is destroyed below, because it cannot be read
			// afterwards.
			string result = partySelector.CurrentIndex.ToString();
			// スキル詳細を消さないと別シーンにスキル詳細が残る
			Object.DestroyImmediate(partySelector.gameObject);
			// Cleared so a later Show does not try to destroy it again.
			partySelector = null;

			//指定したパーティを返す
			Close(result);
		}

		// 戻るボタンを押した
		public void OnPressBackKey()
		{
			// An empty string tells the close callback that no party was chosen, unlike the index
			// string sent by OnPressSelect.
			Close(string.Empty);
		}
		#region スキル表示

		/// <summary>
		/// アビスキルを長押し
		/// </summary>
		/// <param name="isDown"></param>
		/// <param name="data"></param>
		void OnTapCharSkills(bool isDown, Commons.PartySelector.Data.Char data)
		{
			// While pressed (isDown true) the panel shows that character's abilities and skills;
			// on release it is hidden.
			if (isDown)
			{
				skillPanel.Show(data.abilis, data.skills);
			}
			else
			{
				skillPanel.Hide();
			}
		}

		/// <summary>
		/// スキル詳細を閉じる
		/// </summary>
		void OnCloseSkillPanel()
		{
			// Reached through skillPanel.onClose set in Awake; it assumes a selector currently
			// exists.
			partySelector.ResetSkillsSelected();
		}

		#endregion

		#region 詳細ポップアップ

		/// <summary>
		/// キャラクターアバターを押下した際のコールバック
		/// </summary>
		/// <param name="eid"></param>
		void OnTapAccessory(int mid, string eid, int pid, int pos)
		{
			// エンブレムがついていない時は表示ない
			if (!string.IsNullOrEmpty(eid) && eid != "0")
			{
				// Reached only when eid is set and not "0"; the accessory detail scene is added on
				// top through the SceneManager singleton.
				var detailParam = new AcceDetail.BootParam();
				detailParam.eid = eid;
				SceneManager sceneManager = MonoSingleton<SceneManager>.instance;
				sceneManager.AddScene(SceneId.AcceDetail, detailParam);
			}
		}

		/// <summary>
		/// キャラクターアバターを押下した際のコールバック
		/// </summary>
		/// <param name="cid"></param>
		void OnTapCharacter(int mid, string cid)
		{
			// A cid that is null, empty or "0" opens nothing; otherwise the character detail scene
			// is added with both mid and cid.
			if (!string.IsNullOrEmpty(cid) && cid != "0")
			{
				var detailParam = new CharacterDetailData.BootParam();
				detailParam.mid = mid;
				detailParam.cid = cid;

				SceneManager sceneManager = MonoSingleton<SceneManager>.instance;
				sceneManager.AddScene(SceneId.CharacterDetail, detailParam);
			}
		}

		public void OnChangeCharacterAbility(object obj)
		{
			// The argument arrives as object, so anything other than a CharacterDetailData.Detail
			// is ignored.
			CharacterDetailData.Detail detailData = obj as CharacterDetailData.Detail;
			if (detailData != null)
			{
				partySelector.ChangeCharacterAbility(detailData);
			}
		}
		#endregion
	}
}
