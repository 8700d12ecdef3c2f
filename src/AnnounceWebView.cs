/// <summary>
/// Shows an announcement page (a URL the caller has) in the embedded web view: CommonWebView
/// opened with that direct URL.
/// </summary>
public class AnnounceWebView : CommonWebView
{
	public new class BootParam
	{
		public string url;
	}

	public new void OnStartScene(object param)
	{
		AnnounceWebView.BootParam bootParam = param as AnnounceWebView.BootParam;
		base.OnStartScene(new CommonWebView.BootParam(url: bootParam.url));
	}
}
