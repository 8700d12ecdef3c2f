using UnityEngine;

namespace Shinkou
{
	/// <summary>
	/// Explains the presents in detail.
	/// </summary>
	public class ShinkouPresentDetailPopup : MonoBehaviour
	{
		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void OnPressClose()
		{
			gameObject.SetActive(false);
		}
	}
}
