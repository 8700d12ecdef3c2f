// Stand-in for NGUI's NGUIText (NGUI, outside code): only the members the game's scripts call.
public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }
}
