/// <summary>
/// Holds a single ProtocolService.ProtocolServiceBase reference and no other data.
/// </summary>
public class ErrorRequest
{
	public ProtocolService.ProtocolServiceBase service;
}
