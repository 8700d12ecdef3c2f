namespace ShareEvent
{
	//-------------------
	/// <summary>
	/// 暗躍の行動条件
	/// </summary>
	public class EnemyCondInfo
	{
		/// <summary>
		/// 目標ID
		/// </summary>
		/// <value>  0=未設定  0以上はそれぞれの意味を持ったID</value>
		public int eid;
		
		/// <summary>
		/// 目標種類
		/// </summary>
		/// <value>  0=未設定  1=愛妃  2=遠征種別</value>
		public int type;
		
		/// <summary>
		/// 行動回数１
		/// </summary>
		public int count;
		
		/// <summary>
		/// 行動回数２
		/// </summary>
		/// <value>  必要回数</value>
		public int count_max;
		
		/// <summary>
		/// 説明
		/// </summary>
		public string info = string.Empty;
		
		/// <summary>
		/// A null dictionary yields eid 0 and type 0, both meaning unset per the field docs.
		/// </summary>
		public EnemyCondInfo(System.Collections.Generic.IDictionary<string, object> data)
		{
			if(data == null)	return;
			
			object o;
			// The server key is "target", not "eid".
			if(data.TryGetValue("target", out o)) 		eid = int.Parse(o.ToString());
			if(data.TryGetValue("type", out o)) 		type = int.Parse(o.ToString());
			// count and count_max are shown as "count/count_max", e.g. 3 of 5 reads "3/5"; no
			// clamping is applied when count exceeds count_max.
			if(data.TryGetValue("count", out o)) 		count = int.Parse(o.ToString());
			if(data.TryGetValue("maxnum", out o)) 		count_max = int.Parse(o.ToString());
			if(data.TryGetValue("info", out o)) 		info = o.ToString();
		}
	}
}
