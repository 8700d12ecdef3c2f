/*
 * A three-state select button: setting status picks the sprite and collider state, and OnTap hands
 * the current status to the optional callback.
 */
using UnityEngine;

namespace Shinkou
{
	public class SelectBtn : MonoBehaviour
	{
		public enum STATUS
        {
            DISABLED,
            SELECTABLE,
            SELECTED
        }

        public delegate void OnTapCallback(STATUS status);
        public OnTapCallback onTap = null;

        [SerializeField]
        private UISprite sprite;
        [SerializeField]
        private BoxCollider collider;

        /// <summary>
        /// Defaults to DISABLED, but the sprite and collider change only when status is assigned.
        /// </summary>
        private STATUS sts;

        public STATUS status
        {
            get
            {
                return sts;
            }
            set
            {
                sts = value;
                // Only SELECTED turns the collider off; DISABLED and SELECTABLE both keep it on,
                // so taps in either state still reach the callback with that state.
                switch (sts)
                {
                    case STATUS.DISABLED:
                        sprite.spriteName = "select_disable";
                        collider.enabled = true;
                        break;
                    case STATUS.SELECTABLE:
                        sprite.spriteName = "select_off";
                        collider.enabled = true;
                        break;
                    case STATUS.SELECTED:
                        sprite.spriteName = "select_on";
                        collider.enabled = false;
                        break;
                }
            }
        }

        public void OnTap()
        {
            if(onTap != null)
            {
                // The status is passed so the receiver can tell which state was tapped.
                onTap(status);
            }
        }
    }
}
