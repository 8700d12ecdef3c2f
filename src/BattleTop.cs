using UnityEngine;

/// <summary>
/// The battle tab that the footer's battle button opens: a button for each battle scene. The
/// colosseum and the multi battle return here.
/// </summary>
public class BattleTop : MonoBehaviour
{
	void OnStartScene(object param)
	{
		MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton(Footer.TYPE.BATTLE);
	}

	public void OnPressColosseum()
	{
		// No boot param: the colosseum's default one returns here.
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Colosseum);
	}

	public void OnPressMultiBattle()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MultiBattle);
	}

	public void OnPressFreeBattle()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.FreeBattle);
	}

	public void OnPressGuildBattle()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildBattle);
	}
}
