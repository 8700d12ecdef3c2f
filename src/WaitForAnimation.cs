using UnityEngine;

/// <summary>
/// Coroutine wait that lasts until the Animator's current state on the given layer has played to
/// its end (normalized time 1).
/// </summary>
public class WaitForAnimation : CustomYieldInstruction
{
	private Animator animator;
	private int layer;

	public WaitForAnimation(Animator animator, int layer = 0)
	{
		this.animator = animator;
		this.layer = layer;
	}

	public override bool keepWaiting
	{
		get
		{
			return animator.GetCurrentAnimatorStateInfo(layer).normalizedTime < 1f;
		}
	}
}
