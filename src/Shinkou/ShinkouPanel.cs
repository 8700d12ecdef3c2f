using UnityEngine;

namespace Shinkou
{
	/// <summary>
	/// Base panel of the Shinkou scene. Show runs IsReady; a panel that returns false calls
	/// OnShowReady itself once its data has loaded. OnShowReady hides the panel it came from and
	/// activates this one.
	/// </summary>
	public class ShinkouPanel : MonoBehaviour
	{
		public delegate void Callback(ShinkouPanel panel);

		protected IShinkouPanel parent;

		protected Callback onOpen;

		protected ShinkouPanel from;

		public void Init(IShinkouPanel parent)
		{
			gameObject.SetActive(false);
			this.parent = parent;
		}

		public virtual bool IsReady()
		{
			return true;
		}

		public virtual void OnActive()
		{
		}

		public void Show(ShinkouPanel from, Callback callback)
		{
			this.from = from;
			onOpen = callback;
			if (IsReady())
			{
				OnShowReady();
			}
		}

		public void OnShowReady()
		{
			if (from != null && from != this)
			{
				from.gameObject.SetActive(false);
			}
			gameObject.SetActive(true);
			OnActive();
			if (onOpen != null)
			{
				onOpen(this);
			}
		}

		/// <summary>
		/// Switches to the favourite panel.
		/// </summary>
		public void SetFavorite()
		{
			parent.SetFavorite(this);
		}
	}
}
