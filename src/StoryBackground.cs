/*
 * Passes NGUI's OnClick on this object to the callback that Story sets in Awake.
 */
using UnityEngine;

public class StoryBackground : MonoBehaviour
{
    public delegate void OnClickCallback();

    public OnClickCallback onClickCallback;

    private void OnClick()
    {
        if(onClickCallback != null) {
            onClickCallback();
        }
    }
}
