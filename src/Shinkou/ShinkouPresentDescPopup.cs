using UnityEngine;

namespace Shinkou
{
	/// <summary>
	/// Tells how presents are sent while there are none; its detail button opens the detail popup.
	/// </summary>
	public class ShinkouPresentDescPopup : MonoBehaviour
	{
		public delegate void OnTapCallback();

		public OnTapCallback onTapDetail;

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnTapDetail()
		{
			if (onTapDetail != null)
			{
				onTapDetail();
			}
		}
	}
}
