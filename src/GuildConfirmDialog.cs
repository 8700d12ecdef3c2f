/*
 * Shows a caption and message and runs the yes or no delegate list when the matching button is
 * tapped. Init only sets the text, so callers fill onYesBtn and onNoBtn themselves.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildConfirmDialog : MonoBehaviour {
	[SerializeField]
	public UILabel	labelCaption;
	
	[SerializeField]
	public UILabel labelMessage;
	
	[HideInInspector]
	public List<EventDelegate> onYesBtn = new List<EventDelegate>();
	
	[HideInInspector]
	public List<EventDelegate> onNoBtn = new List<EventDelegate>();

	/**
	 * Init, 初期化
	 **/
	public void Init(string caption, string msg) {
		labelCaption.text = caption;
		labelMessage.text = msg;
	}
	
	/**
	 * OnTap, Yes
	 **/
	public void OnTapYes() {
		EventDelegate.Execute (onYesBtn);
	}
	
	public void OnTapNo() {
		EventDelegate.Execute (onNoBtn);
	}
	
}
