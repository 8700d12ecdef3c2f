/*
 * Parses the co-op battle top screen response into a status code, guild id, entry and master
 * flags, and next-battle timing. The constructor sets defaults and then reads each key with
 * TryGetValue. "nextsec" is turned into a device UTC time, so relativeNextBattleTime counts down
 * on every read. SettingNextBattleTime can be called again to restart that countdown.
 */
using System.Collections.Generic;
using System;

namespace LinkField
{
	public class TopData
	{
		/// <summary>
		/// NONE through FINISHED are 0 to 4. DISABLE is 999.
		/// </summary>
		internal enum STATUS_CODE
		{
			NONE,
			ENTRY_ONLY,
			BREAK_TIME,
			IN_SESSION,
			FINISHED,
			DISABLE	= 999,
		}

		internal STATUS_CODE statusCode { get; private set; }
		internal long guildId { get; private set; }
		internal bool isEntried { get; private set; }
		internal bool isGuildMaster { get; private set; }
		internal string absoluteNextBattleTime { get; private set; }
		internal DateTime nextBattleTimeOnDevice { get; private set; }
		internal string relativeNextBattleTime { get {
			// With 90 seconds left this formats 90 as 1 minute. Once the time has passed the value
			// is negative and falls into the seconds format.
			return Utility.ConvertToTextFromSecond(( nextBattleTimeOnDevice - DateTime.UtcNow ).TotalMilliseconds / 1000); } }	// プロパティにすることで常に次回経過時間を返却する
		internal string prizeAnnonceUrl { get; private set; }
		internal int eventId { get; private set; }
		internal int collaboId { get; private set; }
		internal int bgid { get; private set; }
		internal bool isDebugMode {get; private set;}
		internal bool isWaitingToFinishCron { get; private set; }

		public TopData( IDictionary<string, object> data )
		{
			bgid = 0;
			statusCode = STATUS_CODE.NONE;
			guildId = 0;
			isEntried = isGuildMaster = false;

			object tmp;
			if ( data.TryGetValue("gid", out tmp) ) guildId = long.Parse( tmp.ToString() );
			// isregist and ismaster are true only for the value 1.
			if ( data.TryGetValue("isregist", out tmp) ) isEntried = int.Parse( tmp.ToString() ) == 1;
			if ( data.TryGetValue("ismaster", out tmp) ) isGuildMaster = int.Parse( tmp.ToString() ) == 1;
			if ( data.TryGetValue("stcode", out tmp) ) statusCode = (STATUS_CODE)int.Parse( tmp.ToString() );
			if ( data.TryGetValue("nexttime", out tmp) ) absoluteNextBattleTime = tmp.ToString();
			if ( data.TryGetValue("nextsec", out tmp) ) SettingNextBattleTime( long.Parse(tmp.ToString()) );
			// When the key is absent this is the empty string rather than null.
			if ( data.TryGetValue("prizeurl", out tmp) ) prizeAnnonceUrl = tmp.ToString();
			else prizeAnnonceUrl = string.Empty;
			if ( data.TryGetValue("evid", out tmp) ) eventId = int.Parse( tmp.ToString() );
			if ( data.TryGetValue("collabo", out tmp) ) collaboId = int.Parse( tmp.ToString() );
			if ( data.TryGetValue("bgid", out tmp) ) bgid = int.Parse( tmp.ToString() );
		}

		internal void SettingNextBattleTime( long toNextBattleSecond = 0, bool isWaitingToFinishCron = false ) 
		{
			this.isWaitingToFinishCron = isWaitingToFinishCron;
			// Defaults to 0 seconds and false, which marks the next battle as now.
			nextBattleTimeOnDevice = DateTime.UtcNow + TimeSpan.FromSeconds( toNextBattleSecond );
		}
	}
}
