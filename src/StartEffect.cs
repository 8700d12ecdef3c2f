/*
 * Base for battle-start effects. Init queues assets, LoadAssets builds them once loaded, Play runs
 * the effect and reports through OnFinish, and Stop halts it.
 */
using UnityEngine;

public abstract class StartEffect : MonoBehaviour
{
	public delegate void OnEventDelegate();

    public OnEventDelegate onFinish;
	public virtual bool isPlaying { get { return false; }}

	protected virtual void OnFinish()
	{
		if (onFinish != null)
			onFinish();
	}

	public abstract void Init(BattleData.BattleDirection direction, AssetBundleLoader loader);

	public abstract void LoadAssets(AssetBundleLoader loader);

	public abstract void Play(OnEventDelegate onFinish);

	public abstract void Stop();
}
