/*
 * Shows one numbered button at a command's position with a scale tween and reports a click to its
 * callback half a second later. isShow stays false until OnFinished is called, so clicks before
 * then are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryButton : MonoBehaviour
{
    public delegate void OnClickCallback();

    [SerializeField]
    private List<GameObject> buttons = new List<GameObject>();

    public OnClickCallback onClickCallback;

    private bool isShow;

    public void Show(int id, StoryData.Command cmd)
    {
        foreach(GameObject o in buttons) {
            o.SetActive(false);
        }

        // id is 1-based: 2 shows buttons[1]. An out-of-range id hides every button and leaves the
        // object otherwise untouched.
        if (id < 1 || buttons.Count < id)
            return;

        buttons[id - 1].SetActive(true);

        isShow = false;
        gameObject.SetActive(true);
        transform.localPosition = new Vector3(cmd.pos.x, cmd.pos.y, 0);

        TweenScale tweenScaleCmp = GetComponent<TweenScale>();
        tweenScaleCmp.ResetToBeginning();
        tweenScaleCmp.PlayForward();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        isShow = false;
    }

    public void OnFinished()
    {
        if (isShow == false)
        {
            isShow = true;
        }
    }

    public void OnClick()
    {
        if(isShow) {
            Invoke("DelayOnClick", 0.5f);
        }
    }

    public void DelayOnClick()
    {
        if(onClickCallback != null) {
            onClickCallback();
        }
    }
}
