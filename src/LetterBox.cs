/*
 * Fits the side bars to the screen. With the scaler on, the bars appear only when the left bar's x
 * offset scaled by the raw scale is wider than when scaled by the normal scale. Each bar is then
 * moved to its scaled position and sized to fill the gap. For example, x -600 with raw scale 1.2
 * and scale 1.0 gives 720 > 600, so the width is 120.
 */
using System.Collections.Generic;
using UnityEngine;

public class LetterBox : MonoBehaviour
{
	[SerializeField]
	private UISprite left;

	[SerializeField]
	private UISprite right;

	[SerializeField]
	private List<UITexture> textures = new List<UITexture>();

	private void Start()
	{
		if (UIScaler.enableScaler)
		{
			UIRoot componentInParent = GetComponentInParent<UIRoot>();
			float scale = UIScaler.GetScale(componentInParent);
			float rawScale = UIScaler.GetRawScale(componentInParent);
			Vector3 localPosition = left.transform.localPosition;
			Vector3 localPosition2 = right.transform.localPosition;
			if ((int)Mathf.Abs(localPosition.x * rawScale) > (int)Mathf.Abs(localPosition.x * scale))
			{
				left.gameObject.SetActive(true);
				right.gameObject.SetActive(true);
				left.transform.localPosition = new Vector3(localPosition.x * scale, localPosition.y, localPosition.z);
				right.transform.localPosition = new Vector3(localPosition2.x * scale, localPosition2.y, localPosition2.z);
				// Adding 0.5 before the int cast rounds to the nearest whole number.
				left.width = (int)(Mathf.Abs(localPosition.x * rawScale) - Mathf.Abs(localPosition.x * scale) + 0.5f);
				right.width = (int)(Mathf.Abs(localPosition2.x * rawScale) - Mathf.Abs(localPosition2.x * scale) + 0.5f);
			}
		}
		else
		{
			// Without the scaler, both bars and every texture are shown as they are placed.
			left.gameObject.SetActive(true);
			right.gameObject.SetActive(true);
			foreach (UITexture texture in textures)
			{
				texture.gameObject.SetActive(true);
			}
		}
	}
}
