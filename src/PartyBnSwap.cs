/*
 * A dialog for choosing two parties to swap. Show clears the selection and every mark and opens
 * the window. Each OnSelect marks the tapped index and unmarks the rest. A second tap on a
 * different index closes the window and reports both indices through the callback.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 部隊入替ウィンドウ
/// </summary>
public class PartyBnSwap : MonoBehaviour
{
    /// <summary>
    /// prev is the first pick and next the second; both index selectMark.
    /// </summary>
    public delegate void Callback(int prev,int next);

    #region Serialize

    [SerializeField]
    List<GameObject> selectMark = new List<GameObject>();

    #endregion

    // 決定時に呼び出すコールバック
    Callback onFinished = null;
    // 現在選択中の編成
    int currentSelect = -1;

    public void Show(Callback callback)
    {
        // Resetting to -1 means the next tap is treated as a first pick.
        currentSelect = -1;
        onFinished = callback;
        foreach (GameObject d in selectMark)
        {
            d.SetActive(false);
        }
        gameObject.SetActive(true);
    }

    public void OnSelect(GameObject go)
    {
        // Select objects are named by their index; an index outside selectMark is ignored.
        var index = int.Parse(go.name);

        var next = -1;
        if (0 <= index && selectMark.Count > index)
        {
            // 矢印
            for (int i = 0; i < selectMark.Count; i++)
            {
                // Tapping an already-marked index unmarks it, and any other tap marks only that
                // index; next is set only when the tapped mark ends up on.
                if (selectMark[i].activeSelf && i == index)
                {
                    selectMark[i].SetActive(false);
                }
                else
                {
                    selectMark[i].SetActive(i == index);
                }
                if (selectMark[i].activeSelf && i == index)
                {
                    next = index;
                }
            }

            // 入れ替え処理
            if (currentSelect >= 0 && next >= 0)
            {
                // Example: tapping 0 then 2 closes the window and calls onFinished(0, 2). The two
                // indices never match, because a repeated tap clears the mark instead.
                gameObject.SetActive(false);
                if (onFinished != null)
                {
                    onFinished(currentSelect, next);
                }
            }
            else
            {
                // A first pick stores its index; tapping that same index again sets next to -1, so
                // currentSelect returns to -1.
                currentSelect = next;
            }
        }
    }
}
