/*
 * Event info page of a share event panel that shows one image fitted to the scroll view's width.
 * When a reload is due and an image URL exists, IsReady starts the load and reports not ready.
 * OnLoadImage then sets the texture and calls OnShowReady.
 */
using UnityEngine;

namespace ShareEvent
{
public class ShareEventTop : ShareEventPanel {
	[SerializeField]
	private UITexture texture;
	public override string title {
		get {
			return Localization.Get ("CMN_EVENT_INFO");
		}
	}

	public override bool IsReady ()
	{
		if (IsReload () && !string.IsNullOrEmpty(eventData.imgurl)) {
			parent.LoadImage (eventData.imgurl, OnLoadImage);
			return false;
		}
		
		return true;
	}

	private void OnLoadImage(Texture2D tex) {
		MonoSingleton<SceneManager>.instance.HideLoading ();
		if(tex != null) {
			texture.mainTexture = tex;
		}
		OnShowReady ();
	}
	
	public override void OnActive ()
	{
		if(IsReload()) {
			if(texture.mainTexture != null && texture.mainTexture.width > 0) {
				float width = scrollView.GetComponent<UIPanel>().finalClipRegion.z;
				// Height is scaled by the same ratio as width. For example, a 1024×2048 image in a
				// 512-wide clip region becomes 512×1024.
				texture.height = (int)(texture.mainTexture.height * width / texture.mainTexture.width);
				texture.width = (int)width;
				texture.ResizeCollider();
			}

			// The view is scrolled back to the top after each reload.
			scrollView.ResetPosition();
			scrollBar.value = 0f;
		}
	}

	public void OnInitializeItem (GameObject obj, int wrapIdx, int realIdx)
	{
	}
	
	public override void OnHide ()
	{
	}
}
}
