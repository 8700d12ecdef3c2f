// Stand-in for UnityEngine.Transform (Unity engine): the hierarchy and local/world placement.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPositionValue = Vector3.zero;
		Quaternion localRotationValue = Quaternion.identity;
		Vector3 localScaleValue = Vector3.one;

		public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
		public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
		public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }
		public Vector3 localEulerAngles { get { return localRotationValue.eulerAngles; } set { localRotationValue = Quaternion.Euler(value); } }

		public Vector3 lossyScale { get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); } }
		public Quaternion rotation
		{
			get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
			set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}
		public Vector3 position
		{
			get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
			set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			// Here the point is scaled by the combined lossyScale inside the world rotation's
			// frame, while Unity multiplies the full parent matrices. Example: a parent scaled
			// (2,1,1) and a child turned 90° about z map local (1,0,0) to an offset of (0,2,0)
			// here, but to (0,1,0) in Unity.
			var w = rotation * Vector3.Scale(lossyScale, p);
			return position + w;
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var d = Quaternion.Inverse(rotation) * (p - position);
			var s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
		}

		public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
		public Transform root { get { var t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// Every root answers 0 here; Unity gives its index among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() { return parentValue == null ? 0 : parentValue.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place here; Unity reorders it among the scene's roots.
			if (parentValue == null) return;
			parentValue.children.Remove(this);
			parentValue.children.Insert(Mathf.Clamp(index, 0, parentValue.children.Count), this);
		}

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentValue) return;
			var go = gameObject;
			bool was = go.activeInHierarchy;
			Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				var ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
			}
			bool now = go.activeInHierarchy;
			if (!was && now) Engine.Activate(go);
			else if (was && !now) Engine.Deactivate(go);
		}

		/// <summary>Finds a child by name, or a descendant by a path such as "A/B".</summary>
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				Transform next = null;
				foreach (var c in t.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
