/*
 * Shows one scenario row in the debug picker. Init binds a Data entry and a tap callback to the
 * labels. SelectMark swaps the button sprite and writes the selection back into Data, so a row
 * bound again later shows the same state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoryDebugScenario : MonoBehaviour {
	[SerializeField]
	UISprite btnSprite;

	[SerializeField]
	UILabel btnText;

	[SerializeField]
	UILabel idxText;

	[SerializeField]
	UILabel titleText;

	public delegate void OnTapCallback( StoryDebugScenario scenario );

	OnTapCallback onTap;

	public class Data {
		public int index;
		public string name;
		public string title = string.Empty;
		public bool select;

		public Data( IDictionary<string, object> data, int idx ) {
			index = idx;
			object obj;
			if( data.TryGetValue( "name", out obj ) ) {
				name = obj.ToString();
			}
			if( data.TryGetValue( "title", out obj ) ) {
				title = obj.ToString();
			}
		}
	}

	Data _data;
	public Data data {
		get { return _data; }
	}

	public void Init( Data data, OnTapCallback callback ) {
		_data = data;
		btnText.text = _data.name;
		// Index 3 shows as "3.".
		idxText.text = _data.index.ToString() + ".";
		titleText.text = _data.title;
		onTap = callback;
		SelectMark( _data.select );
	}

	public void SelectMark( bool select ) {
		btnSprite.spriteName = select == true ? "common_btn_type01_red" : "common_btn_type01_gray";
		_data.select = select;
	}

	public void OnTapButton() {
		// Does nothing until Init supplies a callback.
		if( onTap != null ) {
			onTap( this );
		}
	}
}
