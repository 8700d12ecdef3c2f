// Stand-in for NGUI's UILabel (NGUI, outside code): only the members the game's scripts call.
using UnityEngine;

/// <summary>
/// Keeps the label's text and style; unlike NGUI, setters only store values, so nothing is
/// processed or redrawn.
/// </summary>
public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] bool mApplyGradient = false;
	[SerializeField] Color mGradientTop = Color.white;
	[SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Clamp(value, 0, 256); } }
	public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }
	public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
	public bool applyGradient { get { return mApplyGradient; } set { mApplyGradient = value; } }
	public Color gradientTop { get { return mGradientTop; } set { mGradientTop = value; } }
	public Color gradientBottom { get { return mGradientBottom; } set { mGradientBottom = value; } }
}
