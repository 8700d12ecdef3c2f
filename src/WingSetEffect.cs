/*
 * On start, shows one of two wing objects according to the material type and hides the other;
 * either reference may be left unset.
 */
using UnityEngine;

/// <summary>
/// 白銀の翼の形選択
/// </summary>
public class WingSetEffect : MonoBehaviour {

	public GameObject _characterWingObj;
	public GameObject _accessoryWingObj;
	public WakeUpMixedEffect.MaterialType materialType;

	/// <summary>
	/// 翼の形選択
	/// </summary>
	void Start () {
		switch (materialType) {
		case WakeUpMixedEffect.MaterialType.Character:
			if (_characterWingObj != null)
			{
				_characterWingObj.SetActive(true);
			}
			if (_accessoryWingObj != null)
			{
				_accessoryWingObj.SetActive(false);
			}
			break;
		case WakeUpMixedEffect.MaterialType.Accessory:
			if (_accessoryWingObj != null)
			{
				_accessoryWingObj.SetActive(true);
			}
			if (_characterWingObj != null)
			{
				_characterWingObj.SetActive(false);
			}
			break;
		// Any other material type leaves both wing objects in their current active state.
		default:
			break;
		}
	}
}
