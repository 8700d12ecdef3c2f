/*
 * Stores one guild battle log line, its time and text, plus the size and position that a
 * variable-height list assigns. Init copies the two strings onto the LogItem component of the row
 * object passed in.
 */
using UnityEngine;

namespace GuildBattle
{
	public class ListItem : IVariableListItem
	{
		private int _size;

		private float _pos;

		public string time = string.Empty;

		public string text = string.Empty;

		public int size
		{
			get
			{
				return _size;
			}
			set
			{
				_size = value;
			}
		}

		public float pos
		{
			get
			{
				return _pos;
			}
			set
			{
				_pos = value;
			}
		}

		public ListItem(string time, string text)
		{
			// Null arguments become empty strings, so LogItem never receives null.
			this.time = ((time != null) ? time : string.Empty);
			this.text = ((text != null) ? text : string.Empty);
		}

		public void Init(GameObject go)
		{
			LogItem component = go.GetComponent<LogItem>();
			// A row object without a LogItem is left unchanged.
			if (component != null)
			{
				component.time = time;
				component.text = text;
			}
		}
	}
}
