/*
 * Sets up one character slot of the experience result: Init loads and creates the character's
 * Spine model from the loader and marks maxed characters, and SetAnimation later starts its
 * looping idle animation.
 */
using UnityEngine;

//===============================================================================================
/** 経験値-キャラ情報
*/
//===============================================================================================
public class ColosseumResultExpCharInfo : MonoBehaviour
{
	[SerializeField] private SpineUtility	charSpine		= null;	//< キャラ
	[SerializeField] private AwakeMark		awakeMark		= null;	//< 目覚めマーク
	[SerializeField] private AttrMark		attrMark		= null;	//< 属性マーク
	[SerializeField] private UILabel		nameLabel		= null;	//< 名前
	[SerializeField] private UILabel		lvLabel			= null;	//< レベル
	[SerializeField] private UILabel		maxLvLabel		= null;	//< レベル最大
	[SerializeField] private UISlider		gaugeSlider		= null;	//< ゲージスライダー
	[SerializeField] private UISprite		gaugeSprite		= null;	//< ゲージスプライト
	[SerializeField] private UILabel		plusValue		= null;	//< プラス値


	//-----------------------------------------------------------------------------------------
	/** 初期化
	*/
	public void Init(AssetBundleLoader loader, ColosseumData.CharExpInfo data)
	{
		this.charSpine.SetAsset("char", data.mid, "motion");
		this.charSpine.LoadAsset(loader);
		this.charSpine.Create();
		// Each character gets a speed between 0.9 and 1.1, so several slots on screen do not
		// animate in step.
		this.charSpine.timeScale = Random.RandomRange(0.9f, 1.1f);

		// A maxed character gets the alternate gauge sprite and a visible "MAX" label in place of
		// a plus value.
		if (data.fmax) {
			this.gaugeSprite.spriteName = "common_gauge_03_h40";
			this.plusValue.text = "MAX";
			this.plusValue.gameObject.SetActive(true);
		}
	}
	//-----------------------------------------------------------------------------------------
	/** アニメーション再生開始
	*/
	public void SetAnimation()
	{
		// Loops the idle animation; Init must have created the model first.
		this.charSpine.SetAnimation(CHRANIM.IDLE, true);
	}
}//class
