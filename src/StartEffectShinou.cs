/*
 * Battle-start effect that plays one Spine clip, shinou, and shows the battle count in a label.
 * Init queues the bundle, LoadAssets creates the skeleton, and Play starts the clip. When the clip
 * completes, Stop hides the object and OnFinish runs the callback.
 */
using UnityEngine;
using Spine;

public class StartEffectShinou : StartEffect
{
	[SerializeField] private global::SpineUtility spine;
	public override bool isPlaying { get { return _isPlaying; } }

	[SerializeField] UILabel label;
	SpineUtility.SpineAsset loadingSpineAsset;
	bool _isPlaying;

	public override void Init(BattleData.BattleDirection direction, AssetBundleLoader loader)
	{
		loader.Add("battle_start/shinou");
		label.text = Localization.Format("CMN_BATTLE_COUNT_FORMAT", direction.battle_index);
	}

	public override void LoadAssets(AssetBundleLoader loader)
	{
		spine.sortingOrder = 1;
		spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("battle_start/shinou", "skeleton"), loader));
	}

	public override void Play(OnEventDelegate onFinish)
	{
		this.onFinish = onFinish;
		gameObject.SetActive(true);

		spine.gameObject.SetActive(true);
		// If the skeleton or the track entry is missing, the callback runs at once instead of
		// waiting for a clip.
		if (spine.skeletonAnimation.skeleton != null)
		{
			var record = spine.SetAnimation("shinou", false);
			if (record != null)
			{
				record.Complete += OnSpineComplete;
				// Set only once a completion handler is attached, and cleared again in Stop.
				_isPlaying = true;
			}
			else
			{
				OnFinish();
			}
		}
		else
		{
			OnFinish();
		}
	}

	void OnSpineComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		Stop();
		OnFinish();
	}

	public override void Stop()
	{
		_isPlaying = false;
		gameObject.SetActive(false);
	}
}
