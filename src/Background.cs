/*
 * Shows or hides the background object. Show loads the atlas prefab named by the id from
 * Textures/Bg and uses the sprite of the same name. It falls back to the atlas and sprite named
 * 200 when that load yields no atlas, or when no id is given and no atlas is set yet.
 */
using UnityEngine;

public class Background : MonoBehaviour {

	/// <summary>
	/// バックグラウンド表示
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void Show(BackGrouundID id = BackGrouundID.None){
		gameObject.SetActive (true);
		UISprite sprite = GetComponent<UISprite> ();
		if (BackGrouundID.None != id) {
			// Clearing first makes a failed load show up as a null atlas below, instead of keeping
			// the previous one.
			sprite.atlas = null;
			GameObject prefab = Resources.Load("Textures/Bg/" + (int)id) as GameObject;
			if(prefab != null)
				sprite.atlas = prefab.GetComponent<UIAtlas>();
			
			if(null == sprite.atlas){
				prefab = Resources.Load("Textures/Bg/" + 200) as GameObject;
				sprite.atlas = prefab.GetComponent<UIAtlas>();
				sprite.spriteName = 200.ToString();
			}else{
				sprite.spriteName = ((int)id).ToString();
			}
		}else if(null == sprite.atlas){
			GameObject prefab = Resources.Load("Textures/Bg/" + 200) as GameObject;
			sprite.atlas = prefab.GetComponent<UIAtlas>();  
			sprite.spriteName = 200.ToString();
		}
	}

	/// <summary>
	/// バックグラウンド非表示
	/// </summary>
	public void Hide(){
		gameObject.SetActive (false);
	}

}
