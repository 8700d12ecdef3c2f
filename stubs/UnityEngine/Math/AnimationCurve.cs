// Stand-in for UnityEngine.AnimationCurve (Unity engine): only the members the game's scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]	// a serialized curve field is never null (an empty curve)
	public class AnimationCurve
	{
		[SerializeField] List<Keyframe> m_Keys = new List<Keyframe>();	// serialized, so a copy keeps the keys

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set
			{
				m_Keys.Clear();
				if (value != null) m_Keys.AddRange(value);
				m_Keys.Sort((p, q) => p.time.CompareTo(q.time));
			}
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		// Index of the new key, or -1 when a key already sits at that time (as in Unity).
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
			if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
			m_Keys.Insert(i, key);
			return i;
		}

		// The new key gets smooth tangents (the average of the slopes to its neighbours).
		public int AddKey(float time, float value)
		{
			int i = AddKey(new Keyframe(time, value));
			if (i < 0 || m_Keys.Count < 2) return i;
			float slope;
			if (i == 0) slope = Slope(m_Keys[0], m_Keys[1]);
			else if (i == m_Keys.Count - 1) slope = Slope(m_Keys[i - 1], m_Keys[i]);
			else slope = 0.5f * Slope(m_Keys[i - 1], m_Keys[i]) + 0.5f * Slope(m_Keys[i], m_Keys[i + 1]);
			Keyframe k = m_Keys[i];
			k.inTangent = slope; k.outTangent = slope;
			m_Keys[i] = k;
			return i;
		}

		static float Slope(Keyframe a, Keyframe b)
		{
			float dx = b.time - a.time;
			return Math.Abs(dx) < 1E-06f ? 0f : (b.value - a.value) / dx;
		}

		// Cubic Hermite between the keys around time; clamped to the end keys outside them.
		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float t = (time - k0.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
		}
	}
}
