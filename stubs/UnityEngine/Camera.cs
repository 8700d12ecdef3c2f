// Stand-in for UnityEngine.Camera (Unity engine): nothing renders; it keeps its settings and maps
// screen, viewport and world points as an orthographic camera does.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		/// <summary>The viewport rect, in parts of the screen (0..1).</summary>
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public Rect pixelRect
		{
			get { var r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float aspect { get { var p = pixelRect; return p.height == 0 ? 1f : p.width / p.height; } }

		public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3(r.width == 0 ? 0 : (p.x - r.x) / r.width, r.height == 0 ? 0 : (p.y - r.y) / r.height, p.z); }
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			var local = new Vector3((p.x * 2f - 1f) * orthographicSize * aspect, (p.y * 2f - 1f) * orthographicSize, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
	}
}
