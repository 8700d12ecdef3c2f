/*
 * Shows an awakening sprite chosen from the value and, when the break count is positive, a "+N"
 * label.
 */
using UnityEngine;

public class AwakeMark : MonoBehaviour
{
	[SerializeField] private UISprite awakeMark;
	[SerializeField] private UILabel breakCount;

	/// <summary>覚醒値を設定する
	/// </summary>
	/// <param name="cawake">覚醒値</param>
	public void Init(int cawake, int cbreak = 0)
	{
		awakeMark.spriteName = CommonAtlasSprite.AwakeSpriteName(cawake, CommonAtlasSprite.SCALE.NORMAL);
		// A zero or negative count leaves the label's text and active state untouched.
		if(0 < cbreak)
		{
			breakCount.text = "+" + cbreak.ToString();
			breakCount.gameObject.SetActive(true);
		}
	}
}
