/*
 * Holds the outcome of a battle on one selected grid cell, read from a server dictionary, with the
 * cell number passed in separately. Every key is optional and is parsed via ToString. Each flag is
 * true only for the exact value 1. totalGetPoint sums four of the point fields on each read.
 */
using System.Collections.Generic;
namespace LinkField
{
	internal class LinkFieldButtleResultData
	{
		internal int selectedGridNo
		{
			get;
			private set;
		}

		internal int point
		{
			get;
			private set;
		}

		internal Tournament.RESULTTYPE restype
		{
			get;
			private set;
		}

		internal bool isNpc
		{
			get;
			private set;
		}

		internal bool isSpark
		{
			get;
			private set;
		}

		internal bool isStun
		{
			get;
			private set;
		}

		internal int battlePoint
		{
			get;
			private set;
		}

		internal int winPoint
		{
			get;
			private set;
		}

		internal int repelPoint
		{
			get;
			private set;
		}

		internal int fieldPoint
		{
			get;
			private set;
		}

		/// <summary>
		/// Recomputed on every read from the battle, win, repel and field points, e.g. 5 + 10 + 0 +
		/// 3 = 18; neither point nor myGuildTotalPoint is part of this sum.
		/// </summary>
		internal int totalGetPoint
		{
			get
			{
				return battlePoint + winPoint + repelPoint + fieldPoint;
			}
		}

		internal int myGuildTotalPoint
		{
			get;
			private set;
		}

		internal bool isBoss
		{
			get;
			private set;
		}

		internal LinkFieldButtleResultData(int selectedGridNo, IDictionary<string, object> data)
		{
			this.selectedGridNo = selectedGridNo;
			object value;
			if (data.TryGetValue("point", out value))
			{
				point = int.Parse(value.ToString());
			}
			if (data.TryGetValue("restype", out value))
			{
				// The enum cast keeps any integer, so a code outside Tournament.RESULTTYPE's named
				// values is stored as it is.
				restype = (Tournament.RESULTTYPE)int.Parse(value.ToString());
			}
			if (data.TryGetValue("npc", out value))
			{
				// Any value other than 1, such as 0 or 2, leaves the flag false; the same rule
				// applies to hit, stun and boss below.
				isNpc = int.Parse(value.ToString()) == 1;
			}
			if (data.TryGetValue("hit", out value))
			{
				isSpark = int.Parse(value.ToString()) == 1;
			}
			if (data.TryGetValue("stun", out value))
			{
				isStun = int.Parse(value.ToString()) == 1;
			}
			if (data.TryGetValue("battlept", out value))
			{
				battlePoint = int.Parse(value.ToString());
			}
			if (data.TryGetValue("winpt", out value))
			{
				winPoint = int.Parse(value.ToString());
			}
			if (data.TryGetValue("repelpt", out value))
			{
				repelPoint = int.Parse(value.ToString());
			}
			if (data.TryGetValue("fieldpt", out value))
			{
				fieldPoint = int.Parse(value.ToString());
			}
			if (data.TryGetValue("totalpt", out value))
			{
				// 'totalpt' fills myGuildTotalPoint, which stays separate from the computed
				// totalGetPoint.
				myGuildTotalPoint = int.Parse(value.ToString());
			}
			if (data.TryGetValue("boss", out value))
			{
				isBoss = int.Parse(value.ToString()) == 1;
			}
		}
	}
}
