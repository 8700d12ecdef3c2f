/*
 * Formats a second count as one localized unit, choosing seconds, minutes, hours or days by
 * threshold and truncating with integer division. For example, 3599 gives 59 minutes and 7200
 * gives 2 hours.
 */
namespace LinkField
{
	internal static class Utility
	{
		internal static string ConvertToTextFromSecond( double second ) { return ConvertToTextFromSecond( (int)second ); }
		internal static string ConvertToTextFromSecond( long second ) { return ConvertToTextFromSecond( (int)second ); }
		internal static string ConvertToTextFromSecond( int second )
		{
			if ( second < 60 ) return Localization.Format("CMN_SECONDS_UNIT_FORMAT", second);
			if ( second < 3600 ) return Localization.Format("CMN_MINUTES_UNIT_FORMAT", second/60);
			if ( second < (60 * 60 * 24) ) return Localization.Format("CMN_HOURS_UNIT_FORMAT", second/3600);
			return Localization.Format("CMN_DAYS_UNIT_FORMAT", second/(60 * 60 * 24));
		}
	}
}
