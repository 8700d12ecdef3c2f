using UnityEngine;

namespace Shinkou
{
	/// <summary>
	/// One heart of the top screen, standing for one mission of the companion; tapping it opens
	/// the mission.
	/// </summary>
	public class ShinkouHeart : MonoBehaviour
	{
		public delegate void OnTapCallback(ShinkouHeart heart);

		public OnTapCallback onTap;

		[SerializeField]
		private UISprite sprite;
		[SerializeField]
		private GameObject glowObject;
		[SerializeField]
		private GameObject selectedObject;
		[SerializeField]
		private BoxCollider collider;

		private MissionInfo _info;

		/// <summary>
		/// Hides MonoBehaviour.enabled: a disabled heart is drawn off and takes no taps.
		/// </summary>
		public new bool enabled
		{
			get
			{
				return collider.enabled;
			}
			set
			{
				sprite.spriteName = value ? "sinkou_heart_on" : "sinkou_heart_off";
				collider.enabled = value;
			}
		}

		public bool glow
		{
			set
			{
				glowObject.SetActive(value);
			}
		}

		public bool selected
		{
			set
			{
				selectedObject.SetActive(value);
			}
		}

		/// <summary>
		/// The heart's mission; a heart glows while its mission is not yet taken (get_flg 0).
		/// </summary>
		public MissionInfo info
		{
			get
			{
				return _info;
			}
			set
			{
				_info = value;
				glow = (_info != null && _info.get_flg == 0);
			}
		}

		public void OnTap()
		{
			if (onTap != null)
			{
				onTap(this);
			}
		}
	}
}
