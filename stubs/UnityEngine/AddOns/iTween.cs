// Stand-in for iTween (Bob Berkebile's tween add-on, global namespace): ValueTo, MoveTo and
// ScaleTo run on the target object by Time.deltaTime, send "onupdate"/"oncomplete" as iTween
// does, and remove themselves when done.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind { Value, Move, Scale }

	Kind kind;
	Hashtable args;
	object from, to;
	float duration, delay, elapsed;
	bool isLocal, begun;
	string easeType = "easeOutExpo";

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
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		if (target == null || args == null) return;
		var clean = new Hashtable();
		foreach (DictionaryEntry e in args) clean[e.Key.ToString().ToLowerInvariant()] = e.Value;
		var t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = clean;
		t.duration = Number(clean["time"] ?? clean["speed"], 1f);
		t.delay = Number(clean["delay"], 0f);
		t.isLocal = clean["islocal"] is bool b && b;
		if (clean["easetype"] != null) t.easeType = clean["easetype"].ToString();
		if (kind == Kind.Value) { t.from = clean["from"]; t.to = clean["to"]; }
	}

	static float Number(object o, float fallback) { return o == null ? fallback : Convert.ToSingle(o); }
	static Vector3 Point(object o, Vector3 fallback) { return o is Vector3 v ? v : o is Transform t ? t.position : fallback; }

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (!begun)
		{
			begun = true;
			if (kind == Kind.Move) { from = isLocal ? transform.localPosition : transform.position; to = Point(args["position"], (Vector3)from); }
			else if (kind == Kind.Scale) { from = transform.localScale; to = Point(args["scale"], (Vector3)from); }
			Send("onstart", args["onstartparams"]);
		}
		float p = duration <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / duration);
		float e = Ease(easeType, p);
		object value = null;
		switch (kind)
		{
			case Kind.Value:
				value = from is Vector3 a && to is Vector3 b ? (object)(a + (b - a) * e) : Number(from, 0f) + (Number(to, 0f) - Number(from, 0f)) * e;
				break;
			case Kind.Move:
				var pos = (Vector3)from + ((Vector3)to - (Vector3)from) * e;
				if (isLocal) transform.localPosition = pos; else transform.position = pos;
				break;
			case Kind.Scale:
				transform.localScale = (Vector3)from + ((Vector3)to - (Vector3)from) * e;
				break;
		}
		if (args["onupdate"] != null) Send("onupdate", kind == Kind.Value ? value : args["onupdateparams"]);
		if (p >= 1f)
		{
			Send("oncomplete", args["oncompleteparams"]);
			Destroy(this);
			enabled = false;
		}
	}

	/// <summary>Sends the method named by args[key] to args[key + "target"] (default: this object).</summary>
	void Send(string key, object value)
	{
		var method = args[key] as string;
		if (string.IsNullOrEmpty(method)) return;
		var target = args[key + "target"] as GameObject ?? gameObject;
		target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}

	static float Ease(string type, float t)
	{
		switch (type.ToLowerInvariant())
		{
			case "linear": return t;
			case "easeinquad": return t * t;
			case "easeoutquad": return t * (2f - t);
			case "easeinoutquad": return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
			case "easeincubic": return t * t * t;
			case "easeoutcubic": { float u = t - 1f; return u * u * u + 1f; }
			case "easeinoutcubic": return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
			default: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t); // easeOutExpo, iTween's default
		}
	}
}
