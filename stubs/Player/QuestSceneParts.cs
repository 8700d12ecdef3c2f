// The start (not the game): what the scene files of the quest scenes hold that the scene builder
// cannot tell from the controllers' fields – the quest scene's music, the event quest screen's
// unlock popup pointing at the screen's own area list (not a blank one of its own), the area
// screen's party pages in their scroll view with their toggles, and the result's card rows,
// opened-content rows and the bar tweens' callbacks.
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
					Object.DestroyImmediate(((Component)Get(popup, "topPopup")).gameObject);
					Set(popup, "topPopup", area.startPopup);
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

		/// <summary>The rank-up popup hidden until it plays; the five card rows under the player's
		/// experience, each bar's tween telling its row (or the view) that it ended; the three rows of
		/// contents the chapter clear opened, hidden until shown.</summary>
		static void QuestResult(global::QuestResult result)
		{
			var user = (QuestResultUserView)Get(result, "userView");
			((Component)Get(user, "rankupPopup")).gameObject.SetActive(false);
			EventDelegate.Add(user.rewardInfo.slider.onFinished, user.OnRankExpProgressFinished);
			var rows = (System.Collections.Generic.List<QuestResultExpItem>)Get(user, "expItems");
			for (int i = 0; i < 5; i++)
			{
				var row = Part<QuestResultExpItem>(user, "expItem" + i);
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
