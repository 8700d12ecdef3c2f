/*
 * Fills the item slots from a character's pskills first, then its skills, and clears any slot past
 * both lists; a null character leaves the slots as they are.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CompositionMaterialSkill : MonoBehaviour
{
	public void Init(CompositionData.Char ch)
	{
		if (ch == null)
		{
			return;
		}
		for (int i = 0; i < this.items.Count; i++)
		{
			if (i < ch.pskills.Count)
			{
				this.items[i].data = ch.pskills[i];
			}
			else
			{
				int num = i - ch.pskills.Count;
				if (num < ch.skills.Count)
				{
					this.items[i].data = ch.skills[num];
				}
				else
				{
					this.items[i].data = null;
				}
			}
		}
	}

	public List<CompositionSkills> items;

	public UISprite lineSprite;
}
