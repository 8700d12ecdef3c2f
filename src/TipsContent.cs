/*
 * Shows one tips page: Init loads the page image from an asset bundle, places and names the
 * button, and picks which of the two buttons appears, while OnTapButton passes the stored page
 * data to onTap.
 */
using UnityEngine;
using Commons;
using System;

public class TipsContent : MonoBehaviour {

	
	[SerializeField]
	private UITexture texture = null;
	[SerializeField]
	private LongTap button = null;
	[SerializeField]
	private UILabel buttonLabel = null;
	[SerializeField]
	private LongTap bigButton = null;
	[SerializeField]
	private UILabel bigButtonLabel = null;

	
	public delegate void OnTapCallback(Tips.PageData data);
	public OnTapCallback onTap = null;
	private Tips.PageData data = null;
	public void Init(AssetBundleLoader loader, string asset, Tips.PageData data){
		this.data = data;
		// The image entry is named after the page index, so index 3 loads "3.png" from asset.
		texture.mainTexture = loader.LoadObject(asset, string.Format("{0}.png",data.index)) as Texture2D;
		//位置設定
		Vector3 pos = button.gameObject.transform.localPosition;
		pos.x = data.btnX;
		pos.y = data.btnY;
		button.gameObject.transform.localPosition = pos;
		//ボタン名称設定
		buttonLabel.text = bigButtonLabel.text = data.btnName;
		//ボタンの表示非表示
		if(data.btnType != Tips.BTNTYPE.NONE){
			// Only NOAWAKE_ALERT shows the big button; every other type except NONE shows the
			// normal, repositioned button.
			bool is_big_button = Array.IndexOf(new Tips.BTNTYPE[]{ Tips.BTNTYPE.NOAWAKE_ALERT }, data.btnType) != -1;
			button.gameObject.SetActive(!is_big_button);
			bigButton.gameObject.SetActive(is_big_button);
		}else{
			button.gameObject.SetActive(false);
			bigButton.gameObject.SetActive(false);
		}
	}

	public void OnTapButton(){
		if(onTap != null){
			onTap(data);
		}
	}

}
