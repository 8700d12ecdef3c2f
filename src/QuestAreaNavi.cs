/*
 * Shows a navigator Spine character. AddAssets must run before Init, because it stores the bundle
 * name that Init later loads from the same loader. The idle loop then plays, and PopupAnimation
 * inserts a one-shot pop-up before returning to idle.
 */
using UnityEngine;

/// <summary>
/// Class:QuestAreaNavi
/// </summary>
public class QuestAreaNavi : MonoBehaviour
{
	string assetName;
    public SpineUtility creator;

	public void AddAssets(AssetBundleLoader loader, int naviId)
	{
		assetName = "quest/navi/navi_char_" + naviId;
		loader.Add(assetName);
	}

	public void Init(AssetBundleLoader loader, int naviId)
    {
		SpineUtility.SpineAssetDirect spineData = new SpineUtility.SpineAssetDirect(assetName, "motion");
        creator.Create(SpineUtility.Load(spineData, loader), string.Empty, null, -1);
		creator.defaultMix = 0.2f;
		creator.SetAnimation("001", true);
	}

	public void PopupAnimation()
	{
		creator.SetAnimation("PopUp", false);
		creator.AddAnimation("001", true);
	}
}
