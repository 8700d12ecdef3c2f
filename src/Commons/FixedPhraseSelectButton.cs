/*
 * Button for one saved phrase slot, whose text is read from PlayerPrefs under a key built from its
 * index. Reload styles the button as filled or empty and shows a localized placeholder for an
 * empty slot; a tap passes the label text to the callback.
 */
using UnityEngine;

namespace Commons
{
    class FixedPhraseSelectButton : MonoBehaviour
    {
        /// <summary>
        /// e.g. slot 2 reads and writes "UserPatternText_2"; FixedPhraseView saves under the same
        /// key.
        /// </summary>
        internal const string phraseFormat = "UserPatternText_{0}";

        [SerializeField]
        LongTap longTap;

        [SerializeField]
        UISprite buttonSprite;

        [SerializeField]
        UILabel phraseLabel;

        internal int index { get; private set; }

        /// <summary>
        /// For an empty slot this returns the placeholder text, which the edit popup checks for.
        /// </summary>
        internal string pattern { get { return phraseLabel.text; } }

        System.Action<string> onClickBtn;

        public void Init(int index, System.Action<string> onClickBtn)
        {
            this.index = index;
            this.onClickBtn = onClickBtn;
            Reload();
        }

        internal void Reload()
        {
            phraseLabel.text = PlayerPrefs.GetString(string.Format(phraseFormat, index), string.Empty);
            
            var isSlotIn = !string.IsNullOrEmpty(phraseLabel.text);

            buttonSprite.spriteName = string.Format("common_btn_type11_{0}",
                isSlotIn ? "on" : "off"
            );

            phraseLabel.applyGradient = isSlotIn;

            phraseLabel.color = isSlotIn ? Color.white : Color.gray;

            if (!isSlotIn)
            {
                phraseLabel.text = Localization.Get("CMN_UNSIGNED_FIXED_PHRASE");
            }

            // Long tap is enabled only for a filled slot that has a callback.
            longTap.enabled = isSlotIn && onClickBtn != null;
        }

        public void OnClickThis()
        {
            if (onClickBtn != null)
            {
                // For an empty slot this passes the placeholder text.
                onClickBtn(phraseLabel.text);
            }
        }

        void OnEnable()
        {
            transform.localScale = Vector3.one;
        }
    }
}
