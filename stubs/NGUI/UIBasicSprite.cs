// Stand-in for NGUI's UIBasicSprite (NGUI, outside code): only the members the game's scripts call.
using UnityEngine;

/// <summary>
/// Keeps the sprite's fill, flip and gradient; unlike NGUI, setters mark nothing changed for a
/// redraw.
/// </summary>
public abstract class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	[SerializeField] protected float mFillAmount = 1f;
	[SerializeField] protected Flip mFlip = Flip.Nothing;
	[SerializeField] protected bool mApplyGradient = false;
	[SerializeField] protected Color mGradientTop = Color.white;
	[SerializeField] protected Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
	public Flip flip { get { return mFlip; } set { mFlip = value; } }
	public bool applyGradient { get { return mApplyGradient; } set { mApplyGradient = value; } }
	public Color gradientTop { get { return mGradientTop; } set { mGradientTop = value; } }
	public Color gradientBottom { get { return mGradientBottom; } set { mGradientBottom = value; } }
}
