/*
 * A confirmation popup for switching from one character to another. Show clears the loader, queues
 * icon assets for whichever characters are given and starts loading. OnLoadAsset then fills the
 * icons and the message and calls the base Show with the stored callback. A null side leaves its
 * icon untouched and shows -- as its name.
 */
using UnityEngine;

namespace Shinkou
{
    public class ShinkouConfirmPopup : ShinkouPopup
    {
        [SerializeField]
        private AssetBundleLoader loader;
        [SerializeField]
        private UILabel messageLabel;
        [SerializeField]
        private CharacterIconBase fromIcon;
        [SerializeField]
        private CharacterIconBase toIconIcon;


        private Callback callback;

        /// <summary>
        /// Created on the first Show and reused afterwards, bound to the serialized loader.
        /// </summary>
        private CharacterIconAsset iconAsset;
        private MikoInfo fromInfo;
        private MikoInfo toInfo;

        [System.ObsoleteAttribute("cannot use this function.", true)]
        public override void Show(Callback callback)
        {
        }

        public virtual void Show(MikoInfo from, MikoInfo to, Callback callback)
        {
            this.callback = callback;

            this.fromInfo = from;
            this.toInfo = to;

            loader.Clear();
            if (iconAsset == null)
            {
                iconAsset = new CharacterIconAsset(loader);
            }
            if (fromInfo != null)
            {
                iconAsset.AddLoadMasterId(fromInfo.mid);
            }
            if(toInfo != null)
            {
                iconAsset.AddLoadMasterId(toInfo.mid);
            }
            // Set replaces any earlier onLoad handler, so repeated Show calls do not stack
            // OnLoadAsset.
            EventDelegate.Set(loader.onLoad, OnLoadAsset);
            loader.Load(true);
        }
        public void OnLoadAsset()
        {
            string nameFrom = "--";
            string nameTo = "--";
            if (fromInfo != null)
            {
                fromIcon.Init(fromInfo, iconAsset);
                nameFrom = fromInfo.name;
            }
            if (toInfo != null)
            {
                toIconIcon.Init(toInfo, iconAsset);
                nameTo = toInfo.name;
            }

            messageLabel.text = Localization.Format("SK_NAVI_MSG_FORMAT", nameFrom, nameTo);
            base.Show(this.callback);
        }
    }
}
