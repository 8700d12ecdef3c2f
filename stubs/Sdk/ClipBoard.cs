// Stand-in for the native clipboard plugin (outside code): keeps the text set; there is no system clipboard.
public static class ClipBoard
{
	static string text = "";
	public static string value { get { return text; } set { text = value ?? ""; } }
}

namespace Ralvero
{
	/// <summary>Keeps the namespace in being: the game imports it but uses none of its types.</summary>
	public static class Plugin { }
}
