// Stand-in for spine-unity's SkeletonRenderer, SkeletonAnimation, SkeletonDataAsset and AtlasAsset (outside code): animations timed in the frame loop, no mesh.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Spine.Unity
{
	/// <summary>Atlas text and the materials of its pages.</summary>
	public class AtlasAsset : ScriptableObject
	{
		public TextAsset atlasFile;
		public Material[] materials = new Material[0];
		Atlas atlas;

		/// <summary>The atlas read from atlasFile (null without one); page i gets materials[i] as its renderer object.</summary>
		public Atlas GetAtlas()
		{
			if (atlasFile == null) return null;
			if (atlas != null) return atlas;
			atlas = new Atlas(new StringReader(atlasFile.text ?? ""), "", null);
			for (int i = 0; i < atlas.Pages.Count && materials != null && i < materials.Length; i++) atlas.Pages[i].rendererObject = materials[i];
			return atlas;
		}
	}

	/// <summary>Skeleton JSON, its atlases, scale and the default mix durations.</summary>
	public class SkeletonDataAsset : ScriptableObject
	{
		public AtlasAsset[] atlasAssets = new AtlasAsset[0];
		public TextAsset skeletonJSON;
		public float scale = 0.01f;
		public string[] fromAnimation = new string[0];
		public string[] toAnimation = new string[0];
		public float[] duration = new float[0];
		public float defaultMix;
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
			var atlases = new List<Atlas>();
			if (atlasAssets != null) foreach (var a in atlasAssets) { var atlas = a == null ? null : a.GetAtlas(); if (atlas != null) atlases.Add(atlas); }
			var json = new SkeletonJson(atlases.ToArray()) { Scale = scale };
			skeletonData = json.ReadSkeletonData(new StringReader(skeletonJSON.text ?? ""));
			if (string.IsNullOrEmpty(skeletonData.name)) skeletonData.name = name;
			FillStateData();
			return skeletonData;
		}

		void FillStateData()
		{
			stateData = new AnimationStateData(skeletonData) { DefaultMix = defaultMix };
			if (fromAnimation == null || toAnimation == null || duration == null) return;
			for (int i = 0; i < fromAnimation.Length && i < toAnimation.Length && i < duration.Length; i++)
				if (!string.IsNullOrEmpty(fromAnimation[i]) && !string.IsNullOrEmpty(toAnimation[i])) stateData.SetMix(fromAnimation[i], toAnimation[i], duration[i]);
		}

		public AnimationStateData GetAnimationStateData()
		{
			if (stateData != null) return stateData;
			GetSkeletonData(false);
			return stateData;
		}
	}

	public delegate void UpdateBonesDelegate(SkeletonRenderer skeletonRenderer);

	/// <summary>Holds the Skeleton of its data asset; valid once Initialize built it. Comes with a MeshRenderer, as in spine-unity.</summary>
	[RequireComponent(typeof(MeshRenderer))]
	public class SkeletonRenderer : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName = "default";
		public bool initialFlipX, initialFlipY;
		public bool calculateNormals, calculateTangents, immutableTriangles, logErrors;
		public float zSpacing;
		[NonSerialized] public bool valid;
		[NonSerialized] public Skeleton skeleton;

		public event Action<SkeletonRenderer> OnRebuild;

		public virtual void Awake() { Initialize(false); }
		/// <summary>Rebuilds the skeleton from the data asset (the spine-unity 2.x name of Initialize(true)).</summary>
		public virtual void Reset() { Initialize(true); }

		/// <summary>Builds the skeleton (again when <paramref name="overwrite"/>): invalid without data.</summary>
		public virtual void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			valid = false;
			skeleton = null;
			if (skeletonDataAsset == null)
			{
				if (logErrors) Debug.LogError("Missing SkeletonData asset.", this);
				return;
			}
			var data = skeletonDataAsset.GetSkeletonData(false);
			if (data == null) return;
			valid = true;
			skeleton = new Skeleton(data) { flipX = initialFlipX, flipY = initialFlipY };
			if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default" && data.FindSkin(initialSkinName) != null) skeleton.SetSkin(initialSkinName);
			OnRebuild?.Invoke(this);
		}

		public virtual void LateUpdate() { }
	}

	/// <summary>A SkeletonRenderer whose AnimationState runs each frame by Time.deltaTime * timeScale.</summary>
	public class SkeletonAnimation : SkeletonRenderer
	{
		[NonSerialized] public AnimationState state;
		public float timeScale = 1;
		public bool loop;
		[SerializeField] string _animationName;

		public event UpdateBonesDelegate UpdateLocal, UpdateWorld, UpdateComplete;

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
		/// <summary>Advances skeleton and state by <paramref name="deltaTime"/> * timeScale and fires the update events.</summary>
		public void Advance(float deltaTime)
		{
			if (!valid) return;
			deltaTime *= timeScale;
			skeleton.Update(deltaTime);
			state.Update(deltaTime);
			state.Apply(skeleton);
			UpdateLocal?.Invoke(this);
			skeleton.UpdateWorldTransform();
			if (UpdateWorld != null) { UpdateWorld(this); skeleton.UpdateWorldTransform(); }
			UpdateComplete?.Invoke(this);
		}
	}
}
