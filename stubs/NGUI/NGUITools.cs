// Stand-in for NGUI's NGUITools (NGUI, outside code): only the members the game's scripts call,
// plus internal helpers of the NGUI stand-in.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Instantiates the prefab under the parent: local position zero, rotation identity, scale one, the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			var t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>Activating also activates the children when none of them is active (recursively, the old nesting scheme NGUI keeps up).</summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; i++) Activate(t.GetChild(i));
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
	public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }

	/// <summary>Destroys at the end of the frame; a GameObject leaves its parent at once.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		if (obj is GameObject go) go.transform.SetParent(null);
		Object.Destroy(obj);
	}

	/// <summary>Detaches the children at once and destroys them at the end of the frame.</summary>
	public static void DestroyChildren(this Transform t)
	{
		while (t.childCount != 0)
		{
			var child = t.GetChild(0);
			child.SetParent(null);
			Object.Destroy(child.gameObject);
		}
	}

	public static void SetChildLayer(Transform t, int layer)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			var child = t.GetChild(i);
			child.gameObject.layer = layer;
			SetChildLayer(child, layer);
		}
	}

	// ---- helpers of the stand-in ----
	/// <summary>The first component of that type on the object, without growing one on a placeholder.</summary>
	internal static T Get<T>(GameObject go) where T : class
	{
		if (go == null) return null;
		var all = go.GetComponents<T>();
		return all.Length > 0 ? all[0] : null;
	}
	internal static T Get<T>(Component c) where T : class { return c == null ? null : Get<T>(c.gameObject); }

	/// <summary>The component on the object or its nearest parent that has one.</summary>
	internal static T FindInParents<T>(GameObject go) where T : class
	{
		for (var t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			var c = Get<T>(t.gameObject);
			if (c != null) return c;
		}
		return null;
	}
}
