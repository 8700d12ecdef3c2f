using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// A user's favourite character, shown as their icon; uid is the user it belongs to.
	/// </summary>
	public class FavoriteData : CharacterIconBase.Data
	{
		public string uid = string.Empty;

		public FavoriteData(IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("uid", out wk)) uid = wk.ToString();
			if (data.TryGetValue("mid", out wk)) mid = long.Parse(wk.ToString());
			if (data.TryGetValue("attr", out wk)) attr = int.Parse(wk.ToString());
			if (data.TryGetValue("rare", out wk)) rare = int.Parse(wk.ToString());
			if (data.TryGetValue("awake", out wk)) awake = int.Parse(wk.ToString());
		}
	}
}
