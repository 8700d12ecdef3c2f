using UnityEngine;

/// <summary>
/// Quest chapter information.
/// </summary>
public class QuestChapterInfo : MonoBehaviour {
	public delegate void OnClickCallback(QuestData.ChapterSummary data);
	public OnClickCallback onClick = null;

	/// <summary>
	/// The chapter no name.
	/// </summary>
	[SerializeField] UILabel chapterNoName = null;

	/// <summary>
	/// The caption.
	/// </summary>
	[SerializeField] UILabel caption = null;

	/// <summary>
	/// The title.
	/// </summary>
	[SerializeField] UILabel title = null;

	/// <summary>
	/// The complete.
	/// </summary>
	[SerializeField] UISlider complete = null;

	/// <summary>
	/// The comp rate.
	/// </summary>
	[SerializeField] UILabel compRate = null;

	/// <summary>
	/// The type mark.
	/// </summary>
	[SerializeField] UISprite typeMark = null;

	/// <summary>
	/// The index.
	/// </summary>
	[HideInInspector] public int index = 0;

	QuestData.ChapterSummary _data = null;

	public QuestData.ChapterSummary data {
		get {
			return _data;
		}
		set {
			chapterNoName.text = value.cname;
			caption.text = value.caption;
			title.text = value.title;
			complete.value = value.complete;
			// Truncates toward zero, so a complete of 0.999 shows 99%, not 100%.
			compRate.text = string.Format ("{0}%", (int)(value.complete * 100.0f));

			// The secret-clear mark takes precedence over the clear type.
			if ( value.isSecretClear ) {
				typeMark.spriteName = "quest_clearbar_secret";
				typeMark.gameObject.SetActive( true );
			} else {
				switch ( value.clear ) {
				case QuestData.CLEARTYPE.NONE:
					typeMark.gameObject.SetActive( false );
					break;

				case QuestData.CLEARTYPE.NORMAL:
					typeMark.spriteName = "quest_clearbar_normal";
					typeMark.gameObject.SetActive( true );
					break;

				case QuestData.CLEARTYPE.TRUE:
					typeMark.spriteName = "quest_clearbar_true";
					typeMark.gameObject.SetActive( true );
					break;
				}
			}

			// Stored last, so the getter returns the previous summary until every label and mark
			// is set; a null value throws before anything is stored.
			_data = value;
		}
	}

	/// <summary>
	/// Passes the stored summary, which is null if data was never assigned.
	/// </summary>
	void OnClick()
	{
		if ( onClick != null ) {
			onClick( _data );
		}
	}

	public UISprite clearMark {
		get{ return typeMark; }
	}
}
