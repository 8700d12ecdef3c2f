/*
 * Holds one round's result against an opposing guild, parsed from a server dictionary whose keys
 * are all optional. 'result' is cast to RESULT_TYPE, so 0 gives NONE, 1 gives WIN and 2 gives
 * LOSE.
 */
using System.Collections.Generic;
namespace LinkField
{
	internal class LinkFieldResult
	{
		internal enum RESULT_TYPE
		{
			NONE,
			WIN,
			LOSE
		}

		internal int round
		{
			get;
			private set;
		}

		internal long vsGuildId
		{
			get;
			private set;
		}

		internal string vsGuildName
		{
			get;
			private set;
		}

		internal string pointUnit
		{
			get;
			private set;
		}

		internal int myGuildPoint
		{
			get;
			private set;
		}

		internal int vsGuildPoint
		{
			get;
			private set;
		}

		internal RESULT_TYPE type
		{
			get;
			private set;
		}

		internal LinkFieldResult(IDictionary<string, object> data)
		{
			object value;
			if (data.TryGetValue("round", out value))
			{
				round = int.Parse(value.ToString());
			}
			if (data.TryGetValue("gid", out value))
			{
				// Here 'gid' and 'name' describe the opposing guild, and the id is parsed as a
				// long.
				vsGuildId = long.Parse(value.ToString());
			}
			if (data.TryGetValue("name", out value))
			{
				vsGuildName = value.ToString();
			}
			if (data.TryGetValue("mypoint", out value))
			{
				myGuildPoint = int.Parse(value.ToString());
			}
			if (data.TryGetValue("vspoint", out value))
			{
				vsGuildPoint = int.Parse(value.ToString());
			}
			if (data.TryGetValue("result", out value))
			{
				type = (RESULT_TYPE)int.Parse(value.ToString());
			}
			// pointUnit is not read from the data; every instance gets the fixed suffix "pt" after
			// parsing.
			pointUnit = "pt";
		}
	}
}
