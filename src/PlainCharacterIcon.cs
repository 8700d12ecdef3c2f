using UnityEngine;

/// <summary>
/// A character icon that only shows a character (party members, effect and ranking rows); a tap
/// opens the detail when detail is TAP, as on CharacterIconBase.
/// </summary>
public class PlainCharacterIcon : CharacterIconBase {

	public bool enableCollider {
		get { return enbableCollider; }
		set { enbableCollider = value; }
	}
}
