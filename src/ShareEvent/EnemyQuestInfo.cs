/*
 * Holds one quest whose clearing makes the enemy appear: its chapter, area and quest ids plus a
 * display name, which the detail popup shows as a list row.
 */
namespace ShareEvent
{
	//-------------------
	/// <summary>
	/// クエスト情報
	/// </summary>
	public class EnemyQuestInfo
	{
		/// <summary>
		/// クエストチャプターID
		/// </summary>
		public int cid;
		
		/// <summary>
		/// クエストエリアID
		/// </summary>
		public int aid;
		
		/// <summary>
		/// クエストID
		/// </summary>
		public int qid;
		
		/// <summary>
		/// 行動を出現させる条件のクエスト名を返す。
		/// </summary>
		public string name = string.Empty;
		
		/// <summary>
		/// Null data leaves all three ids at 0 and the name empty. The server keys qcid and qaid
		/// fill cid and aid.
		/// </summary>
		public EnemyQuestInfo(System.Collections.Generic.IDictionary<string, object> data)
		{
			if(data == null)	return;
			
			object o;
			if(data.TryGetValue("qcid", out o)) 		cid = int.Parse(o.ToString());
			if(data.TryGetValue("qaid", out o)) 		aid = int.Parse(o.ToString());
			if(data.TryGetValue("qid", out o)) 			qid = int.Parse(o.ToString());
			if(data.TryGetValue("name", out o)) 		name = o.ToString();
		}
	}
}
