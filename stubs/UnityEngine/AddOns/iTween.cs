// Stand-in for iTween (Bob Berkebile's tween add-on, global namespace): ValueTo (from, to, time,
// onupdate: the method sent the value each frame), MoveTo (world position) and ScaleTo run on the
// target object by Time.deltaTime, eased by "easetype" (easeInCubic, else iTween's default
// easeOutExpo), and remove themselves when done.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each call adds one iTween component to the target, which reads its lowercased hash, takes its
/// start value on the first Update and interpolates until time has passed.
/// </summary>
public class iTween : MonoBehaviour
{
	enum Kind { Value, Move, Scale }

	Kind kind;
	Hashtable args;
	Vector3 from, to;
	float duration, elapsed;
	bool begun;

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0) { Debug.LogError("Tween Error: Hash requires an even number of arguments!"); return null; }
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.Value, args); }
	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { Launch(target, Kind.Scale, Hash("scale", scale, "time", time)); }

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		if (target == null || args == null) return;
		var clean = new Hashtable();
		foreach (DictionaryEntry e in args) clean[e.Key.ToString().ToLowerInvariant()] = e.Value;
		var t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = clean;
		// Only time, from, to, position, scale, easetype and onupdate are read here, so iTween
		// keys such as delay, oncomplete and looptype are ignored in this stub.
		t.duration = clean["time"] == null ? 1f : Convert.ToSingle(clean["time"]);
		if (kind == Kind.Value) { t.from = new Vector3(Convert.ToSingle(clean["from"]), 0f); t.to = new Vector3(Convert.ToSingle(clean["to"]), 0f); }
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		if (!begun)
		{
			begun = true;
			if (kind == Kind.Move) { from = transform.position; to = (Vector3)args["position"]; }
			else if (kind == Kind.Scale) { from = transform.localScale; to = (Vector3)args["scale"]; }
		}
		float p = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
		var now = from + (to - from) * Ease(args["easetype"] as string, p);
		switch (kind)
		{
			case Kind.Value:
				var method = args["onupdate"] as string;
				if (!string.IsNullOrEmpty(method)) SendMessage(method, now.x, SendMessageOptions.DontRequireReceiver);
				break;
			case Kind.Move: transform.position = now; break;
			case Kind.Scale: transform.localScale = now; break;
		}
		if (p >= 1f)
		{
			Destroy(this);
			enabled = false;
		}
	}

	static float Ease(string type, float t)
	{
		if (string.Equals(type, "easeInCubic", StringComparison.OrdinalIgnoreCase)) return t * t * t;
		return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t); // easeOutExpo, iTween's default
	}
}
