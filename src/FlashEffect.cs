/*
 * Drives a screen-covering alpha tween for fades and flashes. PlayFadeOut raises alpha from 0 to
 * the target and leaves the object active. PlayFadeIn lowers alpha to 0 and then deactivates the
 * object through Stop. PlayFlash sets alpha at once and deactivates after a delay. A duration of
 * zero or less applies the end value and runs the callback immediately.
 */
using UnityEngine;

/// <summary>
/// 画面を光らせたりするエフェクト
/// </summary>
public class FlashEffect : MonoBehaviour
{
    [SerializeField]
    private TweenAlpha tween;

    private System.Action fadeEnd;
    private float alpha;
    private float fade;

    /// <summary>
    /// フェードアウト開始
    /// </summary>
    public void PlayFadeOut(float fade, float alpha = 1, System.Action fadeEnd=null)
    {
        this.fadeEnd = fadeEnd;
        this.alpha = alpha;
        this.fade = fade;

        this.gameObject.SetActive(true);
        if (fade > 0)
        {
            tween.duration = fade;
			tween.from = 0.0f;
			tween.to = alpha;
            // Set replaces any earlier onFinished handler, so only the current fade's completion
            // method runs.
            EventDelegate.Set(tween.onFinished, OnFadeOut);
            tween.ResetToBeginning();
            tween.PlayForward();
        }
        else
        {
            tween.value = alpha;
            OnFadeOut();
        }
    }
    void OnFadeOut()
    {
        if (fadeEnd != null)
        {
            fadeEnd();
        }
    }

    /// <summary>
    /// フェードイン開始
    /// </summary>
    public void PlayFadeIn(float fade, float alpha = 1, System.Action fadeEnd = null)
    {
        this.fadeEnd = fadeEnd;
        this.alpha = alpha;
        this.fade = fade;

        // Unlike PlayFadeOut, this does not activate the object, so it expects the object to be
        // active already.
        if (fade > 0)
        {
            tween.duration = fade;
            tween.from = alpha;
            tween.to = 0.0f;
            EventDelegate.Set(tween.onFinished, OnFadeIn);
            tween.ResetToBeginning();
            tween.PlayForward();
        }
        else
        {
            tween.value = 0.0f;
            OnFadeIn();
        }
    }
    void OnFadeIn()
    {
        if (fadeEnd != null)
        {
            fadeEnd();
        }

        // Stop runs after the callback, clearing fadeEnd and hiding the object.
        Stop();
    }

    /// <summary>
    /// 光る、から、光らなくなるまでを処理します。
    /// </summary>
    public void PlayFlash(float alpha, float duration)
    {
        this.gameObject.SetActive(true);
        tween.value = alpha;
        if (duration > 0)
        {
            // Invoke calls Stop by name after duration seconds.
            Invoke("Stop", duration);
        }
        else
        {
            Stop();
        }
    }
    public void Stop()
    {
        fadeEnd = null;
        this.gameObject.SetActive(false);
    }
}
