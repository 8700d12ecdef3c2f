using UnityEngine;

/// <summary>
/// Server addresses and the switches the server sends. The domains in use are replaced by Boot and
/// by the version check, and Restore brings back the ones Boot gave (those given before the first
/// Restore); a domain kept in PlayerPrefs (a debug setting) wins over both.
/// </summary>
public class SystemSetting : MonoSingleton<SystemSetting>
{
	public const string DomainKey = "debug_domain";
	public const string ImgDomainKey = "debug_imgdomain";
	public const string ChatUrlKey = "debug_chaturl";

	[SerializeField]
	private string _version = "1.0.0";
	[SerializeField]
	private string _bundleVersion = "1.0.0";

	private string domainValue, imgDomainValue, chatUrlValue;
	private string originDomain, originImgDomain, originChatUrl;
	private bool restored;

	public string version { get { return _version; } }
	public string bundleVersion { get { return _bundleVersion; } }

	public string domain { get { return PlayerPrefs.GetString(DomainKey, domainValue); } }
	public string imgDomain { get { return PlayerPrefs.GetString(ImgDomainKey, imgDomainValue); } }
	public string chaturl { get { return PlayerPrefs.GetString(ChatUrlKey, chatUrlValue); } }

	public void ReplaceDomain(string url)
	{
		if (!restored) originDomain = url;
		domainValue = url;
	}

	public void ReplaceImgDomain(string url)
	{
		if (!restored) originImgDomain = url;
		imgDomainValue = url;
	}

	public void ReplaceChatUrl(string url)
	{
		if (!restored) originChatUrl = url;
		chatUrlValue = url;
	}

	public void Restore()
	{
		restored = true;
		domainValue = originDomain;
		imgDomainValue = originImgDomain;
		chatUrlValue = originChatUrl;
	}

	public string androidMarketUrl;
	public string iOSMarketUrl;
	public string androidReviewUrl;
	public string iOSReviewUrl;
	public string facebookUrl;

	public float webViewOffsetLeft;
	public float webViewOffsetTop;
	public float webViewOffsetRight;
	public float webViewOffsetBottom;

	public bool isUseChatAPI;
	public bool m_bReviewServer;
	public bool m_bShowWebpay;
	public bool m_bPackShopLock;
	public bool m_bHideFBButton;
}
