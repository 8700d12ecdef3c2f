// Stand-in for UnityEngine.Assertions (Unity engine): the game imports the namespace but calls none of it.
namespace UnityEngine.Assertions
{
	/// <summary>Keeps the namespace in being: the game imports it but uses none of its types.</summary>
	public static class Assert { }
}
