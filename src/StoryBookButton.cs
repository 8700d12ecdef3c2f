using UnityEngine;

public class StoryBookButton : MonoBehaviour {
	public delegate void OnClickCallback(StoryBookButton btn);
	public OnClickCallback onClick;

	[SerializeField]
	UISprite backSprite = null;
	[SerializeField]
	UILabel nameLabel = null;
	[SerializeField]
	UITexture imgTexture = null;

	private string selfName = null;
	private string selfId   = null;

	public string name { get { return selfName; } }   // 章・話名
	public string id   { get { return selfId; } }   // 章・話ID


	#region Utility

	/// <summary>
	/// Outline colours for the main and event button styles.
	/// </summary>
	private static Color storyOutlineColor = new Color32(28,  40, 117, 255);
	private static Color eventOutlineColor = new Color32(106, 6,  17,  255);

	#endregion


	/// <summary>
	/// Init the specified loader and data.
	/// </summary>
	/// <param name="id">storyBook id</param>
	/// <param name="name">storyBook name</param>
	/// <param name="loader">AssetBundleLoader (optional)</param>
	/// <param name="captData">StoryCaption class (optional)</param>
	/// <param name="imgloader">ImageLoader Component (optional)</param>
	public void Init(string id, string name, AssetBundleLoader loader = null, BookData.StoryCaption captData = null,
					 ImageLoader imgloader = null) {
		selfId   = id;
		selfName = name;

		if (nameLabel != null) {
			nameLabel.text = name;
		}
		// An image URL loaded through imgloader takes priority over an asset bundle texture.
		if (imgTexture != null && captData != null) {
			if (imgloader != null && !string.IsNullOrEmpty(captData.imgUrl)) {
				imgloader.LoadTexture(imgTexture, captData.imgUrl, false);
			}
			else if (loader != null && !string.IsNullOrEmpty(captData.assetName)) {
				// same name use different asset in start/end?  so asset name isn't used name directly.
				imgTexture.mainTexture = loader.LoadObject(captData.assetName,
															string.Format("{0}_{1}", captData.qcid, captData.qaid)) as Texture2D;
				imgTexture.MakePixelPerfect();
			}
		}
	}

	/// <summary>
	/// mode change
	/// </summary>
	public void SetMode(StoryBook.MODE mode) {
		// Does nothing unless both the sprite and the label are assigned.
		if (backSprite != null && nameLabel != null) {
			if (mode == StoryBook.MODE.MAINSTORY) {
				backSprite.spriteName = "dictionary_btn_menu_story";
				nameLabel.effectColor = storyOutlineColor;
			}
			else {
				backSprite.spriteName = "dictionary_btn_menu_event";
				nameLabel.effectColor = eventOutlineColor;
			}
		}
	}

	/// <summary>
	/// On tap button.
	/// </summary>
	public void OnTap() {
		if(onClick != null) {
			onClick(this);
		}
	}
}
