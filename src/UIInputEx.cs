using UnityEngine;

/// <summary>
/// The game's text field. Everything its users need (value, characterLimit, onChange, onSubmit) is
/// NGUI's UIInput.
/// </summary>
public class UIInputEx : UIInput {
}
