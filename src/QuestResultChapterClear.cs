/*
 * Plays the chapter-clear presentation. AddAssets queues the spine bundle and an open sound.
 * OnLoadAssets builds the spine, fills the chapter labels and counts how many serialized unlock
 * rows receive text. Play starts the intro animation. When the intro completes, the loop animation
 * starts and ShowNextOpenInfo reveals one filled row every 0.5 seconds, then calls the finished
 * callback. dataCount and showCounter carry state from loading into the reveal chain, so
 * OnLoadAssets must run before Play.
 */
using System.Collections.Generic;
using UnityEngine;
using SpineData = SpineUtility.SpineAssetDirect;

public class QuestResultChapterClear : MonoBehaviour
{
	public delegate void OnFinishedCallback();

	[SerializeField]
	private SpineUtility chapterClearSpine;
	[SerializeField]
	private UILabel cName;
	[SerializeField]
	private UILabel caption;
	[SerializeField]
	private UILabel title;
	[SerializeField]
	private List<OpenInfo> openInfos = new List<OpenInfo>();
	private OnFinishedCallback onFinished;
	/// <summary>
	/// Number of rows that got text in OnLoadAssets. For example, 3 rows with 2 unlock strings
	/// gives 2.
	/// </summary>
	private int dataCount;
	private int showCounter;
	private AudioClip nextOpenSE;

	[System.Serializable]
	private class OpenInfo
	{
		public GameObject obj;
		public UILabel label;
	}

	public void AddAssets(AssetBundleLoader loader)
	{
		loader.Add("quest/result/chapter_clear");
		loader.Add("se/102");
	}

	public void OnLoadAssets(AssetBundleLoader loader, QuestData.PlayBoss playData, QuestData.PlayClear clearData)
	{
		if (playData.chapterId == 2)
		{
			AppsFlyerEvent.SendGeneralEvent("af_chapter2_clear");
		}

		var spineAssetDirect = new SpineData("quest/result/chapter_clear", "chapterclear");
		this.chapterClearSpine.Create(SpineUtility.Load(spineAssetDirect, loader));

		this.cName.text = playData.chapterCName;
		this.caption.text = playData.chapterCaption;
		this.title.text = playData.chapterTitle;

		for (int i = 0; i < this.openInfos.Count; i++)
		{
			var openInfo = this.openInfos[i];
			// Unlock strings beyond the available rows are dropped. Rows beyond the strings keep
			// their serialized text and are never activated.
			if (i < clearData.openInfos.Count)
			{
				openInfo.label.text = clearData.openInfos[i];
				this.dataCount++;
			}
		}

		this.nextOpenSE = loader.LoadObject("se/102", "102") as AudioClip;
	}

	public void Play(OnFinishedCallback callback)
	{
		this.onFinished = callback;

		this.gameObject.SetActive(true);
		MonoSingleton<SoundManager>.instance.PlaySE("90");
		this.chapterClearSpine.gameObject.SetActive(true);
		var ANIM_IN = this.chapterClearSpine.SetAnimation("chapterclear_in", false);
		ANIM_IN.Complete += this.OnCompleteChapterClearEffect;
	}

	private void OnCompleteChapterClearEffect(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		this.chapterClearSpine.SetAnimation("chapterclear_loop", true);
		this.ShowNextOpenInfo();
	}

	private void ShowNextOpenInfo()
	{
		// With dataCount 0 nothing is shown; the counter becomes 1, which is not below 0, so the
		// callback fires right after the intro.
		if (this.showCounter < this.dataCount)
		{
			this.openInfos[this.showCounter].obj.SetActive(true);
			if (this.nextOpenSE != null)
			{
				MonoSingleton<SoundManager>.instance.PlaySE(this.nextOpenSE);
			}
		}

		this.showCounter++;
		if (this.showCounter < this.dataCount)
		{
			// Invoke looks the method up by name, so renaming ShowNextOpenInfo breaks the chain.
			// With dataCount 2, row 0 appears when the intro ends, row 1 appears 0.5 s later, and
			// the callback follows immediately after row 1.
			this.Invoke("ShowNextOpenInfo", 0.5F);
		}
		else
		{
			if (this.onFinished != null)
			{
				this.onFinished();
			}
		}
	}
}
