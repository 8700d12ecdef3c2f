/*
 * Shows a rank-up screen: a Spine animation plus labels comparing values before and after the rank
 * change. Callers queue the bundle with AddAssets, then call OnLoadAssets after loading to build
 * the Spine asset and fill the labels, then call Play. A tap after the intro animation completes
 * starts the exit animation. When that exit finishes, the object is hidden and onFinished runs.
 */
using System;
using UnityEngine;
using Spine;
using XUPorterJSON;


public class UserRankup : MonoBehaviour {
    public delegate void OnFinishedCallback();

    /// <summary>
    /// Runs after the "rankup_out" animation completes, once the object has been hidden.
    /// </summary>
    public OnFinishedCallback onFinished;

    [SerializeField]
    SpineUtility spine;
    [SerializeField]
    TweenAlpha uiTween;

    [SerializeField]
    UILabel prevLevel;
    [SerializeField]
    UILabel aftrLevel;
    [SerializeField]
    UILabel prevQuestPt;
    [SerializeField]
    UILabel aftrQuestPt;

    [SerializeField]
    UILabel prevFriendMax;
    [SerializeField]
    UILabel aftrFriendMax;
    [SerializeField]
    UILabel prevCharMax;
    [SerializeField]
    UILabel aftrCharMax;
    [SerializeField]
    UILabel nextExp;

    [Serializable]
    public class Data {
        public RankInfo prev;
        public RankInfo aftr;
        public long nextExp;

        [Serializable]
        public class RankInfo {
            public int level;
            public int questPt;
            public int friendMax;
            public int charMax;
        }

        public Data() {
            prev = new RankInfo();
            aftr = new RankInfo();
        }
    }

    SpineUtility.SpineAsset spineAsset;

    /// <summary>
    /// Set when "rankup_in" completes and cleared by the first accepted tap, so OnClick starts the
    /// exit only once.
    /// </summary>
    bool enableNextTap;
    /// <summary>
    /// Makes Play a one-time call per instance, even after Hide.
    /// </summary>
    bool isPlayed;

    /// <summary>
    /// Queues the bundle that OnLoadAssets reads from the same loader.
    /// </summary>
    public void AddAssets(AssetBundleLoader loader, Data data) {
        loader.Add("common/rankup");
    }

    public void OnLoadAssets(AssetBundleLoader loader, Data data) {
        // Reads the "rankup" Spine data from the "common/rankup" bundle that AddAssets queued.
        var setting = new SpineUtility.SpineAssetDirect("common/rankup", "rankup");

        spineAsset = SpineUtility.Load(setting, loader);

        prevLevel.text = data.prev.level.ToString();
        aftrLevel.text = data.aftr.level.ToString();
        prevQuestPt.text = data.prev.questPt.ToString();
        aftrQuestPt.text = data.aftr.questPt.ToString();

        prevFriendMax.text = data.prev.friendMax.ToString();
        aftrFriendMax.text = data.aftr.friendMax.ToString();
        prevCharMax.text = data.prev.charMax.ToString();
        aftrCharMax.text = data.aftr.charMax.ToString();

        // "{0:#,0}" adds group separators and no decimals; e.g. 1234567 prints as 1,234,567 under
        // a culture that uses commas.
        nextExp.text = string.Format("{0:#,0}", data.nextExp);
    }

    public void Play() {
        if (isPlayed) return;
        isPlayed = true;
        gameObject.SetActive(true);

        spine.Create(spineAsset);
        spine.renderer.sortingLayerName = "Stage";

        // Handlers are attached only to the intro entry; the loop queued after it has none of its
        // own.
        var entry = spine.SetAnimation("rankup_in");
        entry.Event += OnSpineEvent;
        entry.Complete += OnComplete;

        // Once the intro ends, this loop repeats until a tap switches to "rankup_out".
        spine.AddAnimation("rankup_loop", true);

        SoundManager.instance.PlayJingle("19");
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    void OnSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
        // Events are matched by their string form, and any other event is ignored.
        switch (e.ToString()) {
            case "UI_in":
                uiTween.gameObject.SetActive(true);
                uiTween.PlayForward();
                break;

            case "UI_out":
                uiTween.gameObject.SetActive(false);
                break;
        }
    }

    void OnComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
        enableNextTap = true;
    }

    /// <summary>
    /// Attached only to the exit entry, so only the end of "rankup_out" hides the screen.
    /// </summary>
    void OnCompleteFinish(Spine.AnimationState state, int trackIndex, int loopCount) {
        Hide();
        if (onFinished != null) onFinished();
    }


    void OnClick() {
        if (enableNextTap) {
            enableNextTap = false;

            var entry = spine.SetAnimation("rankup_out");
            entry.Event += OnSpineEvent;
            entry.Complete += OnCompleteFinish;

            // Reverses the fade-in while the exit animation plays.
            uiTween.PlayReverse();
        }
    }
}
