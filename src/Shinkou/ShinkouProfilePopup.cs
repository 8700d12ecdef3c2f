using UnityEngine;

namespace Shinkou
{
	/// <summary>
	/// A companion's profile: name, byword and description. onClose runs when it is closed.
	/// </summary>
	public class ShinkouProfilePopup : MonoBehaviour
	{
		public delegate void OnCloseCallback();

		[SerializeField]
		private UILabel nameLabel;
		[SerializeField]
		private UILabel bywordLabel;
		[SerializeField]
		private UILabel infoLabel;

		private OnCloseCallback onClose;

		public void Show(MikoInfo info, OnCloseCallback onClose)
		{
			this.onClose = onClose;
			nameLabel.text = info.name;
			bywordLabel.text = info.byword;
			infoLabel.text = info.info;
			gameObject.SetActive(true);
		}

		public void OnPressClose()
		{
			gameObject.SetActive(false);
			if (onClose != null)
			{
				onClose();
			}
		}
	}
}
