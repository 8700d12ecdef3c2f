/*
 * Plays a stamp animation: a near-instant fade in, then a shrink from twenty times size down to
 * normal. Init disables both tweens and shows the sprite only if the stage was already cleared.
 * StartTween stores the callback and starts the fade. OnFinishedTweenAlpha then starts the shrink
 * and calls the callback right away, so the callback fires as the shrink begins rather than when
 * it ends.
 */
using UnityEngine;

public class QuestResultStampTween : MonoBehaviour
{
    public delegate void OnFinishedCallback();

    public OnFinishedCallback                 onFinished;

    [SerializeField] private TweenAlpha     alpha;
    [SerializeField] private TweenScale     scale;
    [SerializeField] private UISprite         sprite;

    public void Init(bool isAlreadyCleared)
    {
        this.alpha.enabled = false;
        this.scale.enabled = false;

        this.sprite.gameObject.SetActive(isAlreadyCleared);
    }

    public void StartTween(bool isFirstStampTween, OnFinishedCallback callback = null)
    {
        this.onFinished = callback;

        this.sprite.gameObject.SetActive(true);

        this.alpha.enabled = true;
        // The delay is assigned only here, so a first stamp keeps whatever delay the component
        // already holds.
        if (isFirstStampTween == false)
        {
            this.alpha.delay = 0.2f;
        }
        this.alpha.duration = 0.01f;
        this.alpha.from = 0.0f;
        this.alpha.to = 1.0f;
        // Rewinding before playing lets the same tween replay when StartTween is called more than
        // once.
        this.alpha.ResetToBeginning();
        this.alpha.PlayForward();
    }

    /// <summary>
  /// スタンプtweenの後
  /// </summary>
  public void OnFinishedTweenAlpha()
    {
        this.scale.enabled = true;
        this.scale.duration = 0.5f;
        this.scale.from = new Vector3(20f, 20f);
        this.scale.to = Vector3.one;
        this.scale.ResetToBeginning();
        this.scale.PlayForward();

        if (this.onFinished != null) this.onFinished();
    }
}
