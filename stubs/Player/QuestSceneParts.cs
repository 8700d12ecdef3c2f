// The start (not the game): what the scene files of the quest scenes hold that the scene builder
// cannot tell from the controllers' fields – the quest scene's music, and the event quest screen's
// unlock popup pointing at the screen's own area list (not a blank one of its own).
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
					var made = (Component)Get(popup, "topPopup");
					if (made != null && made != area.startPopup) Object.DestroyImmediate(made.gameObject);
					Set(popup, "topPopup", area.startPopup);
					break;
				}
			}
		}
	}
}
