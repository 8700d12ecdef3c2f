namespace Shinkou
{
	/// <summary>
	/// Base of the Shinkou scene's popups.
	/// </summary>
	public class ShinkouPopup : UIPopup
	{
	}
}
