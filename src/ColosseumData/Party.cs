using System.Collections.Generic;

namespace ColosseumData
{
	/// <summary>
	/// A party the player can take into a colosseum battle.
	/// </summary>
	public class Party
	{
		public int pid;
		public string name;
		public int bpt;
		public List<Char> chars = new List<Char>();

		public Party()
		{
		}

		public Party(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			object obj;

			if (data.TryGetValue("pid", out obj)) {
				pid = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("name", out obj)) {
				name = obj.ToString();
			}

			if (data.TryGetValue("bpt", out obj)) {
				bpt = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("chars", out obj)) {
				foreach (object o in obj as object[]) {
					chars.Add(new Char(iconAsset, o as IDictionary<string, object>));
				}
			}
		}

		/// <summary>
		/// An unnamed party shows the default party name with its number, e.g. pid 2 gives party 2.
		/// </summary>
		public string GetName()
		{
			if (!string.IsNullOrEmpty(name)) {
				return name;
			}
			return Localization.Get("CMN_PARTY") + pid.ToString();
		}
	}
}
