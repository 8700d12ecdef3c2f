// Stand-in for UnityEngine.Renderer and MeshRenderer (Unity engine): sorting values kept, nothing drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] string m_SortingLayerName = "Default";
		[SerializeField] int m_SortingOrder;

		public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
	}

	public class MeshRenderer : Renderer { }
}
