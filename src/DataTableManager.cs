/// <summary>
/// The data tables of the profile parts, keyed by number: the player table (icons and titles,
/// with how each is acquired) and the frame table.
/// </summary>
public static class DataTableManager
{
	public class PlayerRow
	{
		public string acquire_way_str02 = string.Empty;
	}

	public class FrameRow
	{
		public string acquire_text = string.Empty;
	}

	public class DataTable<T> where T : new()
	{
		/// <summary>
		/// The row for id. The first commit holds no rows for these tables, so every number gives
		/// an empty row.
		/// </summary>
		public T GetData(int id)
		{
			return new T();
		}
	}

	public static DataTable<PlayerRow> player_dataTable = new DataTable<PlayerRow>();
	public static DataTable<FrameRow> frame_dataTable = new DataTable<FrameRow>();
}
