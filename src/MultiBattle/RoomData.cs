/*
 * Parses a room-list reply. RoomListData reads a result code, a room type and an array of rooms,
 * and turns each element into a RoomData holding area, level, id, names and the owner's favorite
 * character. A missing key keeps its default; rcode starts as MAINTENANCE, so a reply without
 * "rcode" reads as that code rather than OK.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MultiBattle
{
	public class RoomData
	{
		public int area;
		public int level;
		public long roomid;
		/// <summary>
		/// Starts as an empty CharaData, so favorite is non-null even when the key is absent.
		/// </summary>
		public CharaData favorite = new CharaData();

		public string name = string.Empty;
		public string areaname = string.Empty;
		public string owner = string.Empty;

		public RoomData(IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}

			object d;

			if (data.TryGetValue("area", out d))
			{
				area = int.Parse(d.ToString());
			}
			if (data.TryGetValue("level", out d))
			{
				level = int.Parse(d.ToString());
			}
			if (data.TryGetValue("roomid", out d))
			{
				roomid = long.Parse(d.ToString());
			}

			if (data.TryGetValue("name", out d))
			{
				name = d.ToString();
			}
			if (data.TryGetValue("areaname", out d))
			{
				areaname = d.ToString();
			}
			if (data.TryGetValue("owner", out d))
			{
				owner = d.ToString();
			}
			if (data.TryGetValue("favorite", out d))
			{
				favorite = new CharaData(d as IDictionary<string, object>);
			}
		}
	}

	public class RoomListData
	{
		public RCODE rcode = RCODE.MAINTENANCE;
		public ROOMTYPE type = ROOMTYPE.PRIVATE;
		public List<RoomData> rooms = new List<RoomData>();

		public RoomListData(IDictionary<string, object> data)
		{
			if (data == null)
			{
				return;
			}

			object d;

			if (data.TryGetValue("rcode", out d))
			{
				// rcode and type arrive as integers and are cast to their enums; a number with no
				// named member still casts without error.
				rcode = (RCODE)(int.Parse(d.ToString()));
			}
			if (data.TryGetValue("type", out d))
			{
				type = (ROOMTYPE)(int.Parse(d.ToString()));
			}
			if (data.TryGetValue("rooms", out d))
			{
				foreach (var value in d as object[])
				{
					rooms.Add(new RoomData(value as IDictionary<string, object>));
				}
			}
		
		}
	}
}
