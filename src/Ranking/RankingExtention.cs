using System;

namespace Ranking
{
	public static class RankingExtention
	{
		/// <summary>
		/// The server category of the ranking a scene parameter opens.
		/// </summary>
		public static RANKCATEGORY convertToRankCategoryFrom(this AddSceneParam param)
		{
			switch (param)
			{
			case AddSceneParam.COLOSSEUM_REALTIME:
			case AddSceneParam.COLOSSEUM_MONTHLY:
			case AddSceneParam.COLOSSEUM_WEEKLY:
			case AddSceneParam.COLOSSEUM_DAILY:
			case AddSceneParam.COLOSSEUM_MANIAC:
				return RANKCATEGORY.COLOSSEUM;
			case AddSceneParam.ROOKIE_REALTIME:
			case AddSceneParam.ROOKIE_HISTORY:
				return RANKCATEGORY.ROOKIE;
			case AddSceneParam.EVENT_PERSONAL:
				return RANKCATEGORY.EVENT;
			case AddSceneParam.EVENT_GUILD:
			case AddSceneParam.GUILD_INSIDE:
				return RANKCATEGORY.GUILD;
			case AddSceneParam.FAVORITE:
				return RANKCATEGORY.FAVORITE;
			}
			return RANKCATEGORY.NONE;
		}

		/// <summary>
		/// The enum that names the category's ranking types; null for a category without one.
		/// </summary>
		public static Type ToRankingType(this RANKCATEGORY category)
		{
			switch (category)
			{
			case RANKCATEGORY.COLOSSEUM:
				return typeof(COLRANKTYPE);
			case RANKCATEGORY.GUILD:
				return typeof(GUILDRANKTYPE);
			}
			return null;
		}
	}
}
