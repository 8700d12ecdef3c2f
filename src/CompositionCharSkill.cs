/*
 * Holds two inspector-assigned lists of CompositionCharSkillInfo rows, one for skills and one for
 * passive skills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CompositionRecipe = CompositionData.CompositionRecipes.Recipe;

public class CompositionCharSkill : MonoBehaviour
{
	public List<CompositionCharSkillInfo>	skills	= new List<CompositionCharSkillInfo>();
	public List<CompositionCharSkillInfo>	pskills	= new List<CompositionCharSkillInfo>();

	public void Init(CompositionData.Char ch)
	{
	}
}
