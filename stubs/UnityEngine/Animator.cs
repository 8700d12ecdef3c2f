// Stand-in for UnityEngine.Animator (Unity engine): keeps its parameters; there is no
// controller, so nothing moves on its own and Play has nothing to play.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public float speed { get; set; } = 1f;

		T Get<T>(string name) { object v; return parameters.TryGetValue(name, out v) && v is T ? (T)v : default(T); }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return Get<int>(name); }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }

		/// <summary>There is no controller and so no motion to play: the current state counts as played to its end (normalizedTime 1).</summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(1f); }
	}

	public struct AnimatorStateInfo
	{
		readonly float normalizedTimeValue;
		internal AnimatorStateInfo(float normalizedTime) { normalizedTimeValue = normalizedTime; }
		public float normalizedTime { get { return normalizedTimeValue; } }
	}
}
