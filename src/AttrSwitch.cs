/*
 * Flips a selection flag on each click, hiding the serialized mask while selected and showing it
 * when deselected.
 */
using UnityEngine;

public class AttrSwitch : MonoBehaviour {
    [SerializeField]
    private GameObject mask;
    [SerializeField]
    private int attr;

    private bool select;
    public bool Select {
        get {
            return select;
        }
        set {
            // Assigning the current value again skips the SetActive call entirely.
            if (select != value) {
                select = value;
                mask.SetActive(!select);
            }
        }
    }


    private void OnClick()
    {
        Select = !select;
    }
}
