/*
 * Fills a popup's title and text and shows it by activating its object; OnClose hides it again.
 */
using UnityEngine;

public class ChangeRarityMessagePopup : MonoBehaviour {

	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel textLabel;

	public void Show( ChangeRarityData.Message data ){
		// A null or empty field keeps the label's earlier text rather than clearing it.
		if( !string.IsNullOrEmpty( data.title ) ){
			this.titleLabel.text = data.title;
		}

		if( !string.IsNullOrEmpty( data.text ) ){
			this.textLabel.text = data.text;
		}

		this.gameObject.SetActive( true );
	}

	public void OnClose(){
		this.gameObject.SetActive( false );
	}
}
