// Stand-in for NGUI's UISpriteAnimation (NGUI, outside code): only the members the game's scripts call.
// Steps the sprite through the atlas's sprites whose names start with namePrefix, framesPerSecond a second.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] protected int mFPS = 30;
	[SerializeField] protected string mPrefix = "";
	[SerializeField] protected bool mLoop = true;

	UISprite mSprite;
	float mDelta = 0f;
	int mIndex = 0;
	bool mActive = true;
	readonly List<string> mSpriteNames = new List<string>();

	public string namePrefix { get { return mPrefix; } set { if (mPrefix != value) { mPrefix = value; RebuildSpriteList(); } } }
	public bool loop { get { return mLoop; } set { mLoop = value; } }
	public bool isPlaying { get { return mActive; } }

	protected virtual void Start() { RebuildSpriteList(); }

	protected virtual void Update()
	{
		if (!mActive || mSpriteNames.Count < 2 || mFPS <= 0 || mSprite == null) return;
		mDelta += Mathf.Min(1f, Time.unscaledDeltaTime);
		float rate = 1f / mFPS;
		while (rate < mDelta)
		{
			mDelta = rate > 0f ? mDelta - rate : 0f;
			if (++mIndex >= mSpriteNames.Count) { mIndex = 0; mActive = mLoop; }
			if (!mActive) break;
			mSprite.spriteName = mSpriteNames[mIndex];
		}
	}

	/// <summary>The atlas's sprite names with the prefix, in name order.</summary>
	void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = NGUITools.Get<UISprite>(this);
		mSpriteNames.Clear();
		if (mSprite == null || mSprite.atlas == null) return;
		foreach (var s in mSprite.atlas.spriteList)
			if (s != null && (string.IsNullOrEmpty(mPrefix) || s.name.StartsWith(mPrefix, System.StringComparison.Ordinal))) mSpriteNames.Add(s.name);
		mSpriteNames.Sort(System.StringComparer.Ordinal);
	}

	public void Play() { mActive = true; }

	/// <summary>Back to the first frame, playing.</summary>
	public void ResetToBeginning()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		if (mSprite != null && mSpriteNames.Count > 0) mSprite.spriteName = mSpriteNames[0];
	}
}
