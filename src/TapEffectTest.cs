/*
 * While enabled, receives unhandled clicks and spawns a tap effect prefab at the touch point,
 * optionally destroying it after a set time.
 */
using UnityEngine;

public class TapEffectTest : MonoBehaviour 
{
	public GameObject _tapEffectPrefab;
	public float _durationSeconds;

	void OnEnable()
	{
		UICamera.fallThrough = gameObject;
	}

	void OnDisable()
	{
		UICamera.fallThrough = null;
	}

	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}

	void OnClick()
	{
		Debug.Log("!!!" + UICamera.currentTouch.pos.x + "  " + UICamera.currentTouch.pos.y);
		Debug.Log("!!!" + Screen.width + "  " + Screen.height);

		if(_tapEffectPrefab != null){
			// Factor maps screen pixels to local units; at 568 px height it is 2, so a touch at
			// (160, 284) lands at (0, 0).
			float bgSizeY = 1136 / (float)Screen.height;
			GameObject effect = GameObject.Instantiate(_tapEffectPrefab) as GameObject;
			effect.transform.parent = transform.parent;
			effect.transform.localScale = Vector3.one;
			effect.transform.localPosition = new Vector3(
				UICamera.currentTouch.pos.x * bgSizeY - 320f,
				UICamera.currentTouch.pos.y * bgSizeY - 568f,
				0.0f );
			if(0 < _durationSeconds){ 
				Destroy(effect, _durationSeconds);
			}
		}
	}
}
