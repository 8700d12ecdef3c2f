/*
 * A popup that shows a character's unlock condition and a message naming the character. The
 * inherited one-argument Show is marked obsolete as an error, so callers must use the MikoInfo
 * overload, which fills both labels before calling the base Show.
 */
using UnityEngine;

namespace Shinkou
{
    public class ShinkouConditionPopup : ShinkouPopup
    {
        [SerializeField]
        private UILabel messageLabel;
        [SerializeField]
        private UILabel conditionLabel;
        [System.ObsoleteAttribute("cannot use this function.", true)]
        public override void Show(Callback callback)
        {
        }

        public virtual void Show(MikoInfo info, Callback callback)
        {
            conditionLabel.text = info.condition;
            messageLabel.text = Localization.Format("SK_CONDITION_MSG_FORMAT", info.name);
            base.Show(callback);
            gameObject.SetActive(true);
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
