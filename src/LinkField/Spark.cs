/*
 * Parses a spark event: the grid it hit, its id, the name of the user who triggered it, and, under
 * 'efct', an array of per-cell effects. Each Effect records a cell's old and new status.
 * convertGridData turns an effect into a fresh Grid with zero attacks, falling back to the cell's
 * current state in LinkFieldData when no new status was sent. GetEffectData and getCenter build
 * Effects through the same dictionary constructor.
 */
using System.Collections.Generic;
using System.Linq;
namespace LinkField
{
	internal class Spark
	{
		internal class Effect
		{
			internal int gridNo
			{
				get;
				private set;
			}

			internal Grid.STATUS oldStatus
			{
				get;
				private set;
			}

			internal Grid.STATUS newStatus
			{
				get;
				private set;
			}

			internal string newStatusOpt
			{
				get;
				private set;
			}

			internal Effect(IDictionary<string, object> data)
			{
				object value;
				if (data.TryGetValue("grid", out value))
				{
					gridNo = int.Parse(value.ToString());
				}
				if (data.TryGetValue("sts", out value))
				{
					oldStatus = (Grid.STATUS)int.Parse(value.ToString());
				}
				if (data.TryGetValue("newsts", out value))
				{
					newStatus = (Grid.STATUS)int.Parse(value.ToString());
				}
				else
				{
					// UNDEFINED marks that no new status was sent, which tells convertGridData to
					// copy the cell's current status and opt.
					newStatus = Grid.STATUS.UNDEFINED;
				}
				if (data.TryGetValue("opt", out value))
				{
					newStatusOpt = value.ToString();
				}
			}

			internal Grid convertGridData(LinkFieldData data)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("atk", 0.ToString());
				if (newStatus != Grid.STATUS.UNDEFINED)
				{
					dictionary.Add("sts", ((int)newStatus).ToString());
					dictionary.Add("opt", newStatusOpt);
				}
				else
				{
					// Grid numbers start at 1, so cell 3 reads index 2 of gridItemDataList.
					Grid grid = data.status.gridItemDataList[gridNo - 1];
					dictionary.Add("sts", ((int)grid.status).ToString());
					dictionary.Add("opt", grid.opt);
				}
				return new Grid(dictionary);
			}

			internal static Effect GetEffectData(int gridNo, LinkFieldData data)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("grid", gridNo.ToString());
				Grid grid = data.status.gridItemDataList[gridNo - 1];
				// Builds an effect whose old status is 0 (UNKNOWN) and whose new status and option
				// are the cell's current ones.
				dictionary.Add("sts", 0.ToString());
				dictionary.Add("newsts", ((int)grid.status).ToString());
				dictionary.Add("opt", grid.opt.ToString());
				return new Effect(dictionary);
			}
		}

		internal int fieldNo
		{
			get;
			private set;
		}

		internal int gridNo
		{
			get;
			private set;
		}

		internal int spid
		{
			get;
			private set;
		}

		internal string hitUserName
		{
			get;
			private set;
		}

		internal Effect[] sparkRange
		{
			get;
			private set;
		}

		internal Spark(IDictionary<string, object> data, int fieldNo)
		{
			this.fieldNo = fieldNo;
			object value;
			if (data.TryGetValue("grid", out value))
			{
				gridNo = int.Parse(value.ToString());
			}
			if (data.TryGetValue("spid", out value))
			{
				spid = int.Parse(value.ToString());
			}
			if (data.TryGetValue("name", out value))
			{
				hitUserName = value.ToString();
			}
			if (data.TryGetValue("efct", out value))
			{
				// Each array element becomes one Effect; when 'efct' is absent, sparkRange stays
				// null.
				sparkRange = ((IEnumerable<object>)(value as object[])).Select((object o) => new Effect(o as IDictionary<string, object>)).ToArray();
			}
		}

		internal Effect getCenter()
		{
			// The center cell's effect uses status 10 (SPARK) as its new status and spid as its
			// option string, with old status 0.
			return new Effect(new Dictionary<string, object>
			{
				{
					"grid",
					this.gridNo.ToString()
				},
				{
					"sts",
					0.ToString()
				},
				{
					"newsts",
					10.ToString()
				},
				{
					"opt",
					spid.ToString()
				}
			});
		}
	}
}
