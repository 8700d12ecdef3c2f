// Stand-in for Unity's colliders (Collider, BoxCollider; Unity engine): plain values, no physics.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}
}
