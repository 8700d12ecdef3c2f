using System.Collections.Generic;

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
		private Dictionary<int, T> rows = new Dictionary<int, T>();

		/// <summary>
		/// The row for id; a number the table lacks gives an empty row.
		/// </summary>
		public T GetData(int id)
		{
			T row;
			return rows.TryGetValue(id, out row) ? row : new T();
		}
	}

	public static DataTable<PlayerRow> player_dataTable = new DataTable<PlayerRow>();
	public static DataTable<FrameRow> frame_dataTable = new DataTable<FrameRow>();
}
