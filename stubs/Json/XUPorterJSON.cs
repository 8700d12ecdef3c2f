// Stand-in for XUPorter's MiniJSON (outside code): the game imports the namespace but calls none of it.
namespace XUPorterJSON
{
	/// <summary>Keeps the namespace in being: the game imports it but uses none of its types.</summary>
	public class MiniJSON { }
}
