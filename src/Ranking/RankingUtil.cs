using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ranking
{
	/// <summary>
	/// Looks and names of the ranking categories and of their ranking types.
	/// </summary>
	public static class RankingUtil
	{
		private static readonly Dictionary<RANKCATEGORY, CategoryInfo> categoryInfos = new Dictionary<RANKCATEGORY, CategoryInfo>()
		{
			{ RANKCATEGORY.COLOSSEUM,	new CategoryInfo("colosseum",	"red",		new Color(1f, 0.6f, 0.6f)) },
			{ RANKCATEGORY.ROOKIE,		new CategoryInfo("rookie",		"green",	new Color(0.6f, 1f, 0.6f)) },
			{ RANKCATEGORY.RAID,		new CategoryInfo("raid",		"purple",	new Color(0.8f, 0.6f, 1f)) },
			{ RANKCATEGORY.GUILD,		new CategoryInfo("guild",		"blue",		new Color(0.6f, 0.8f, 1f)) },
			{ RANKCATEGORY.FAVORITE,	new CategoryInfo("favorite",	"pink",		new Color(1f, 0.7f, 0.9f)) },
			{ RANKCATEGORY.EVENT,		new CategoryInfo("event",		"yellow",	new Color(1f, 0.9f, 0.5f)) },
		};

		private static readonly CategoryInfo defaultInfo = new CategoryInfo(string.Empty, string.Empty, Color.white);

		/// <summary>
		/// A category without an entry (NONE) gets empty names and white.
		/// </summary>
		public static CategoryInfo GetCategoryInfo(RANKCATEGORY category)
		{
			CategoryInfo info;
			return categoryInfos.TryGetValue(category, out info) ? info : defaultInfo;
		}

		public static string GetTitleName(RANKCATEGORY category)
		{
			return GetCategoryInfo(category).titleName;
		}

		public static string GetFlagName(RANKCATEGORY category)
		{
			return GetCategoryInfo(category).flagName;
		}

		public static Color GetBottomColor(RANKCATEGORY category)
		{
			return GetCategoryInfo(category).bottomColor;
		}

		/// <summary>
		/// The name of a ranking type of the category.
		/// </summary>
		public static string ToEnumString(RANKCATEGORY category, int type)
		{
			return ToEnumString(category.ToRankingType(), type);
		}

		/// <summary>
		/// The localized name of the value in the enum type; empty without a type or for a value
		/// the enum does not name.
		/// </summary>
		public static string ToEnumString(Type enumType, int type)
		{
			if (enumType == null)
			{
				return string.Empty;
			}
			return ((Enum)Enum.ToObject(enumType, type)).ToText();
		}
	}
}
