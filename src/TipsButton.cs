/*
 * Opens the Tips scene for the configured content when the LongTap on this GameObject is tapped; a
 * content of NONE opens nothing.
 */
using UnityEngine;
using Commons;

public class TipsButton : MonoBehaviour {
	[SerializeField]
	private Tips.CONTENT tipsContent;
	
	void Awake()
	{
		LongTap button = this.gameObject.GetComponent<LongTap>();		
		if(button != null){
			EventDelegate.Add(button.onTap, this.OnTap);
		}
	}

	public void OnTap(){
		if(tipsContent != Tips.CONTENT.NONE){
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips, new Tips.BootParam(tipsContent, null, false));
		}
	}
}
