using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ability phase before the first turn: each ability in turn shows its badge over the fighter
/// that has it and sounds on its targets, then the battle goes on to its turns. A tap on the
/// screen during the opening is passed on through onTap.
/// </summary>
public class AbilityAnimation : MonoBehaviour
{
	/// <summary>
	/// Asked before the phase starts; returning true holds it until ResumeHook is called.
	/// </summary>
	public delegate bool HookCallback(AbilityAnimation anim);

	public delegate void TapCallback();

	[SerializeField] private float interval = 0.3f;    // 次のアビリティまでの間

	[HideInInspector] public HookCallback hookCallback;
	[HideInInspector] public TapCallback onTap;

	private BattleAnimation battle;
	private List<BattleData.Ability> abilities = new List<BattleData.Ability>();
	private Dictionary<int, BattleCharacter> players;
	private Dictionary<int, BattleCharacter> enemies;
	private bool isRec;
	private int index;

	public void Initialize(BattleAnimation battle, List<BattleData.Ability> abilities, AssetBundleLoader loader, Dictionary<int, BattleCharacter> players, Dictionary<int, BattleCharacter> enemies, bool isRec)
	{
		this.battle = battle;
		this.abilities = abilities ?? new List<BattleData.Ability>();
		this.players = players;
		this.enemies = enemies;
		this.isRec = isRec;
		index = 0;
	}

	public void StartAnimation()
	{
		index = 0;
		if (abilities.Count > 0 && hookCallback != null && hookCallback(this))
		{
			return;
		}
		Next();
	}

	public void ResumeHook()
	{
		Next();
	}

	private void Next()
	{
		if (index >= abilities.Count)
		{
			battle.OnAbilityAnimationFinished();
			return;
		}
		BattleData.Ability ability = abilities[index++];
		BattleCharacter source = Find(ability.is_player, ability.index);
		if (source == null)
		{
			Next();
			return;
		}
		battle.PlaySE(BattleAnimation.SEID.ABILITY_INVOKE);
		source.ShowAbilityEffect(ability.type, () => OnShown(ability));
	}

	private void OnShown(BattleData.Ability ability)
	{
		foreach (BattleData.AbilityParam prm in ability.prms)
		{
			foreach (BattleData.AbilityTarget target in prm.target)
			{
				if (Find(target.is_player, target.index) == null)
				{
					continue;
				}
				foreach (int se in target.se)
				{
					battle.PlaySE(se);
				}
			}
		}
		Invoke("Next", interval);
	}

	private BattleCharacter Find(bool isPlayer, int idx)
	{
		BattleCharacter ch;
		(isPlayer ? players : enemies).TryGetValue(idx, out ch);
		return ch;
	}

	// 画面タップ(録画再生中は無効)
	void OnClick()
	{
		if (!isRec && onTap != null)
		{
			onTap();
		}
	}
}
