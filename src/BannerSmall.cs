using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One page of My Page's banner strip: shows the image that its entry of the home/ reply's
/// "banners" names.
/// </summary>
public class BannerSmall : MonoBehaviour
{
	public void Init(ImageLoader loader, IDictionary<string, object> data)
	{
		object obj;
		if (data != null && data.TryGetValue("url", out obj)) {
			loader.LoadTexture(this.GetComponent<UITexture>(), obj.ToString());
		}
	}
}
