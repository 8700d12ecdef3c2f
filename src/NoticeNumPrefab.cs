/*
 * Badge that shows a count, written as "99+" above 99 and hidden at zero or below, or a text mark
 * in a larger font, hidden when the mark is null or empty.
 */
using UnityEngine;

public class NoticeNumPrefab : MonoBehaviour {
	[SerializeField]UISprite _sprite;
	[SerializeField]UILabel  _label;

	private int _num;

	public int Num { get { return _num; } }

	public void Init( int num )
	{
		_num       = num;
		_label.text = num > 99 ? "99+" : num.ToString();
		_label.fontSize = 20;
		_sprite.gameObject.SetActive ( num > 0 );
	}
	
	public void Init( string mark )
	{
		_label.text = mark;
		_label.fontSize = 28;
		_sprite.gameObject.SetActive (! string.IsNullOrEmpty(mark) );
	}
}
