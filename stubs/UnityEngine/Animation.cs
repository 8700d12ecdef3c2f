// Stand-in for Unity's legacy animation (Animation, AnimationClip, WrapMode; Unity engine): clips
// keep their curves and length, Animation keeps what plays and when it ends (by Time.time: a clip
// with no length ends on the next frame, a looping one runs until Stop). Nothing is moved.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public sealed class AnimationClip : Object
	{
		readonly Dictionary<(string, Type, string), AnimationCurve> curves = new Dictionary<(string, Type, string), AnimationCurve>();

		public bool legacy { get; set; }
		public WrapMode wrapMode { get; set; }
		/// <summary>The last key time of its curves.</summary>
		public float length { get { return curves.Values.Select(c => c.keys.Length == 0 ? 0f : c.keys[c.keys.Length - 1].time).DefaultIfEmpty(0f).Max(); } }

		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			var key = (relativePath ?? "", type, propertyName);
			if (curve == null) curves.Remove(key); else curves[key] = curve;
		}
		public void ClearCurves() { curves.Clear(); }
	}

	public sealed class Animation : Behaviour
	{
		/// <summary>Stands in for UnityEngine.AnimationState, the play state of one clip (named apart
		/// because the scripts also use Spine.AnimationState by its short name).</summary>
		public sealed class State
		{
			readonly Animation owner;
			internal bool playing;
			internal float startTime;
			internal int startFrame;
			float speedValue = 1f;
			internal State(Animation owner, string name, AnimationClip clip) { this.owner = owner; this.name = name; this.clip = clip; }

			public string name { get; private set; }
			public AnimationClip clip { get; internal set; }
			public WrapMode wrapMode { get; set; }
			public float length { get { return clip != null ? clip.length : 0f; } }
			public float speed { get { return speedValue; } set { float t = time; speedValue = value; time = t; } }
			public float time
			{
				get { return playing ? (Time.time - startTime) * speedValue : 0f; }
				set { if (speedValue != 0f) startTime = Time.time - value / speedValue; }
			}

			WrapMode Wrap { get { var w = wrapMode != WrapMode.Default ? wrapMode : clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode; return w; } }
			internal void Start() { playing = true; startTime = Time.time; startFrame = Time.frameCount; }
			/// <summary>Playing and not past its end.</summary>
			internal bool Running
			{
				get
				{
					if (!playing) return false;
					var w = Wrap;
					if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
					if (time < length || length <= 0 && Time.frameCount == startFrame) return true;
					playing = false;
					return false;
				}
			}
		}

		readonly List<State> states = new List<State>();
		AnimationClip defaultClip;

		public WrapMode wrapMode { get; set; }
		/// <summary>The default clip. On a placeholder (a prefab that does not exist here) a blank one is grown.</summary>
		public AnimationClip clip
		{
			get
			{
				if (defaultClip == null && gameObject != null && gameObject.isPlaceholder) defaultClip = Find("default", true).clip;
				return defaultClip;
			}
			set { defaultClip = value; }
		}

		State Find(string name, bool grow)
		{
			var s = states.FirstOrDefault(x => x.name == name);
			if (s == null && grow && gameObject != null && gameObject.isPlaceholder)
			{
				s = new State(this, name, new AnimationClip { name = name });
				states.Add(s);
			}
			return s;
		}

		public State this[string name] { get { return Find(name, true); } }
		public AnimationClip GetClip(string name) { var s = Find(name, false); return s != null ? s.clip : null; }
		public void AddClip(AnimationClip clip, string newName)
		{
			var s = Find(newName, false);
			if (s != null) s.clip = clip; else states.Add(new State(this, newName, clip));
		}
		public void RemoveClip(string clipName) { states.RemoveAll(s => s.name == clipName); }

		public bool isPlaying { get { return states.Any(s => s.Running); } }
		public bool IsPlaying(string name) { var s = Find(name, false); return s != null && s.Running; }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode)
		{
			var c = clip;
			if (c == null) return false;
			var s = states.FirstOrDefault(x => x.clip == c) ?? Find(c.name, false);
			if (s == null) { s = new State(this, c.name, c); states.Add(s); }
			return Play(s);
		}
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			var s = Find(animation, true);
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			return Play(s);
		}
		bool Play(State s)
		{
			foreach (var o in states) if (o != s) o.playing = false;
			s.Start();
			return true;
		}
		public void Stop() { foreach (var s in states) s.playing = false; }
		public void Stop(string name) { var s = Find(name, false); if (s != null) s.playing = false; }
		public void Rewind() { foreach (var s in states) if (s.playing) s.time = 0f; }
	}
}
