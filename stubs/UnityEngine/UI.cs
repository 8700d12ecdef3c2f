// Stand-in for UnityEngine.UI.Text (Unity UI): keeps its text and look; nothing is drawn.
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = new Color(0.196f, 0.196f, 0.196f, 1f);
		public int fontSize { get; set; } = 14;
	}
}
