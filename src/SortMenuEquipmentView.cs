/// <summary>
/// Accessory sort page: a sort key and an order.
/// </summary>
public class SortMenuEquipmentView : SortMenuSortView
{
	protected override SortMenu.MODE mode { get { return SortMenu.MODE.EQUIPMENT; } }
}
