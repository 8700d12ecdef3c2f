/*
 * Shows the share event entry (a banner, an optional caution label and a count badge), or hides
 * itself when there is no event data. The banner is downloaded from a URL when one is given, and
 * otherwise comes from the event's small banner bundle through the asset loader.
 */
using UnityEngine;

public class MyPageShareEventInfo : MonoBehaviour
{
	[SerializeField]
	private ImageLoader imageLoader;

	[SerializeField]
	private UITexture shareEventBanner;

	[SerializeField]
	private UILabel shareEventCaution;

	[SerializeField]
	private NoticeNumPrefab shareEventBadge;

	private bool _inited;

	public bool inited => _inited;

	public void Init(AssetBundleLoader loader, ShareEvent.ShareInfo data)
	{
		if (data != null)
		{
			base.gameObject.SetActive(true);
			shareEventCaution.gameObject.SetActive(data.appear);
			shareEventCaution.text = data.notice;
			if (!string.IsNullOrEmpty(data.imgurl))
			{
				imageLoader.LoadTexture(shareEventBanner, data.imgurl, true);
			}
			else
			{
				// Both the bundle name and the object name come from the event id.
				// MakePixelPerfect then sizes the widget to the loaded texture.
				shareEventBanner.mainTexture = (loader.LoadObject(Commons.AssetBundleNameUtility.GetEventSmallBanner(data.evid, 0), data.evid.ToString()) as Texture2D);
				shareEventBanner.MakePixelPerfect();
			}
			shareEventBadge.Init(data.count);
			// inited stays false when data is null.
			_inited = true;
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	public void OnPressShareEvent()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShareEvent, null);
	}
}
