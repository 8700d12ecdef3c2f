// Stand-in for NGUI's EventDelegate (NGUI, outside code): only the members the game's scripts call.
// A delegate kept in serialized fields (target and method name, with parameters), so that clones
// keep it; a raw callback (lambda, static method) is kept as it is.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;
		[NonSerialized] object mValue;
		[NonSerialized] bool mHasValue;
		[NonSerialized] public Type expectedType = typeof(void);

		/// <summary>The value set, else the named field or property of obj, else obj itself.</summary>
		public object value
		{
			get
			{
				if (mHasValue) return mValue;
				if (obj == null) return null;
				if (string.IsNullOrEmpty(this.field)) return obj;
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				var t = obj.GetType();
				var p = t.GetProperty(this.field, flags);
				if (p != null) return p.GetValue(obj, null);
				var f = t.GetField(this.field, flags);
				return f != null ? f.GetValue(obj) : null;
			}
			set { mValue = value; mHasValue = true; }
		}
	}

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[SerializeField] Parameter[] mParameters;
	public bool oneShot;

	[NonSerialized] Callback mCallback;
	[NonSerialized] MethodInfo mMethod;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target { get { return mTarget; } set { mTarget = value; Reset(); } }
	public string methodName { get { return mMethodName; } set { mMethodName = value; Reset(); } }

	/// <summary>One parameter per argument of the target method, made on first use.</summary>
	public Parameter[] parameters
	{
		get
		{
			if (mParameters == null)
			{
				var m = Method();
				var ps = m == null ? new ParameterInfo[0] : m.GetParameters();
				mParameters = new Parameter[ps.Length];
				for (int i = 0; i < ps.Length; i++) mParameters[i] = new Parameter { expectedType = ps[i].ParameterType };
			}
			return mParameters;
		}
	}

	bool isValid
	{
		get { return mCallback != null || mTarget != null && !string.IsNullOrEmpty(mMethodName); }
	}

	void Reset() { mCallback = null; mMethod = null; mParameters = null; }

	void Set(Callback call)
	{
		Reset();
		if (call == null) { mTarget = null; mMethodName = null; return; }
		mCallback = call;
		var mb = call.Target as MonoBehaviour;
		mTarget = mb;
		mMethodName = mb != null ? call.Method.Name : null;
	}

	void Set(MonoBehaviour target, string methodName)
	{
		Reset();
		mTarget = target;
		mMethodName = methodName;
	}

	MethodInfo Method()
	{
		if (mMethod != null || ReferenceEquals(mTarget, null) || string.IsNullOrEmpty(mMethodName)) return mMethod;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (var t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
			foreach (var m in t.GetMethods(flags))
				if (m.Name == mMethodName && !m.IsGenericMethodDefinition) { mMethod = m; break; }
		return mMethod;
	}

	/// <summary>Calls the callback, or the target's method with the parameters. False if there is nothing to call.</summary>
	public bool Execute()
	{
		if (mCallback != null) { mCallback(); return true; }
		if (mTarget == null) return false;
		var m = Method();
		if (m == null)
		{
			Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
			return false;
		}
		var ps = m.GetParameters();
		object[] args = ps.Length == 0 ? null : new object[ps.Length];
		var given = mParameters;
		for (int i = 0; i < ps.Length; i++)
			args[i] = Convert(given != null && i < given.Length && given[i] != null ? given[i].value : null, ps[i].ParameterType);
		try { m.Invoke(mTarget, args); }
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
		return true;
	}

	static object Convert(object v, Type type)
	{
		if (v == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
		if (type.IsInstanceOfType(v)) return v;
		if (v is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
		if (v is Component c && type == typeof(GameObject)) return c.gameObject;
		if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(type) && !type.IsEnum) return System.Convert.ChangeType(v, type);
		if (type.IsEnum) return Enum.ToObject(type, v);
		return v;
	}

	/// <summary>Equal to an EventDelegate or a Callback that calls the same method of the same target (or the same callback).</summary>
	public override bool Equals(object obj)
	{
		if (obj == null) return !isValid;
		if (obj is Callback call)
		{
			if (mCallback != null && mCallback.Equals(call)) return true;
			var mb = call.Target as MonoBehaviour;
			return mb != null && mTarget == mb && mMethodName == call.Method.Name;
		}
		if (obj is EventDelegate del)
		{
			if (mCallback != null && del.mCallback != null && mCallback.Equals(del.mCallback)) return true;
			return !ReferenceEquals(mTarget, null) && mTarget == del.mTarget && mMethodName == del.mMethodName;
		}
		return false;
	}
	public override int GetHashCode() { return 0x4e47; }
	public override string ToString()
	{
		if (mTarget != null) return mTarget.GetType().Name + "/" + mMethodName;
		return mCallback != null ? "[delegate]" : "[none]";
	}

	/// <summary>Runs each delegate of the list (a copy, since callbacks may change it); drops the one-shot ones.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (var del in list.ToArray())
		{
			if (del == null) continue;
			try { del.Execute(); }
			catch (Exception e) { Debug.LogException(e); }
			if (del.oneShot) list.Remove(del);
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		var del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	/// <summary>Adds the callback unless the list already calls it (then returns that one).</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (var d in list) if (d != null && d.Equals(callback)) return d;
		var del = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev != null && ev.oneShot); }

	/// <summary>Adds the delegate unless the list already calls the same method.</summary>
	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		foreach (var d in list) if (d != null && d.Equals(ev)) return;
		ev.oneShot = oneShot;
		list.Add(ev);
	}
}
