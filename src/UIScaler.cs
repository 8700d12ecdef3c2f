/*
 * Derives a UI scale from how much wider the screen's aspect is than the UIRoot's manual size,
 * clamped to between 1 and SCALE_MAX, plus rounded pixel sizes from it; clearing enableScaler
 * forces a scale of 1.
 */
using UnityEngine;

public class UIScaler : MonoBehaviour
{
	public static bool enableScaler = true;

	public static float SCALE_MAX = 1.334375f;

	private UIRoot _root;
	public UIRoot root
	{
		get {
			return _root ?? ( _root = gameObject.GetComponentInParent<UIRoot>() );
		}
	}

	public float scale
	{
		get
		{
			return GetScale( root );
		}
	}

	public int screenWidth
	{
		get
		{
			return GetWidth( root );
		}
	}

	public int screenHeight
	{
		get
		{
			return GetHeight( root );
		}
	}

	public static float GetScale( UIRoot root )
	{
		if( !enableScaler )
			return 1f;

		float scale = GetRawScale( root );
		if( scale < 1f )
			scale = 1f;

		if( scale > SCALE_MAX )
			scale = SCALE_MAX;

		return scale;
	}

	public static float GetRawScale( UIRoot root )
	{
		// Screen aspect divided by design aspect: a 1136x640 screen on a 960x640 root gives
		// 1136*640/640/960 ≈ 1.183.
		return (float)Screen.width * root.manualHeight / Screen.height / root.manualWidth ;
	}

	public static int GetWidth( UIRoot root )
	{
		// Adding 0.5 before the int cast rounds to nearest, e.g. 960 * 1.183 + 0.5 gives 1136.
		return (int)( root.manualWidth * GetScale( root ) + 0.5f );
	}

	public static int GetHeight( UIRoot root )
	{
		return (int)( root.manualHeight * GetScale( root ) + 0.5f );
	}
}
