/*
 * Plays a list of tweens from the start once per activation; isPlaying blocks replays until the
 * object is disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConnectSplash : MonoBehaviour
{
    // Settings
    [SerializeField]
    private List<UITweener> tweens = new List<UITweener>();

    // Private
    private bool isPlaying = false;

    /// <summary>
    /// UITweenerのアニメーションを再生する
    /// </summary>
    public void Play()
    {
        if (isPlaying)
            return;

        foreach (var v in tweens)
        {
            // Reset first so that each play starts from the beginning.
            v.ResetToBeginning();
            v.PlayForward();
        }

        isPlaying = true;
    }

    void OnDisable()
    {
        isPlaying = false;
    }
}
