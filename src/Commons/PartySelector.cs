/*
 * Shows parties as horizontally swiped pages with a page indicator and arrows. Callers first queue
 * plate assets with AddAssets and run the loader, then call OnLoadAssets. OnLoadAssets rebuilds
 * the scroll view, creates the party panels and one page toggle per page, and initialises each
 * panel with its party data. UICenterOnChild callbacks keep currentIndex, the active toggle and
 * the arrows in step. OnFinished reports the centred party through onChange. Character taps pass
 * through this class so it can mark the selected plate, or open the ability screen and write the
 * result back into the parties.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Commons
{
	public class PartySelector : MonoBehaviour
	{
		/// <summary>
		/// One instance is passed to every panel's Init, so all panels share its character and
		/// accessory plate caches.
		/// </summary>
		public class AtlasCache
		{
			public CharacterPlateAsset.AtlasCache charPlate = new CharacterPlateAsset.AtlasCache();
			public AccessaryPlateAsset.AtlasCache accePlate = new AccessaryPlateAsset.AtlasCache();
		}

		/// <summary>
		/// Input model with one Party per page, each holding its characters in slot order.
		/// </summary>
		public class Data
		{
			public class Party
			{
				public int pid;
				public string name;
				public int bpt;
				public int recommendBpt;
				public List<Char> chars = new List<Char>();
			}
			public class Char
			{
				public string cid;
				/// <summary>
				/// Character master id; 0 marks an empty slot, and AddPartyAssets queues no plate
				/// for it.
				/// </summary>
				public int mid;
				public string name;
				public int level;
				public int attr;
				public int rarity;
				public int awake;
				public int hp;
				public int atk;
				public int def;
				public int agi;
				public List<MasterData.Skill> abilis = new List<MasterData.Skill>();
				public List<MasterData.Skill> skills = new List<MasterData.Skill>();
				/// <summary>
				/// Position passed to SetCharSkillsSelected when this character's skill area is
				/// tapped.
				/// </summary>
				public int index;
				// アクセサリ
				public int acce;
				public string acceEId;
				public int acceAwake;
			}
			public List<Party> parties = new List<Party>();
		}

		/// <summary>
		/// Raised with the page index and that page's party data, which is null for a panel
		/// initialised without data.
		/// </summary>
		public delegate void OnChangePartyCallback(int index, Data.Party party);
		public OnChangePartyCallback onChange;
		public PartySelectorParty.OnTapCharSkillsCallback onTapCharSkills;
		public PartySelectorParty.OnTapAccessaryCallback onTapAccessary;
		public PartySelectorParty.OnTapCharacterCallback onTapCharacter;

		[SerializeField]
		GameObject		scrollViewContainer;
		[SerializeField]
		UIScrollBar		scrollBar;

		[SerializeField]
		GameObject		scrollViewPrefab;
		[SerializeField]
		GameObject		partyObject;

		[SerializeField]
		UIGrid		pagingGrid;
		[SerializeField]
		ArrowButton	prevArrow;
		[SerializeField]
		ArrowButton	nextArrow;
		[SerializeField]
		GameObject		pageToggleObject;
		[SerializeField]
		UISprite		pagingBase;

		/// <summary>
		/// Overwritten by OnLoadAssets with the party count, or 1 in the tutorial, so the inspector
		/// value only matters before the first load.
		/// </summary>
		[SerializeField]
		public int numPage = 5;

		UIScrollView scrollView;
		UICenterOnChild centerOnChild;

		UIGrid partyGrid;

		/// <summary>
		/// Current frame mode, flipped by OnTapSwitch and passed to every Init so rebuilt panels
		/// match it.
		/// </summary>
		bool skillView = false;
		
		/// <summary>
		/// Panels in page order; OnCenter takes the new current index from the centred panel's
		/// Index.
		/// </summary>
		List<PartySelectorParty> parties = new List<PartySelectorParty>();
		List<UIToggle> pageToggles = new List<UIToggle>();
		/// <summary>
		/// Set by OnCenter and ForceSetPosition. defaultIndex keeps the page requested in AddAssets
		/// until the next OnLoadAssets applies it.
		/// </summary>
		int currentIndex = 0;
		int defaultIndex = 0;

		AtlasCache atlasCache = new AtlasCache();
		
		[SerializeField]
		public bool	activeOnly;

		/// <summary>
		/// Character whose abilities are being edited, held from OnTapCharAbility until
		/// OnUpdateAbilities runs.
		/// </summary>
		Data.Char	charaData;

		// ページ情報の取得
		public int CurrentIndex { get {return currentIndex;} }

		// 使用予定のアセットを登録
		public void AddAssets(AssetBundleLoader loader, Data data, int index = 0)
		{
			// Only queues loads; the start page is stored and takes effect in OnLoadAssets.
			foreach(var i in data.parties)
			{
				AddPartyAssets(loader, i);
			}
			defaultIndex = index;
		}

		// データの読み込み完了コール
		public void OnLoadAssets(AssetBundleLoader loader, Data data)
		{
			// Drop change listeners on the scroll bar before a new scroll view is built against
			// it.
			scrollBar.onChange.Clear();

			// 以前の生成物の削除
			if(scrollView != null)
			{
				// DestroyImmediate so the old panels and view are gone before new ones are added
				// in the same frame.
				DestroyChildren(partyGrid.transform);
				GameObject.DestroyImmediate(scrollView.gameObject);
			}

			// A fresh scroll view is created from the prefab on every load; its grid and centering
			// component are found inside it.
			scrollView = NGUITools.AddChild(scrollViewContainer, scrollViewPrefab).GetComponent<UIScrollView>();
			partyGrid  = scrollView.GetComponentInChildren<UIGrid>();
			centerOnChild = partyGrid.GetComponent<UICenterOnChild>();

			centerOnChild.onCenter = OnCenter;
			centerOnChild.onFinished = OnFinished;

			currentIndex = defaultIndex;

			parties.Clear();
			pageToggles.Clear();

			DestroyChildren(pagingGrid.transform);
			// Page count follows the data, except that the tutorial always shows a single page.
			numPage = data.parties.Count;

			if( MonoSingleton<ProtocolManager>.instance.isTutorial )
				numPage = 1;

			// With activeOnly, a page past the end of the data gets a toggle with its collider
			// disabled and no panel. Otherwise every page gets a panel, and one past the data is
			// initialised with null, for example the single tutorial page when there are no
			// parties.
			for(int i = 0; i < numPage; ++i)
			{
				if(!activeOnly || i < data.parties.Count)
				{
					// パーティ生成
					GameObject obj = NGUITools.AddChild(partyGrid.gameObject, partyObject);
					obj.name = "Party" + (i + 1).ToString();
					PartySelectorParty party = obj.GetComponent<PartySelectorParty>();
					parties.Add(party);
				}
				// ページャー生成
				GameObject pageobj = NGUITools.AddChild(pagingGrid.gameObject, pageToggleObject);
				// The zero-based page index is stored as the toggle's name, and OnTapPageToggle
				// parses it back.
				pageobj.name = i.ToString();
				UIToggle pagetoggle = pageobj.GetComponent<UIToggle>();
				if(activeOnly && data.parties.Count <= i)
				{
					pagetoggle.gameObject.GetComponent<BoxCollider>().enabled = false;
				}
				pageToggles.Add(pagetoggle);
			}
			// The indicator background grows with the page count plus a fixed 64, for example
			// cellWidth 40 with 5 pages gives 264.
			pagingBase.width = (int)(pagingGrid.cellWidth * numPage + 64);

			var ssound = scrollView.gameObject.GetComponent<SwipeSound>();
			if(ssound != null){ ssound.StartIndex = defaultIndex; }

			for(int i = 0; i < parties.Count; i++)
			{
				var party = parties[i];
				// Panels beyond the data receive null.
				Data.Party d = i >= data.parties.Count ? null : data.parties[i];
				party.onTapCharSkills = OnTapCharSkills;
				party.onTapCharAbilities = OnTapCharAbility;
				party.onTapAccessary = onTapAccessary;
				party.onTapCharacter = onTapCharacter;
				party.Init(loader, d, i, skillView, this.atlasCache);
			}

			partyGrid.Reposition();
			pagingGrid.Reposition();
			// Subscribed after the two Reposition calls. OnReposition removes itself, so it runs
			// only once, on the grid's next reposition.
			partyGrid.onReposition += OnReposition;
			scrollView.UpdatePosition();
			// Reports the start page right away instead of waiting for a centering pass.
			OnFinished();
		}
		
		/// <summary>
		/// Must use DestroyImmediate: Destroy defers removal, so childCount would never drop and
		/// the loop would not end.
		/// </summary>
		void DestroyChildren(Transform t)
		{
			while(t.childCount != 0)
			{
				GameObject.DestroyImmediate(t.GetChild(0).gameObject);
			}
		}

		/// <summary>
		/// Maps the page to a 0..1 scroll value, for example 5 pages with currentIndex 2 gives 1/4
		/// * 2 = 0.5. With a single page the value is the index itself.
		/// </summary>
		void OnReposition()
		{
			partyGrid.onReposition -= OnReposition;
			if(numPage > 1)
			{
				scrollBar.value = 1.0f / (numPage - 1) * currentIndex;
			}
			else
			{
				scrollBar.value = 1.0f * currentIndex;
			}
			scrollView.UpdatePosition();
		}
		
		// パーティ単位のデータ登録
		public void AddPartyAssets(AssetBundleLoader loader, Data.Party data)
		{
			foreach(var i in data.chars)
			{
				if(i.mid != 0){
					// キャラクター
					CharacterPlateAsset.AddLoadMasterId(loader, i.mid);
				}
				if(i.acce != 0){
					// アクセサリ
					AccessaryPlateAsset.AddLoadMasterId(loader, i.acce);
				}
			}
		}

		/// <summary>
		/// Returns a new, unstored empty Party when the current panel has no data; parties must not
		/// be empty.
		/// </summary>
		public Data.Party GetCurrentPartyData()
		{
			var ret = parties[currentIndex].Data;
			if(ret == null){ ret = new Data.Party(); }
			return ret;
		}

		/// <summary>
		/// Re-initialises the current panel with the given data and reports it through onChange.
		/// </summary>
		public void SetCurrentPartyData(AssetBundleLoader loader, Data.Party data)
		{
			parties[currentIndex].Init(loader, data, currentIndex, skillView, atlasCache);
			if(onChange != null) onChange(currentIndex, data);
		}

		/// <summary>
		/// Flips the frame mode on every panel at once.
		/// </summary>
		public void OnTapSwitch()
		{
			skillView = !skillView;
			foreach(var i in parties)
			{
				i.SwitchFrame(skillView);
			}
		}

		/// <summary>
		/// Arrow limits use the panel count, which with activeOnly can be below the page count.
		/// </summary>
		void UpdateArrow()
		{
			prevArrow.SetActive(currentIndex > 0);
			nextArrow.SetActive(currentIndex < parties.Count - 1);
		}
		
		// 外部から強制的に指定ページに移動させる
		public void ForceSetPosition(int index)
		{
			currentIndex = index;
			centerOnChild.CenterOn(parties[currentIndex].gameObject.transform);
		}

		/// <summary>
		/// Only asks for centering; currentIndex and the arrows change later in OnCenter.
		/// </summary>
		public void OnTapPrev()
		{
			int index = currentIndex - 1;
			if(0 <= index)
			{
				centerOnChild.CenterOn(parties[index].gameObject.transform);
			}
		}
		public void OnTapNext()
		{
			int index = currentIndex + 1;
			if(index < parties.Count)
			{
				centerOnChild.CenterOn(parties[index].gameObject.transform);
			}
		}

		/// <summary>
		/// The toggle name holds the page index set in OnLoadAssets.
		/// </summary>
		public void OnTapPageToggle(GameObject obj)
		{
			int index = int.Parse(obj.name);
			centerOnChild.CenterOn(parties[index].gameObject.transform);
		}

		/// <summary>
		/// If the centred object has no panel, the index is kept but the arrows are still
		/// refreshed.
		/// </summary>
		void OnCenter(GameObject obj)
		{
			var plate = obj.GetComponent<PartySelectorParty>();
			if(plate != null)
			{
				currentIndex = plate.Index;
				pageToggles[currentIndex].value = true;
			}
			UpdateArrow();
		}

		/// <summary>
		/// Reports the centred panel's data, which can be null.
		/// </summary>
		void OnFinished()
		{
			if(onChange != null) onChange(currentIndex, parties[currentIndex].Data);
		}
		
		/// <summary>
		/// The selection mark is only updated when an outside handler is attached.
		/// </summary>
		void OnTapCharSkills(bool isDown, Data.Char data)
		{
			if(this.onTapCharSkills != null)
			{
				parties[currentIndex].SetCharSkillsSelected(isDown, data.index);
				this.onTapCharSkills(isDown, data);
			}
		}

		/// <summary>
		/// キャラクターが装備しているアビリティをタップして再設定する
		/// </summary>
		void OnTapCharAbility(bool isDown, Data.Char data)
		{
			// Acts on press only. The tapped character is kept so OnUpdateAbilities can find it,
			// and the AbilityStock scene gets OnUpdateAbilities as its callback.
			if(isDown)
			{
				charaData = data;
				SceneManager.instance.AddScene(SceneId.AbilityStock, new AbilityStock.Param(data.cid, OnUpdateAbilities));
			}
		}

		/// <summary>
		/// キャラクター詳細内のアビリティ設定が完了したらパーティ編成に戻してアビリティ情報を更新する
		/// </summary>
		public void OnUpdateAbilities(List<CharacterDetailData.Skill> abilities)
		{
			// どのキャラクターをタップしたかを判定して該当キャラクターのアビリティリストを書き換える
			if(charaData == null){ return; }
			
			// The same cid can sit in several parties. In each party the first match gets a new
			// list built from the abilities marked used, looked up by id, and that party is
			// refreshed. The break leaves only the inner loop.
			foreach(var party in parties)
			{
				foreach(var c in party.Data.chars)
				{
					if(c.cid == charaData.cid)
					{
						c.abilis = new List<MasterData.Skill>();
						foreach(var i in abilities)
						{
							if(i.used)
							{
								c.abilis.Add(MonoSingleton<DataManager>.instance.GetSkill(i.id));
							}
						}

						// アビリティ情報の更新
						party.UpdateAbilities();
						break;
					}
				}
			}
			// Cleared so a later callback with no pending tap is ignored.
			charaData = null;
		}

		public void ResetSkillsSelected()
		{
			foreach(var party in parties)
			{
				// Passing false clears the skill selection mark on every panel.
				party.SetCharSkillsSelected(false, 0);
			}
		}

		/// <summary>
		/// キャラクターの表示の更新
		/// </summary>
		public void UpdateCharacter(AssetBundleLoader loader, int pid, int idx)
		{
			// Only the first panel whose party has a matching pid is updated.
			foreach( var party in parties)
			{
				if( party.Data != null && party.Data.pid == pid)
				{
					party.UpdateCharacter(loader, idx);
					break;
				}
			}
		}

		/// <summary>
		/// Returns null when no party has the pid or idx is outside its character list. A later
		/// party with the same pid is still searched.
		/// </summary>
		public Data.Char CharData(int pid, int idx)
		{
			foreach( var party in parties)
			{
				if( party.Data != null && party.Data.pid == pid)
				{
					if(0 <= idx && idx < party.Data.chars.Count)
					{
						return party.Data.chars[idx];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// アクセサリプレートを選択する
		/// </summary>
		/// <param name="pidx">パーティ番号</param>
		/// <param name="cidx">キャラクター番号</param>
		public AccessaryPlate GetAccePlate(int pidx, int cidx)
		{
			AccessaryPlate ret = null;
			// pidx is the panel position, not a pid; out of range gives null.
			if(0 <= pidx && pidx < parties.Count)
			{
				ret = parties[pidx].GetAccePlate(cidx);
			}
			return ret;
		}
		
		/// <summary>
		/// キャラクター詳細でアビリティを入れ替えたので、現在表示してるアビリティに対して反映させる
		/// </summary>
		public void ChangeCharacterAbility(CharacterDetailData.Detail detailData)
		{
			// Every panel receives the change and applies it to its own plates.
			foreach(var party in parties)
			{
				party.ChangeCharacterAbility(detailData);
			}
		}
	}
}
