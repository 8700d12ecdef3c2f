/// <summary>
/// "status" values of the game's replies that report a result code.
/// </summary>
public static class ProtocolStatus
{
	public const int NO_ERROR = 0;
}
