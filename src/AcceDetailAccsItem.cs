/*
 * Draws one row of the awake material list. Setting mid looks up the equipment master and fills
 * the icon and a "byword name" label, and PressButton passes the stored mid to onPressButton.
 */
using UnityEngine;

public class AcceDetailAccsItem : MonoBehaviour {
	public delegate void OnPressButton(long mid);

	[SerializeField]
	AccessoryIconBase		icon;
	[SerializeField]
	UILabel					nameLabel;

	public OnPressButton				onPressButton;
	/// <summary>
	/// Must be assigned before mid, because the mid setter passes it to icon.Init.
	/// </summary>
	public AccessoryIconAsset			asset;

	private long				_mid;
	public long mid {
		set {
			_mid = value;
			var m = MonoSingleton<DataManager>.instance.GetEquipment(value);
			if (m != null) {
				var data	= new AccessoryIconBase.Data();
				data.mid	= m.id;
				data.awake	= 0;
				data.rare	= m.rare;
				icon.Init(data, asset);
				nameLabel.text = string.Format("{0} {1}", m.byword, m.name);
			}
			else {
				// An unknown mid clears the icon and the label, but _mid is still stored, so a
				// press reports that mid.
				icon.Init(null, asset, null);
				nameLabel.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// ボタンタッチ
	/// </summary>
	public void PressButton() {
		if (onPressButton != null) {
			onPressButton(_mid);
		}
	}
}
