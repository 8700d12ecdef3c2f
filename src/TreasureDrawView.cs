/*
 * Base for the scene's views: queue assets from the response, then fill in the view once the
 * loader finishes; both steps do nothing by default.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TreasureDrawView : MonoBehaviour
{
	public virtual void OnReceiveResponse(AssetBundleLoader loader, IDictionary<string, object> data)
	{
	}

	public virtual void OnLoadAsset(AssetBundleLoader loader)
	{
	}
}
