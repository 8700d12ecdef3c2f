/*
 * Builds area and level records from a decoded key/value map, reading each value through ToString
 * and parsing it, so a number may arrive as a string or as a boxed number. AreaData passes each
 * element of its "levels" array to LevelData. A missing key leaves that field at its default, and
 * a null map leaves the whole object at defaults.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MultiBattle
{
	public class LevelData
	{
		public int level;
		public long recommend;
		public int tiket;

		public LevelData(IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}

			object d;

			if (data.TryGetValue("level", out d))
			{
				level = int.Parse(d.ToString());
			}
			if (data.TryGetValue("recommend", out d))
			{
				recommend = long.Parse(d.ToString());
			}
			if (data.TryGetValue("tiket", out d))
			{
				tiket = int.Parse(d.ToString());
			}
		}
	}

	public class AreaData
	{
		public int areaid;
		public string remain = string.Empty;
		public List<LevelData> levels = new List<LevelData>();
		public Texture2D tex;

		public AreaData(IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}

			object d;

			if (data.TryGetValue("areaid", out d))
			{
				areaid = int.Parse(d.ToString());
			}

			if (data.TryGetValue("remain", out d))
			{
				remain = d.ToString();
			}

			if (data.TryGetValue("levels", out d))
			{
				foreach (var s in d as object[])
				{
					levels.Add(new LevelData(s as IDictionary<string, object>));
				}
			}
		}
	}
}
