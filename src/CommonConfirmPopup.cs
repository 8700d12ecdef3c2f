/*
 * Yes/no confirmation popup that is shown and hidden by toggling its GameObject. Each button's
 * callback returns whether the popup should close, so a false result keeps it open; with no
 * callback set, the popup closes.
 */
using UnityEngine;

public class CommonConfirmPopup : MonoBehaviour
{
    public delegate bool OnClickResult();

    public OnClickResult onClickYes;
    public OnClickResult onClickNo;

    public UILabel message;

    /// <summary>
    /// A null or empty message keeps the label's previous text.
    /// </summary>
    public void Show(string msg=null)
    {
        if (!string.IsNullOrEmpty(msg))
        {
            message.text = msg;
        }

        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void OnClickCancel()
    {
        Hide();
    }

    public void OnClickYes()
    {
        bool result = true;
        if (onClickYes != null)
        {
            result = onClickYes();
        }

        if (result)
        {
            Hide();
        }
    }

    public void OnClickNo()
    {
        bool result = true;
        if (onClickNo != null)
        {
            result = onClickNo();
        }

        if (result)
        {
            Hide();
        }
    }
}
