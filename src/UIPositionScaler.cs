/*
 * At Start, scales only the local x position by the clamped scale, when scaling is enabled.
 */
using UnityEngine;

/// <summary>
/// 内在スケールも考慮したポジションスケーラー
/// </summary>
public class UIPositionScaler : UIScaler
{
	private void Start()
	{
		if( enableScaler ) {
			Vector3 pos = transform.localPosition;
			transform.localPosition = new Vector3( pos.x * scale, pos.y, pos.z );
		}
	}
}
