// The start (not the game): what the scene files of the quest scenes hold that the scene builder
// cannot tell from the controllers' fields – the quest scene's music, the event quest screen's
// unlock popup pointing at the screen's own area list (not a blank one of its own), its lock
// terms inside the lock info, its pages and their links (with the special quests' battalion
// page), the quest field's party slots with the support's, the area screen's party pages in their scroll view with their toggles, the result's card
// rows, opened-content rows and the bar tweens' callbacks, and the battle's skip animation's
// callback.
using System.Collections;
using System.Linq;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
	public static class QuestSceneParts
	{
		/// <summary>Adds the parts of scene <paramref name="name"/> under its root, before the controller wakes.</summary>
		public static void Add(string name, GameObject root)
		{
			switch (name)
			{
				case "Quest":
					Set(root.GetComponent<SceneRoot>(), "_bgmId", BgmId.Quest);
					break;
				case "EventQuestSelect":
				case "EventQuest":
				{
					var area = root.GetComponent<EventQuestArea>();
					var popup = Get(area, "unlockConfirmPopup");
					Share(popup, "topPopup", area.startPopup);
					// The lock terms are shown inside the lock info, hidden until a locked row is tapped.
					var lockInfo = (GameObject)Get(area, "lockInfo");
					((Component)Get(area, "lockInfoDetail")).transform.SetParent(lockInfo.transform, false);
					lockInfo.SetActive(false);
					EventQuestPages(area);
					break;
				}
				case "QuestArea":
				{
					// The parties are centered inside the selector's scroll view (its panel's window);
					// one toggle per party page.
					var selector = (QuestPartySelector)Get(root.GetComponent<QuestArea>(), "partySelector");
					selector.scrollView.gameObject.AddComponent<UIPanel>();
					selector.centerOnChild.transform.SetParent(selector.scrollView.transform, false);
					selector.partyToggles = Enumerable.Range(0, 5).Select(i => Part<UIToggle>(selector, i.ToString(), t => t.gameObject.AddComponent<BoxCollider>())).ToList();
					break;
				}
				case "QuestPlay":
				{
					// The party's five slots and the support's, in the party row, each an icon that can be dragged.
					var play = root.GetComponent<QuestPlay>();
					for (int i = 0; i < 5; i++) play.chars.Add(Part<QuestPlayChar>(play.party.transform, "char" + i, Draggable));
					play.support.transform.SetParent(play.party.transform, false);
					Draggable(play.support);
					break;
				}
				case "QuestResult":
					QuestResult(root.GetComponent<global::QuestResult>());
					break;
				case "Battle":
				{
					// The skip animation tells the battle when it has played.
					var battle = (BattleAnimation)Get(root.GetComponent<Battle>(), "battleAnimation");
					EventDelegate.Add(battle.skipAnimation.onFinished, battle.OnSkipAnimFinished);
					break;
				}
			}
		}

		/// <summary>A slot whose icon can be dragged: it draws in a panel of its own.</summary>
		static void Draggable(Component slot)
		{
			slot.gameObject.AddComponent<UIPanel>();
			slot.gameObject.AddComponent<DragDropIcon>();
		}

		/// <summary>The pages as the scene links them: areas, quests, then the support users and the
		/// party of an event quest, or the battalion of a special quest (its page with one row per
		/// party of a battalion, hidden until shown).</summary>
		static void EventQuestPages(EventQuestArea area)
		{
			var quests = (PopupEventQuestSelect)Get(area, "questPopup");
			var support = (PopupEventQuestSupportSelect)Get(area, "supportPopup");
			var party = (PopupEventQuestConfirm)Get(area, "decidePartyPopup");
			var special = Part<PopupSpecialQuestConfirm>(area, "specialPopup", p =>
			{
				p.parent = area;
				p.prev = quests;
				// Each page slides in with its tween.
				p.gameObject.AddComponent<TweenPosition>();
			});
			var battalion = ((GameObject)Get(Get(special, "selector"), "battalionPrefab")).GetComponent<PartyBnSelectorItem>();
			var parties = (IList)Get(battalion, "parties");
			for (int i = 0; i < PartyBnData.MAX_PN_PARTY_NUM; i++) parties.Add(Part<PartyBnSelectorItemParty>(battalion, "Party" + (i + 1)));
			((GameObject)Get(special, "noticePopup")).SetActive(false);
			special.gameObject.SetActive(false);
			area.startPopup.next = quests;
			quests.prev = area.startPopup;
			Set(quests, "nextWhenEvent", support);
			Set(quests, "nextWhenSpecial", special);
			support.prev = quests;
			support.next = party;
			party.prev = support;
		}

		/// <summary>The rank-up popup hidden until it plays; the five card rows under the player's
		/// experience, each bar's tween idle until played and telling its row (or the view) that it ended; the three rows of
		/// contents the chapter clear opened, hidden until shown.</summary>
		static void QuestResult(global::QuestResult result)
		{
			var user = (QuestResultUserView)Get(result, "userView");
			((Component)Get(user, "rankupPopup")).gameObject.SetActive(false);
			user.rewardInfo.slider.enabled = false;
			EventDelegate.Add(user.rewardInfo.slider.onFinished, user.OnRankExpProgressFinished);
			var rows = (System.Collections.Generic.List<QuestResultExpItem>)Get(user, "expItems");
			for (int i = 0; i < 5; i++)
			{
				var row = Part<QuestResultExpItem>(user, "expItem" + i);
				row.slider.enabled = row.friendSlider.enabled = false;
				EventDelegate.Add(row.slider.onFinished, row.OnProgressFinished);
				EventDelegate.Add(row.friendSlider.onFinished, row.OnFriendProgressFinished);
				rows.Add(row);
			}
			var clear = (QuestResultChapterClear)Get(result, "chapterClear");
			var infos = (IList)Get(clear, "openInfos");
			var infoType = infos.GetType().GetGenericArguments()[0];
			for (int i = 0; i < 3; i++)
			{
				var info = System.Activator.CreateInstance(infoType, true);
				var obj = Part<Transform>(clear, "openInfo" + i).gameObject;
				obj.SetActive(false);
				Set(info, "obj", obj);
				Set(info, "label", Part<UILabel>(obj.transform, "label"));
				infos.Add(info);
			}
		}
	}
}
