using UnityEngine;

/// <summary>
/// Starts a battle from the screen it sits on: adds the battle scene with the battle to play, and
/// when it is over sends OnBattleFinished up to that screen, with the quest's retry data (screens
/// outside quests take no argument).
/// </summary>
public class BattleLoader : MonoBehaviour
{
	[SerializeField] private Battle.BATTLETYPE type;
	[SerializeField] private GameObject opening;        // 開始演出のプレハブ(無ければ無し)
	[SerializeField] private GameObject ending;         // 終了演出のプレハブ(無ければ無し)
	[SerializeField] private QuestRetryParam retryParam;

	[HideInInspector] public BattleAnimation.HookCallback actionFinishedHook;
	[HideInInspector] public AbilityAnimation.HookCallback abilityHook;
	[HideInInspector] public BattleSlot.HookCallback slotHook;
	[HideInInspector] public bool hideControl;
	[HideInInspector] public bool autoSkip;

	/// <summary>
	/// Plays the battle after startDelay seconds and closes it endDelay seconds after its finish
	/// scene. A lost battle is not offered again here, whatever enableRetry says.
	/// </summary>
	public void BattleStart(BattleData.BattleDirection direction, float startDelay = 0f, float endDelay = 0f, bool enableRetry = false, bool isRec = false, bool isRecNoName = false)
	{
		BattleAnimation.Param param = new BattleAnimation.Param();
		param.direction = direction;
		param.opening = opening;
		param.ending = ending;
		param.type = type;
		param.bgmId = BgmId.Battle;
		param.isRec = isRec;
		param.isRecNoName = isRecNoName;
		param.actionFinishedHook = actionFinishedHook;
		param.abilityHook = abilityHook;
		param.slotHook = slotHook;
		param.hideControl = hideControl;
		param.autoSkip = autoSkip;

		Battle.BootParam boot = new Battle.BootParam();
		boot.battleLoader = this;
		boot.animParam = param;
		boot.startDelay = startDelay;
		boot.endDelay = endDelay;

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Battle, boot);
	}

	/// <summary>
	/// Goes on with a battle left unfinished; auto plays it through without stopping.
	/// </summary>
	public void BattleContinue(BattleData.BattleDirection direction, float startDelay, float endDelay, bool enableRetry, bool auto)
	{
		if (auto)
		{
			autoSkip = true;
		}
		BattleStart(direction, startDelay, endDelay, enableRetry);
	}

	/// <summary>
	/// Called by the battle scene once it has closed.
	/// </summary>
	public void OnBattleEnd()
	{
		SendMessageUpwards("OnBattleFinished", retryParam, SendMessageOptions.DontRequireReceiver);
	}
}
