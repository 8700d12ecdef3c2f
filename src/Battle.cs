using UnityEngine;

/// <summary>
/// The battle scene. A BattleLoader adds it with the battle to play; it loads what the battle
/// needs, plays it with BattleAnimation, then removes itself and tells the loader.
/// </summary>
public class Battle : MonoBehaviour
{
	public enum BATTLETYPE
	{
		ENEMY,      // クエスト中の敵
		BOSS,       // クエストのボス
		DUNGEON,    // 対人戦
		TUTORIAL,   // 入門
	}

	public class BootParam
	{
		public BattleLoader battleLoader;
		public BattleAnimation.Param animParam;
		public float startDelay;
		public float endDelay;
	}

	[SerializeField] private BattleAnimation battleAnimation;
	[SerializeField] private AssetBundleLoader loader;

	private BootParam bootParam;

	void OnStartScene(object param)
	{
		bootParam = param as BootParam;
		bootParam.animParam.battle = this;

		loader.Clear();
		battleAnimation.Init(bootParam.animParam, loader);
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load();
	}

	void OnLoadAsset()
	{
		// The battle is ready: the loading goes, a boss warning's (locked, with its music) too.
		MonoSingleton<SceneManager>.instance.HideSpineLoading();
		MonoSingleton<SceneManager>.instance.CameraFadeIn(0f);
		Invoke("StartBattle", bootParam.startDelay);
	}

	void StartBattle()
	{
		battleAnimation.StartAnimation(loader);
	}

	/// <summary>
	/// Called by BattleAnimation when its finish scene is over.
	/// </summary>
	public void OnBattleFinish()
	{
		Invoke("EndBattle", bootParam.endDelay);
	}

	void EndBattle()
	{
		battleAnimation.Clear();
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Battle);
		bootParam.battleLoader.OnBattleEnd();
	}
}
