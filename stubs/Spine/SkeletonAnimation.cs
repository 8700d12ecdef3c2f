// Stand-in for spine-unity's SkeletonRenderer, SkeletonAnimation, SkeletonDataAsset and AtlasAsset (outside code): animations timed in the frame loop, no mesh.
using System;
using System.IO;
using UnityEngine;

namespace Spine.Unity
{
	/// <summary>Atlas text and the materials of its pages (kept; nothing is drawn).</summary>
	public class AtlasAsset : ScriptableObject
	{
		public TextAsset atlasFile;
		public Material[] materials = new Material[0];
	}

	/// <summary>Skeleton JSON, its atlases and scale (the atlases and scale kept; nothing is drawn).</summary>
	public class SkeletonDataAsset : ScriptableObject
	{
		public AtlasAsset[] atlasAssets = new AtlasAsset[0];
		public TextAsset skeletonJSON;
		public float scale = 0.01f;
		SkeletonData skeletonData;
		AnimationStateData stateData;

		public void Reset() { skeletonData = null; stateData = null; }

		/// <summary>Null without skeletonJSON (logged unless quiet); text that is not Spine JSON (e.g. a blank
		/// placeholder asset) gives blank data that makes any animation or slot asked for.</summary>
		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (skeletonJSON == null)
			{
				if (!quiet) Debug.LogError("Skeleton JSON file not set for SkeletonData asset: " + name);
				Reset();
				return null;
			}
			if (skeletonData != null) return skeletonData;
			skeletonData = new SkeletonJson().ReadSkeletonData(new StringReader(skeletonJSON.text ?? ""));
			if (string.IsNullOrEmpty(skeletonData.name)) skeletonData.name = name;
			stateData = new AnimationStateData(skeletonData);
			return skeletonData;
		}

		public AnimationStateData GetAnimationStateData()
		{
			if (stateData != null) return stateData;
			GetSkeletonData(false);
			return stateData;
		}
	}

	/// <summary>Holds the Skeleton of its data asset; valid once Initialize built it. Comes with a MeshRenderer, as in spine-unity.</summary>
	[RequireComponent(typeof(MeshRenderer))]
	public class SkeletonRenderer : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		[NonSerialized] public bool valid;
		[NonSerialized] public Skeleton skeleton;

		public virtual void Awake() { Initialize(false); }
		/// <summary>Rebuilds the skeleton from the data asset (the spine-unity 2.x name of Initialize(true)).</summary>
		public virtual void Reset() { Initialize(true); }

		/// <summary>Builds the skeleton (again when <paramref name="overwrite"/>): invalid without data.</summary>
		public virtual void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			valid = false;
			skeleton = null;
			var data = skeletonDataAsset == null ? null : skeletonDataAsset.GetSkeletonData(false);
			if (data == null) return;
			valid = true;
			skeleton = new Skeleton(data);
		}
	}

	/// <summary>A SkeletonRenderer whose AnimationState runs each frame by Time.deltaTime * timeScale.</summary>
	public class SkeletonAnimation : SkeletonRenderer
	{
		[NonSerialized] public AnimationState state;
		public float timeScale = 1;
		public bool loop;
		[SerializeField] string _animationName;

		/// <summary>The animation on track 0 (null when none); setting it plays it with <c>loop</c>, null clears track 0.</summary>
		public string AnimationName
		{
			get
			{
				if (!valid) return _animationName;
				var e = state.GetCurrent(0);
				return e == null ? null : e.animation.name;
			}
			set
			{
				if (_animationName == value && valid && state.GetCurrent(0) != null && state.GetCurrent(0).animation.name == value) return;
				_animationName = value;
				if (!valid) return;
				if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
				else state.SetAnimation(0, value, loop);
			}
		}

		public override void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			base.Initialize(overwrite);
			state = null;
			if (!valid) return;
			state = new AnimationState(skeletonDataAsset.GetAnimationStateData());
			if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
		}

		/// <summary>Runs each frame: advances by Time.deltaTime (spine-unity's Update(float) is left out, as the
		/// engine stand-in would pick that overload for the frame's Update).</summary>
		public virtual void Update() { Advance(Time.deltaTime); }
		/// <summary>Advances the state by <paramref name="deltaTime"/> * timeScale.</summary>
		public void Advance(float deltaTime)
		{
			if (valid) state.Update(deltaTime * timeScale);
		}
	}
}
