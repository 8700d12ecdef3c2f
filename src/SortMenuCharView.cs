/// <summary>
/// Character sort page: a sort key and an order.
/// </summary>
public class SortMenuCharView : SortMenuSortView
{
	protected override SortMenu.MODE mode { get { return SortMenu.MODE.CHAR; } }
}
