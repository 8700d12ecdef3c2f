/*
 * Recolors the UILabel on this GameObject whenever the assigned toggle changes, copying the tint
 * and both gradient colors from the on or off setting.
 */
using UnityEngine;

public class SwitchLabelColor : MonoBehaviour {

	[System.Serializable]
	private class ColorSetting
	{
		public Color colorTint = Color.white;
		public Color gradientTop = Color.white;
		public Color gradientBottom = Color.white;
	}
	
	[SerializeField]
	private UIToggle toggle;
	
	[SerializeField]
	private ColorSetting on;
	
	[SerializeField]
	private ColorSetting off;

	UILabel label;

	void Awake()
	{
		label = this.GetComponent<UILabel>();
		// The label is fetched before the handler is registered, so the handler never runs with it
		// unset.
		EventDelegate.Add(toggle.onChange, OnChangeValue);
	}

	void OnChangeValue()
	{
		ColorSetting  color = toggle.value ? on : off; 
		label.color = color.colorTint;
		label.gradientTop = color.gradientTop;
		label.gradientBottom = color.gradientBottom;
	}
}
