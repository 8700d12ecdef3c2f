/*
 * Labels animation enum fields with a clip name. It matches a clip name against an animation by
 * accepting the plain name and its "INV_", "TRA_" and "INV_TRA_" prefixed variants. CHRANIM gets
 * an IsEqual extension that forwards to that check.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class CharaAnimAttribute : TextAttribute {
	public CharaAnimAttribute(string text): base(text) {
	}

	public static string GetName(string name, bool inv) {
		return inv ? "INV_" + name : name;
	}

	public static string GetName(string name, bool inv,bool tra) {
		if (inv) {
			// For example, "Idle" with inv and tra both true gives "INV_TRA_Idle".
			return tra ? "INV_TRA_" +name : "INV_" + name;
		}
		return tra ? "TRA_" + name : name;
	}

	public static bool IsEqualAnim(CHRANIM anim, string name) {
		string animName = anim.ToText ();
		if (name == GetName (animName, false, false)) {
			return true;
		}
		if (name == GetName (animName, true, false)) {
			return true;
		}
		if (name == GetName (animName, false, true)) {
			return true;
		}
		if (name == GetName (animName, true, true)) {
			return true;
		}
		return false;

	}
}


public static class CharaAnimExtention {
	public static bool IsEqual(this CHRANIM anim, string name) {
		return CharaAnimAttribute.IsEqualAnim (anim, name);
	}
}
