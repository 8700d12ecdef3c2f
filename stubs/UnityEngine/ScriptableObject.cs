// Stand-in for UnityEngine.ScriptableObject (Unity engine): the base of asset objects such as spine-unity's data assets.
namespace UnityEngine
{
	public class ScriptableObject : Object { }
}
