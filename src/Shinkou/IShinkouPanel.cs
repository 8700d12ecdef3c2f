namespace Shinkou
{
	/// <summary>
	/// The scene that switches the Shinkou panels; a panel asks it for another panel.
	/// </summary>
	public interface IShinkouPanel
	{
		void SetFavorite(ShinkouPanel from);
	}
}
