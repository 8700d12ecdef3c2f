using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Quest chapter selector.
/// </summary>
public class QuestChapterSelector : MonoBehaviour {
	public delegate void OnClickCallback(QuestData.ChapterSummary data);
	public OnClickCallback onClick = null;

	public delegate void OnFinishedCallback();
	public OnFinishedCallback onFinishedAnimation = null;

	/// <summary>
	/// Gets or sets the chapter info prefab.
	/// </summary>
	/// <value>The chapter info prefab.</value>
	public GameObject chapterInfoPrefab = null;

	/// <summary>
	/// Gets or sets the default position.
	/// </summary>
	/// <value>The default position.</value>
	public UIDefaultScrollPosition defaultPosition = null;

	/// <summary>
	/// Gets or sets the center on child.
	/// </summary>
	/// <value>The center on child.</value>
	public UICenterOnChild centerOnChild = null;

	/// <summary>
	/// Gets or sets the toggle prefab.
	/// </summary>
	/// <value>The toggle prefab.</value>
	public GameObject togglePrefab = null;

	/// <summary>
	/// Gets or sets the toggle parent.
	/// </summary>
	/// <value>The toggle parent.</value>
	public UITable toggleParent = null;

	public ArrowButton leftArrow = null, rightArrow = null;

	public UISprite typeMark = null;

	public List<EventDelegate> onSelect = new List<EventDelegate>();

	QuestChapterInfo currentChapter = null;
	List<UIToggle> chapterToggles = new List<UIToggle>();
	List<QuestChapterInfo> items = new List<QuestChapterInfo>();

	void Awake()
	{
		// Hooked in Awake so centering events are caught from the first CenterOn onward.
		centerOnChild.onCenter = OnCenter;
		centerOnChild.onFinished = OnFinished;
	}

	/// <summary>
	/// Init the specified chapters and chapterId.
	/// </summary>
	/// <returns>The init.</returns>
	/// <param name="chapters">Chapters.</param>
	/// <param name="chapterId">Chapter identifier.</param>
	public void Init( List<QuestData.ChapterSummary> chapters, int chapterId )
	{
		QuestChapterInfo chapter = null;

		foreach ( QuestData.ChapterSummary data in chapters )
		{
			QuestChapterInfo item = CreateItem( data );

			// If chapterId matches none, the default position and current chapter stay unset and
			// the arrow and next/previous buttons do nothing until a chapter is centered.
			if ( data.id == chapterId ) {
				chapter = item;
			}

			CreateToggle( item.index );
		}

		if ( chapter != null ) {
			defaultPosition.position = chapter.index;
			currentChapter = chapter;
		}

		// Toggles whose index has no chapter item lose their collider so they cannot be tapped.
		for ( int i = 0; i < chapterToggles.Count; i++ )
		{
			if ( items.Count <= i ) {
				chapterToggles[i].gameObject.GetComponent<BoxCollider>().enabled = false;
			}
		}
		
		toggleParent.Reposition();
	}

	/// <summary>
	/// Show the specified chapter.
	/// </summary>
	/// <returns>The show.</returns>
	/// <param name="data">Data.</param>
	public void Show( QuestData.ChapterSummary data )
	{
		gameObject.SetActive( true );

		if ( data != null ) {
			foreach ( QuestChapterInfo e in items ) {
				// Compares ids, so a summary object other than the one passed to Init still finds
				// its card.
				if ( data.id == e.data.id ) {
					currentChapter = e;
					centerOnChild.CenterOn(e.gameObject.transform);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Hide this instance.
	/// </summary>
	/// <returns>The hide.</returns>
	public void Hide()
	{
		gameObject.SetActive( false );
	}
	
	public bool IsShow(QuestData.ChapterSummary chapter)
	{
		if ( gameObject.activeSelf == false ) {
			return false;
		}
		
		// Assumes chapter is non-null once a chapter is current.
		if ( currentChapter == null || currentChapter.data.id != chapter.id ) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Creates the item.
	/// </summary>
	/// <returns>The item.</returns>
	/// <param name="data">Data.</param>
	QuestChapterInfo CreateItem(QuestData.ChapterSummary data)
	{
		GameObject obj = Instantiate( chapterInfoPrefab ) as GameObject;
		obj.transform.parent = centerOnChild.gameObject.transform;
		obj.transform.localScale = Vector3.one;

		QuestChapterInfo info = obj.GetComponent<QuestChapterInfo>();
		info.data = data;
		// The index equals the card's position in items, which the toggles, arrows and
		// next/previous buttons rely on.
		info.index = items.Count;
		info.onClick = OnClickChapter;
		items.Add( info );

		obj.SetActive( true );

		return info;
	}

	/// <summary>
	/// Gets the selected.
	/// </summary>
	/// <returns>The selected.</returns>
	public QuestData.ChapterSummary GetSelected()
	{
		QuestData.ChapterSummary ret = null;
		if ( currentChapter != null ) {
			ret = currentChapter.data;
		}
		return ret;
	}

	/// <summary>
	/// Raises the click next button event.
	/// </summary>
	public void OnClickNextButton()
	{
		if ( currentChapter != null ) {
			int index = currentChapter.index + 1;
			if ( index < items.Count ) {
				centerOnChild.CenterOn( items[index].gameObject.transform );
			}
		}
	}

	/// <summary>
	/// Raises the click previous button event.
	/// </summary>
	public void OnClickPrevButton()
	{
		if ( currentChapter != null ) {
			int index = currentChapter.index - 1;
			if ( 0 <= index ) {
				centerOnChild.CenterOn( items[index].gameObject.transform );
			}
		}
	}

	/// <summary>
	/// Creates the toggle.
	/// </summary>
	/// <returns>The toggle.</returns>
	/// <param name="index">Index.</param>
	void CreateToggle(int index)
	{
		GameObject obj = Instantiate( togglePrefab ) as GameObject;
		obj.transform.parent = toggleParent.gameObject.transform;
		obj.transform.localScale = Vector3.one;
		// The name holds the index so OnClickChapterToggle can parse it back; renaming the object
		// breaks toggle clicks.
		obj.name = index.ToString();

		UIButton button = obj.GetComponent<UIButton>();
		EventDelegate ed = new EventDelegate();
		ed.target = this;
		ed.methodName = "OnClickChapterToggle";
		// Passes the toggle object itself as the single argument of OnClickChapterToggle.
		ed.parameters[0].obj = obj;
		EventDelegate.Add(button.onClick, ed);

		chapterToggles.Add( obj.GetComponent< UIToggle >() );
	}

	/// <summary>
	/// Raises the click chapter toggle event.
	/// </summary>
	/// <param name="obj">Object.</param>
	public void OnClickChapterToggle( GameObject obj )
	{
		int index = int.Parse( obj.name );
		if ( 0 <= index && index < items.Count ) {
			centerOnChild.CenterOn( items[index].gameObject.transform );
		}
	}

	/// <summary>
	/// Raises the click chapter event.
	/// </summary>
	/// <param name="data">Data.</param>
	public void OnClickChapter( QuestData.ChapterSummary data )
	{
		if( onClick != null ) {
			onClick( data );
		}
	}

	/// <summary>
	/// Updates the arrow.
	/// </summary>
	/// <returns>The arrow.</returns>
	/// <param name="index">Index.</param>
	private void UpdateArrow(int index)
	{
		leftArrow.SetActive( 0 < index );
		// The right arrow is hidden on the last toggle, counted by toggles rather than items.
		rightArrow.SetActive( index < chapterToggles.Count - 1 );
	}

	/// <summary>
	/// Raises the center event.
	/// </summary>
	/// <param name="obj">Object.</param>
	public void OnCenter( GameObject obj )
	{
		if ( obj != null ) {
			// Assumes every centered child carries a QuestChapterInfo.
			QuestChapterInfo chapter = obj.GetComponent<QuestChapterInfo>();
			currentChapter = chapter;

			if ( currentChapter.index < chapterToggles.Count ) {
				chapterToggles[currentChapter.index].value = true;
				UpdateArrow( currentChapter.index );
			}
		}
	}

	/// <summary>
	/// Raises the finished event.
	/// </summary>
	public void OnFinished()
	{
		if ( currentChapter != null ) {
			// onSelect fires only after centering finishes, not during the swipe.
			EventDelegate.Execute( onSelect );
		}
	}

	/// <summary>
	/// Starts the clear mark animation.
	/// </summary>
	public void StartClearMarkAnimation(OnFinishedCallback callback)
	{
		if ( currentChapter != null ) {
			this.onFinishedAnimation = callback;

			// The card's own mark is hidden while the overlay mark plays and is restored in
			// OnFinishedMarkAnimation.
			currentChapter.clearMark.gameObject.SetActive( false );
			Invoke ("ClearMarkAnimation", 0.5f);
		} else {
			// With no current chapter the callback runs at once, without any animation.
			callback ();
		}
	}
	
	/// <summary>
	/// Shows the clear mark at the current chapter's mark position.
	/// </summary>
	void ClearMarkAnimation()
	{
		typeMark.spriteName = currentChapter.clearMark.spriteName;
		
		// Converts the card mark's world position into the overlay's parent space so the overlay
		// covers it exactly.
		Vector2 v = typeMark.gameObject.transform.parent.InverseTransformPoint( currentChapter.clearMark.gameObject.transform.position );
		typeMark.gameObject.transform.localPosition = new Vector3( v.x, v.y, 1.0f );
		
		typeMark.gameObject.SetActive( true );
	}

	/// <summary>
	/// Raises the finished mark animation event.
	/// </summary>
	public void OnFinishedMarkAnimation()
	{
		typeMark.gameObject.SetActive( false );
		currentChapter.clearMark.gameObject.SetActive( true );
		
		if (this.onFinishedAnimation != null) {
			this.onFinishedAnimation();
		}
	}
}
