using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the ability stock screen for the shown card and hands the abilities it saved on to
/// onUpdate.
/// </summary>
public class CharacterDetailAbilitySelect : MonoBehaviour
{
	public AbilityStock.OnUpdateCallback onUpdate;

	public void Show(CharacterDetailData.Detail detail)
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.AbilityStock, new AbilityStock.Param(detail.cid, OnUpdateAbilities));
	}

	private void OnUpdateAbilities(List<CharacterDetailData.Skill> abilities)
	{
		if (onUpdate != null) {
			onUpdate(abilities);
		}
	}
}
