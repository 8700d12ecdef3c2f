using UnityEngine;

/// <summary>
/// One capsule on the ability revolver: the skill's type, rarity and name, or the empty-slot art.
/// The revolver moves it round (angle, pos, scale, end, stop) and orders it (depth).
/// </summary>
public class SlotItem : MonoBehaviour
{
	public UIPanel panel;
	public UISprite capsule;
	public UISprite noability;
	public UISprite type;
	public UISprite rare;
	public new UILabel name;
	public UISprite deco;
	public UISprite fix;
	public UITweener tween;         // 当選時の演出

	[HideInInspector] public float angle;
	[HideInInspector] public float end;
	[HideInInspector] public float pos;
	[HideInInspector] public float scale;
	[HideInInspector] public bool stop;

	/// <summary>
	/// Tint of the capsule.
	/// </summary>
	public Color color
	{
		get { return capsule.color; }
		set { capsule.color = value; }
	}

	/// <summary>
	/// Drawing order among the capsules; higher is in front.
	/// </summary>
	public int depth
	{
		get { return panel.depth; }
		set { panel.depth = value; }
	}
}
