using UnityEngine;

/// <summary>
/// A character's Spine. Character motions pick the skeleton's variant for the side (INV_) and
/// for the transformed form (TRA_) when it has one.
/// </summary>
public class SpineChara : SpineUtility
{
	/// <summary>Transformed form: motions play their TRA_ versions.</summary>
	[HideInInspector]
	public bool trans;

	/// <summary>True when the skeleton has the motion's variant for inv and tra.</summary>
	public bool Contains(CHRANIM anim, bool inv, bool tra)
	{
		return Contains(CharaAnimAttribute.GetName(anim.ToText(), inv, tra));
	}

	/// <summary>
	/// The variant for the side and form, else the form's unflipped one, else as SpineUtility
	/// picks it.
	/// </summary>
	protected override string GetAnimationName(CHRANIM anim)
	{
		string name = anim.ToText();
		if (Contains(anim, FlipX, trans))
		{
			return CharaAnimAttribute.GetName(name, FlipX, trans);
		}
		if (Contains(anim, false, trans))
		{
			return CharaAnimAttribute.GetName(name, false, trans);
		}
		return base.GetAnimationName(anim);
	}
}
