/*
 * Shows a battle-count message with the start animation and calls the given callback when it
 * closes. When the Spine skeleton and track are set up, the animation's Complete event hides it;
 * otherwise the animation object is hidden and Hide is scheduled after 1.6 seconds. A tap cancels
 * that timer and hides at once.
 */
using UnityEngine;

public class ColosseumShinouStart : MonoBehaviour
{
	public delegate void OnAnimationFinished();
	private OnAnimationFinished onFinished;

	[SerializeField] private UILabel msgLabel;
	[SerializeField] private SpineUtility spine;
	
	public string spineName { get { return "battle_start/shinou"; } }

	public void Show(int count, AssetBundleLoader loader, OnAnimationFinished callback)
	{
		onFinished = callback;
		gameObject.SetActive(true);
		msgLabel.text = Localization.Format("CMN_BATTLE_COUNT_FORMAT", count);
		var spineAssetDirect = new SpineUtility.SpineAssetDirect(spineName, "skeleton");
		if (spineAssetDirect != null)
		{
			spine.gameObject.SetActive(true);
			spine.sortingOrder = 1;
			spine.Create(SpineUtility.Load(spineAssetDirect, loader), string.Empty);
			spine.skeletonAnimation.Reset();
			if (spine.skeletonAnimation.skeleton != null)
			{
				var entry = spine.SetAnimation("shinou");
				if (entry != null)
				{
					entry.Event += OnSpineEvent;
					entry.Complete += OnSpineComplete;
					return;
				}
			}
		}
		spine.gameObject.SetActive(false);
		// A fallback delay so the message still closes without an animation.
		Invoke("Hide", 1.6f);
	}
	
	private void OnSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
	}
	
	private void OnSpineComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		OnFinish();
	}
	
	private void OnFinish()
	{
		spine.gameObject.SetActive(false);
		Hide();
	}
	
	public void OnTap()
	{
		// Cancelling first stops the timed Hide from running the callback again.
		CancelInvoke("Hide");
		Hide();
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
		if (onFinished != null)
		{
			onFinished();
		}
	}
}
