// Stand-in for NGUI's UIWidget (NGUI, outside code): only the members the game's scripts call.
// The state lives in serialized fields, so clones keep it; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public virtual int width { get { return mWidth; } set { mWidth = Mathf.Max(value, 2); } }
	public virtual int height { get { return mHeight; } set { mHeight = Mathf.Max(value, 2); } }
	/// <summary>Changing the pivot keeps the widget's rectangle where it is.</summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			var before = worldCorners[0];
			mPivot = value;
			var after = worldCorners[0];
			transform.position += before - after;
		}
	}

	/// <summary>Where the pivot sits in the rectangle: x 0 left .. 1 right, y 0 bottom .. 1 top.</summary>
	internal static Vector2 PivotOffset(Pivot p)
	{
		int i = (int)p;
		return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
	/// <summary>Corners in the widget's space: bottom-left, top-left, top-right, bottom-right.</summary>
	Vector3[] localCorners
	{
		get
		{
			var po = PivotOffset(mPivot);
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}
	public Vector3[] worldCorners
	{
		get
		{
			var c = localCorners;
			for (int i = 0; i < 4; i++) c[i] = transform.TransformPoint(c[i]);
			return c;
		}
	}
	public Vector3 localCenter { get { var c = localCorners; return Vector3.Lerp(c[0], c[2], 0.5f); } }
	public Vector3 worldCenter { get { return transform.TransformPoint(localCenter); } }

	public override void SetRect(float x, float y, float width, float height)
	{
		var po = PivotOffset(mPivot);
		int w = Mathf.FloorToInt(width + 0.5f), h = Mathf.FloorToInt(height + 0.5f);
		var pos = transform.localPosition;
		pos.x = Mathf.Floor(Mathf.Lerp(x, x + width, po.x) + 0.5f);
		pos.y = Mathf.Floor(Mathf.Lerp(y, y + height, po.y) + 0.5f);
		transform.localPosition = pos;
		this.width = w;
		this.height = h;
	}

	public virtual void MakePixelPerfect() { }
	public void ResizeCollider() { }
}
