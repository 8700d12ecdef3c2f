/*
 * A profile button whose enabled property switches its sprite, label colour and collider together,
 * and whose OnTap forwards to an optional callback.
 */
using UnityEngine;

namespace Shinkou
{
    public class ProfileBtn : MonoBehaviour
    {
        public delegate void OnTapCallback();

        public OnTapCallback onTap = null;

        [SerializeField]
        private UISprite sprite;
        [SerializeField]
        private UISprite mask;
        [SerializeField]
        private UILabel label;
        [SerializeField]
        private BoxCollider collider;


        /// <summary>
        /// The getter reads the collider. True gives the on sprite, white text and a tappable
        /// collider; false gives the off sprite, black text and no collider.
        /// </summary>
        public bool enabled
        {
            set
            {
                if (value)
                {
                    sprite.spriteName = "sinkou_btn_profile_on";
                    label.color = Color.white;
                }
                else
                {
                    sprite.spriteName = "sinkou_btn_profile_off";
                    label.color = Color.black;
                }
                collider.enabled = value;
            }
            get
            {
                return collider.enabled;
            }
        }

        public void OnTap()
        {
            // A null onTap makes a tap do nothing.
            if (onTap != null)
            {
                onTap();
            }
        }

    }
}
