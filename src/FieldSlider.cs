/*
 * Binds a UI slider to a numeric field of a component through reflection, mapping the slider's
 * 0..1 value onto the field's Range attribute, or onto 0..1 when it has none. SetField must run
 * before OnVlueChange, which writes the value back and sends OnValidate to the component.
 */
using UnityEngine;
using System.Reflection;

public class FieldSlider : MonoBehaviour {
	public	UISlider				slider;
	public	UILabel					titleText;
	public	UILabel					valueText;

	private	Component				comp;
	private	FieldInfo				info;
	private	RangeAttribute			range;

	public void SetField(Component c, FieldInfo i) {
		this.comp = c;
		this.info = i;
		object[] attrs = info.GetCustomAttributes(typeof(RangeAttribute), false);
		this.range = attrs.Length > 0 ? (attrs as RangeAttribute[])[0] : new RangeAttribute(0.0f, 1.0f);
		this.titleText.text = this.info.Name;
		// The field value is read as text and parsed; with range 0..10, a value of 5 puts the
		// slider at 0.5.
		this.slider.value = Mathf.InverseLerp(this.range.min, this.range.max, float.Parse(this.info.GetValue(this.comp).ToString()));
	}

	public void OnVlueChange() {
		if (this.info != null && this.comp != null) {
			float v = Mathf.Lerp(this.range.min, this.range.max, this.slider.value);
			if (this.info.FieldType == typeof(int)) {
				// Int fields are truncated, so slider 0.57 over 0..10 gives 5.7 and stores 5.
				this.info.SetValue(this.comp, (int)v);
				this.valueText.text = ((int)v).ToString();
			} else {
				this.info.SetValue(this.comp, v);
				this.valueText.text = v.ToString();
			}
			this.comp.SendMessage("OnValidate", SendMessageOptions.DontRequireReceiver);
		}
	}
}
