/*
 * Sets up the phrase slot buttons and an edit popup that saves text for one slot. Init numbers the
 * buttons by list order, and that number becomes each PlayerPrefs key. Show picks the button to
 * edit. ExecutePhraseRecording then validates the text, saves it, reloads that button and closes
 * the popup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Commons
{
    internal class FixedPhraseView : MonoBehaviour
    {
        [SerializeField]
        EditPopup editPopup;

        [SerializeField]
        List<FixedPhraseSelectButton> btns = new List<FixedPhraseSelectButton>();

        internal void Init(System.Action<string> onTapCallback)
        {
            // The index follows list order, so reordering btns changes which saved phrase each
            // button shows.
            var index = 0;
            foreach (var btn in btns)
            {
                btn.Init(index, onTapCallback);
                ++index;
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnClickEditPhraseButton(GameObject obj)
        {
            // If the clicked object has no button component, the popup closes instead of opening.
            editPopup.Show(obj.GetComponent<FixedPhraseSelectButton>());
        }

        public void OnClickExecutePhraseRecording()
        {
            editPopup.ExecutePhraseRecording();
        }

        public void OnClickCloseEditPopup()
        {
            editPopup.Hide();
        }

        [System.Serializable]
        class EditPopup
        {
            [SerializeField]
            GameObject baseObject;

            [SerializeField]
            UIInputEx input;

            FixedPhraseSelectButton btn;

            /// <summary>
            /// Keeps the button being edited between Show and ExecutePhraseRecording; Hide clears
            /// it.
            /// </summary>
            internal void Show(FixedPhraseSelectButton btn)
            {
                if (btn == null)
                {
                    Hide();
                    return;
                }
                this.btn = btn;
                baseObject.SetActive(true);
                // The placeholder shown by an empty slot is turned back into an empty input field.
                input.value = btn.pattern != Localization.Get("CMN_UNSIGNED_FIXED_PHRASE") ? btn.pattern : string.Empty;
            }

            internal void Hide()
            {
                btn = null;
                baseObject.SetActive(false);
            }

            internal void ExecutePhraseRecording()
            {
                // Text over 12 characters, or text containing an NG word, raises an alert and
                // leaves the popup open.
                if (input.value.Length > 12)
                {
                    Alert.cautionDesc = Localization.Get("GLD_HOME_PATTERN_WITHIN");
                    MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
                    return;
                }

                if(MonoSingleton<DataManager>.instance.FindNGWord(input.value))
                {
                    Alert.cautionDesc = Localization.Get("CMN_CANT_SAY_NG_WORD");
                    MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
                    return;
                }

                if (input.value == null)
                {
                    input.value = string.Empty;
                }

                // Saving empty text clears the slot, which Reload then shows as the placeholder.
                PlayerPrefs.SetString(string.Format(FixedPhraseSelectButton.phraseFormat, btn.index), input.value);

                // Must follow the write, because Reload reads the text back from PlayerPrefs.
                btn.Reload();

                Alert.cautionDesc = Localization.Get("GLD_REGISTERED");
                MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
                // The popup closes only after a successful save.
                Hide();
            }
        }
    }
}
