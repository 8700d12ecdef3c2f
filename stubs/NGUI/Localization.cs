// Stand-in for NGUI's Localization (NGUI, outside code): only the members the game's scripts call.
// Texts come from a CSV ("KEY,Language1,Language2..." header, one key a line; the first language
// column is used) that NGUI's loadFunction hook hands over on first use (again when the hook changes); without texts Get returns the key.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	public delegate byte[] LoadFunction(string path);

	/// <summary>NGUI's hook that supplies the bytes of the "Localization" CSV (set by the start or the tests).</summary>
	public static LoadFunction loadFunction;

	static Dictionary<string, string> mTexts;
	static LoadFunction mLoadedWith;

	static Dictionary<string, string> texts
	{
		get
		{
			if (mTexts == null || mLoadedWith != loadFunction)
			{
				mTexts = new Dictionary<string, string>();
				mLoadedWith = loadFunction;
				var bytes = loadFunction != null ? loadFunction("Localization") : null;
				if (bytes != null) LoadCSV(Encoding.UTF8.GetString(bytes));
			}
			return mTexts;
		}
	}

	static void LoadCSV(string csv)
	{
		var rows = ReadCSV(csv.TrimStart('\uFEFF'));
		for (int i = 1; i < rows.Count; i++)
		{
			var row = rows[i];
			if (row.Count < 2 || string.IsNullOrEmpty(row[0])) continue;
			mTexts[row[0]] = row[1].Replace("\\n", "\n");
		}
	}

	/// <summary>Splits CSV text into rows of fields: quoted fields may hold commas, new lines and doubled quotes.</summary>
	static List<List<string>> ReadCSV(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var field = new StringBuilder();
		bool quoted = false, any = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
				else if (c == '"') quoted = false;
				else field.Append(c);
				continue;
			}
			if (c == '"') { quoted = true; any = true; }
			else if (c == ',') { row.Add(field.ToString()); field.Clear(); any = true; }
			else if (c == '\r') { }
			else if (c == '\n')
			{
				if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
				row = new List<string>(); field.Clear(); any = false;
			}
			else { field.Append(c); any = true; }
		}
		if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
		return rows;
	}

	/// <summary>The text loaded for the key, else the key itself.</summary>
	public static string Get(string key)
	{
		if (string.IsNullOrEmpty(key)) return key;
		return texts.TryGetValue(key, out var val) ? val : key;
	}

	public static string Format(string key, params object[] parameters)
	{
		var text = Get(key);
		try { return string.Format(text, parameters); }
		catch (FormatException)
		{
			Debug.LogError("string.Format(1): " + text);
			return text;
		}
	}
}
