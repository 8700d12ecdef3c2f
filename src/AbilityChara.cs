/*
 * Sets up one animated character on a panel, optionally mirrored, plus a sprite mask sharing its
 * stencil number; StartAnimation loops the wait motion at a random speed.
 */
using UnityEngine;

public class AbilityChara : MonoBehaviour
{
	[SerializeField] SpineUtility chara;
	[SerializeField] UI2DSprite mask;
	[SerializeField] UIPanel panel;

	public void Init(AssetBundleLoader loader, int number, long mid, int order, bool flip)
	{
		// Post-increment gives the panel order and the character order+1, e.g. 5 and 6.
		panel.sortingOrder = order++;
		chara.SetAsset("char", mid, "motion");
		chara.Create(loader, string.Empty, SpineUtility.spineShaderame, number);
		chara.sortingOrder = order;
		if (flip)
			chara.transform.localScale = new Vector3(-chara.transform.localScale.x, chara.transform.localScale.y, chara.transform.localScale.z);
		mask.material = new Material(Shader.Find(SpineUtility.spriteMaskShaderame));
		if (mask.material.HasProperty("stencilNumber"))
			mask.material.SetInt("stencilNumber", number);
	}

	public void StartAnimation()
	{
		chara.timeScale = Random.Range(0.8f, 1.2f);
		chara.SetAnimation(CHRANIM.WAIT, true);
	}
}
