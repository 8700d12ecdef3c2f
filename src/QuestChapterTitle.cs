/*
 * Shows a chapter's number name, title and caption, then plays the default clip. A tap skips to
 * its end, and OnEndAnimation relays completion to onFinished if it is set.
 */
using UnityEngine;

public class QuestChapterTitle : MonoBehaviour {
	public delegate void OnFinishedCallback();
	public OnFinishedCallback onFinished = null;

	[SerializeField] UILabel chapterNoName = null;
	[SerializeField] UILabel chapterName = null;
	[SerializeField] UILabel caption = null;
	[SerializeField] Animation anim = null;

	public void Show( QuestData.ChapterSummary data )
	{
		chapterNoName.text = data.cname;
		chapterName.text = data.title;
		caption.text = data.caption;
		gameObject.SetActive( true );

		anim.Play( anim.clip.name );
	}

	public void OnTap()
	{
		if ( anim.isPlaying ) {
			// Setting time to the clip length jumps to the last frame, so the clip ends instead of
			// playing out.
			anim[ anim.clip.name ].time = anim.GetClip( anim.clip.name ).length;
		}
	}

	public void OnEndAnimation()
	{
		if ( onFinished != null ) {
			onFinished();
		}
	}

}
