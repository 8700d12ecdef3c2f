// Stand-in for the social sharing plugins (outside code): sharing is logged, no share sheet opens.
using UnityEngine;

public static class SocialConnector
{
	public static void Share(string text, string url = null, string textureUrl = null)
	{
		Debug.Log("SocialConnector.Share " + text + (url == null ? "" : " " + url) + (textureUrl == null ? "" : " " + textureUrl));
	}
}

namespace UnitySocialNetwork
{
	/// <summary>Keeps the namespace in being: the game imports it but uses none of its types.</summary>
	public static class SocialNetwork { }
}
