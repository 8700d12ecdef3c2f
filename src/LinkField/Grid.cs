/*
 * Holds one grid cell's state, parsed from a string-keyed dictionary through each value's string
 * form; INITIAL returns a new blank cell on each read, and LastAttacked is the only later change.
 */
using System.Collections.Generic;
namespace LinkField
{
	internal class Grid
	{
		internal enum STATUS
		{
			UNKNOWN = 0,
			DEFEATED = 1,
			BOSS_DEFEATED = 2,
			NPC = 3,
			SPARK = 10,
			STUN = 11,
			UNDEFINED = 999
		}

		private Grid()
		{
		}

		internal Grid(IDictionary<string, object> data)
		{
			object value;
			// Missing keys keep their defaults (0, UNKNOWN, null opt); a present value that is not
			// numeric makes int.Parse throw.
			if (data.TryGetValue("atk", out value))
			{
				atkCount = int.Parse(value.ToString());
			}
			if (data.TryGetValue("sts", out value))
			{
				status = (STATUS)int.Parse(value.ToString());
			}
			if (data.TryGetValue("opt", out value))
			{
				opt = value.ToString();
			}
			isLastAttacked = false;
		}

		internal int atkCount
		{
			get;
			private set;
		}

		internal STATUS status
		{
			get;
			private set;
		}

		internal string opt
		{
			get;
			private set;
		}

		internal bool isLastAttacked
		{
			get;
			private set;
		}

		internal static Grid INITIAL
		{
			get
			{
				return new Grid
				{
					atkCount = 0,
					status = STATUS.UNKNOWN,
					opt = string.Empty
				};
			}
		}

		internal void LastAttacked()
		{
			isLastAttacked = true;
		}
	}
}
