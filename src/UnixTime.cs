/*
 * Converts between DateTime and whole seconds since the 1970 UTC epoch; FromUnixTime returns local
 * time.
 */
using System;

public class UnixTime
{
	public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	
	public static long ToUnixTime(DateTime dateTime)
	{
		dateTime = dateTime.ToUniversalTime();
		return (long)(dateTime - UnixEpoch).TotalSeconds;
	}
	
	public static DateTime FromUnixTime(long unixTime)
	{
		return UnixEpoch.AddSeconds(unixTime).ToLocalTime();
	}
}
