// Stand-in for UnityEngine.ColorUtility (Unity engine): only the members the game's scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public static class ColorUtility
	{
		static readonly Dictionary<string, uint> named = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase)
		{
			{ "red", 0xFF0000 }, { "cyan", 0x00FFFF }, { "blue", 0x0000FF }, { "darkblue", 0x0000A0 },
			{ "lightblue", 0xADD8E6 }, { "purple", 0x800080 }, { "yellow", 0xFFFF00 }, { "lime", 0x00FF00 },
			{ "fuchsia", 0xFF00FF }, { "white", 0xFFFFFF }, { "silver", 0xC0C0C0 }, { "grey", 0x808080 },
			{ "black", 0x000000 }, { "orange", 0xFFA500 }, { "brown", 0xA52A2A }, { "maroon", 0x800000 },
			{ "green", 0x008000 }, { "olive", 0x808000 }, { "navy", 0x000080 }, { "teal", 0x008080 },
			{ "aqua", 0x00FFFF }, { "magenta", 0xFF00FF },
		};

		// "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or one of Unity's colour names.
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = new Color(0f, 0f, 0f, 0f);
			if (string.IsNullOrEmpty(htmlString)) return false;
			uint rgb;
			if (htmlString[0] != '#')
			{
				if (!named.TryGetValue(htmlString, out rgb)) return false;
				color = new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
				return true;
			}
			string hex = htmlString.Substring(1);
			if (hex.Length == 3 || hex.Length == 4)
			{
				char[] wide = new char[hex.Length * 2];
				for (int i = 0; i < hex.Length; i++) { wide[i * 2] = hex[i]; wide[i * 2 + 1] = hex[i]; }
				hex = new string(wide);
			}
			if (hex.Length != 6 && hex.Length != 8) return false;
			uint v;
			if (!uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out v)) return false;
			if (hex.Length == 6) v = (v << 8) | 0xFF;
			color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
			return true;
		}
	}
}
