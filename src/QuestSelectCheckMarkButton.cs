/*
 * Shows one star per entry of a bool list, lit for true and unlit for false, and hides star slots
 * beyond the list's length.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestSelectCheckMarkButton : MonoBehaviour
{
	[SerializeField]
	private List<UISprite> checkMarks = new List<UISprite>();

	public void Init(List<bool> check)
	{
		for (int i = 0; i < checkMarks.Count; i++)
		{
			checkMarks[i].gameObject.SetActive(i < check.Count);
			if (check.Count >= i + 1)
			{
				checkMarks[i].spriteName = "quest_star_icon_" + ((!check[i]) ? "off" : "on");
			}
		}
	}
}
