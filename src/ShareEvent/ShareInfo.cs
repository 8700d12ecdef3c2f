/*
 * Event-wide share state parsed from share_info: event id, count, appear flag, image url,
 * remaining value, end date, guild membership, event quest flag and notice text. Absent keys keep
 * the defaults, so evquest_flg stays true and notice stays an NGUI color-tag pair with no text.
 */
namespace ShareEvent
{
	public class ShareInfo
	{
		public int evid;
		
		public int count;
		
		public bool appear;
		
		public string imgurl = string.Empty;
		
		public int remain;
		
		public long enddate;
		
		public bool isGuildMember;
		
		public bool evquest_flg = true;
		
		public string notice = "[FFFFFF][-]";
		
		public ShareInfo(System.Collections.Generic.IDictionary<string, object> data)
		{
			if(data == null)	return;
			
			object o;
			if(data.TryGetValue("evid", out o))		evid = int.Parse(o.ToString());
			if(data.TryGetValue("count", out o))	count = int.Parse(o.ToString());
			// Only exactly 1 means true here, unlike guild_flg and evquest_flg where any nonzero
			// value counts. A value of 2 gives appear false but isGuildMember true.
			if(data.TryGetValue("appear", out o))	appear = int.Parse(o.ToString()) == 1;
			if(data.TryGetValue("imgurl", out o))	imgurl = o.ToString();
			// Parsed as int here, while EnemyDetailInfo reads its remain as long.
			if(data.TryGetValue("remain", out o))	remain = int.Parse(o.ToString());
			if(data.TryGetValue("enddate", out o))	enddate = long.Parse(o.ToString());
			if(data.TryGetValue("guild_flg", out o))	isGuildMember = (int.Parse(o.ToString()) != 0);
			if(data.TryGetValue("evquest_flg", out o))	evquest_flg = (int.Parse(o.ToString()) != 0);
			if(data.TryGetValue("notice", out o))	notice = o.ToString();
		}
	}
}
