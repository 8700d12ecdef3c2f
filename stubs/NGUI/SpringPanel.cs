// Stand-in for NGUI's SpringPanel (NGUI, outside code): only the members the game's scripts call.
// Eases a panel's position to a target over frames, keeping the panel's window where it is.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	/// <summary>Starts (or retargets) the spring of the panel object towards the local position <paramref name="pos"/>.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		var sp = NGUITools.Get<SpringPanel>(go) ?? go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		var before = transform.localPosition;
		var after = Vector3.Lerp(before, target, 1f - (float)System.Math.Exp(-strength * Time.deltaTime));
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		var sv = NGUITools.Get<UIScrollView>(this);
		if (sv != null) sv.MoveRelative(after - before);
		else
		{
			transform.localPosition = after;
			var p = NGUITools.Get<UIPanel>(this);
			if (p != null) p.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
		}
		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}
}
