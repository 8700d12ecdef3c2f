/*
 * Slides a backlog panel in and out and collects story lines into it. Toggle flips is_show, then
 * Open or Close plays the slide. OnFinished then shows the list or deactivates the panel,
 * depending on is_show, and reports the state to onFinished.
 */
using UnityEngine;

public class StoryLogBoard : MonoBehaviour
{
	public delegate void OnFinishedCallback( bool show );

	public OnFinishedCallback onFinished;

	public TweenPosition tweenPosition;

	public GameObject logList;

	public UIScrollView scrollView;

	public UITable logTable;

	public GameObject logPrefab;

	public bool is_show;
	public bool Toggle()
	{
		is_show = !is_show;
		return is_show;
	}
	public bool isShow()
	{
		return is_show;
	}
	public void Open()
	{
		gameObject.SetActive(true);
		tweenPosition.PlayForward();
	}
	public void Close()
	{
		// The list is hidden before the slide-out starts; OnFinished shows it again only after a
		// slide-in.
		DeactivateLog();
		tweenPosition.PlayReverse();
	}
	public void OnFinished()
	{
		if( is_show == true )
		{
			ActivateLog();
		}
		else
		{
			gameObject.SetActive(false);
		}

		if( onFinished != null )
		{
			onFinished( is_show );
		}
	}

	public void AddLog( string name, string text, string voice, StoryData.BOXTYPE type )
	{
		GameObject logObject = (GameObject)Instantiate( logPrefab );
		StoryTextBoard logItem = logObject.GetComponent<StoryTextBoard>();

		logItem.Log( name, text, voice, type );

		logObject.transform.parent = logTable.transform;
		logObject.transform.localScale = Vector3.one;
		logObject.SetActive( true );

		// Layout is refreshed only while the board is active; otherwise ActivateLog repositions
		// the list when the board next opens.
		if( gameObject.activeSelf == true )
		{
			logTable.Reposition();
			scrollView.ResetPosition();
		}
	}

	void ActivateLog()
	{
		logList.SetActive( true );
		logTable.Reposition();
		scrollView.ResetPosition();
	}

	void DeactivateLog()
	{
		logList.SetActive( false );
	}
}
