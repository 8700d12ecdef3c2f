/*
 * Lets the player page through battle parties centered in a scroll view, with a row of toggles
 * serving as position dots. Init builds one BattleParty per data entry and centers the preselected
 * one. UICenterOnChild then reports each centered party to OnCenter, which updates the name and
 * points labels and fires onChange. It reports each finished move to OnFinished, which fires
 * onSelect. Next, Prev and toggle clicks change positionindex and request a new centering.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tournament
{
	public class BattlePartySelector : MonoBehaviour
	{
		public delegate void SelectorCallback(BattlePartyData data);
		public List<UIToggle> partyToggles = new List<UIToggle>();

		public UILabel currentName;
		public UILabel currentBpt;
		public GameObject partyPrefab;
		public UICenterOnChild centerOnChild;
		public UIScrollView scrollView;

		public SelectorCallback onChange;
		public SelectorCallback onSelect;

		List<BattleParty> battleParties = new List<BattleParty>();
		BattleParty currentParty = null;
		bool initialized = false;

		/// <summary>
		/// positionset stays false until the first centering finishes. Until then OnCenter leaves
		/// positionindex at the value chosen in Init, so the first OnFinished can center on it.
		/// </summary>
		bool positionset = false;
		int positionindex = 0;

		void Awake()
		{
			centerOnChild.onCenter = OnCenter;
			centerOnChild.onFinished = OnFinished;
		}

		/// <summary>
		/// Runs only once. A selectedPid of 0 selects no party; the default 1 selects the party
		/// whose pid is 1.
		/// </summary>
		public void Init(CharacterIconAsset asset, List<BattlePartyData> parties, long selectedPid = 1)
		{
			int count = 0;
			if(!initialized)
			{
				BattleParty selectedParty = null;
				foreach(var data in parties)
				{
					BattleParty party = CreateParty(asset, data);
					if(selectedPid != 0 && selectedPid == data.pid)
					{
						selectedParty = party;
						positionindex = count;
					}
					count += 1;
				}

				if(selectedParty != null)
				{
					centerOnChild.CenterOn(selectedParty.gameObject.transform);
				}

				for(int i = 0; i < partyToggles.Count; i++)
				{
					if(battleParties.Count <= i)
					{
						partyToggles[i].gameObject.GetComponent<BoxCollider>().enabled = false;	// parties.Countの数よりTogglesの数が多い時は余ったTogglesはクリック出来ないようにしておきます。
					}
				}

				initialized = true;
			}
		}

		private BattleParty CreateParty(CharacterIconAsset asset, BattlePartyData data)
		{
			var obj = Instantiate(partyPrefab);
			obj.transform.parent = centerOnChild.gameObject.transform;
			obj.transform.localScale = Vector3.one;
			var party = obj.GetComponent<BattleParty>();
			party.Init(asset, data);
			// index equals the party's position in battleParties, which OnCenter uses to pick the
			// matching toggle.
			party.index = battleParties.Count;
			battleParties.Add(party);
			obj.SetActive(true);
			return party;
		}

		public void OnClickNextButton()
		{
			if(currentParty != null)
			{
				// Steps forward and undoes a step past the end; for example, with 3 parties, index
				// 2 stays 2. Nothing moves until some party has been centered.
				positionindex += 1;
				if(positionindex < battleParties.Count)
				{
					centerOnChild.CenterOn(battleParties[positionindex].gameObject.transform);
				}
				else
				{
					positionindex -= 1;
				}
			}
		}

		public void OnClickPrevButton()
		{
			if(currentParty != null)
			{
				positionindex -= 1;
				if(0 <= positionindex)
				{
					centerOnChild.CenterOn(battleParties[positionindex].gameObject.transform);
				}
				else
				{
					positionindex += 1;
				}
			}
		}

		// サークルをクリックして隣りの編成に移動したい時使います
		// 個別の編成が選択された時はCallしないで下さい
		public void OnClickPartyToggle(GameObject obj)
		{
			// The toggle's GameObject name must be the party index as an integer, for example "1".
			var index = int.Parse(obj.name);
			if(0 <= index && index < battleParties.Count)
			{
				positionindex = index;
				centerOnChild.CenterOn(battleParties[positionindex].gameObject.transform);
			}
		}

		public void OnCenter(GameObject obj)
		{
			if(obj != null)
			{
				var party = obj.GetComponent<BattleParty>();
				currentParty = party;
				if(positionset)
				{
					positionindex = currentParty.index;
				}

				if(currentParty.data != null)
				{
					currentName.text = currentParty.GetName();
					currentBpt.text = currentParty.data.bpt.ToString();

					if(onChange != null)
					{
						onChange(currentParty.data);
					}
				}

				partyToggles[currentParty.index].value = true;
			}
		}

		public void OnFinished()
		{
			if(onSelect != null && currentParty != null)
			{
				onSelect(currentParty.data);
			}

			if(!positionset)
			{
				centerOnChild.CenterOn(battleParties[positionindex].gameObject.transform);
				positionset = true;
			}
		}

		public BattlePartyData GetSelected()
		{
			BattlePartyData data = null;

			// Uses Unity's object truth test, so a destroyed party component also yields null.
			if(currentParty)
			{
				data = currentParty.data;
			}

			return data;
		}
	}
}
