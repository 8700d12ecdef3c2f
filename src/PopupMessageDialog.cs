/*
 * Shows a caption and a message that Init fills, and on tap runs every delegate in onOkBtn, so its
 * owner decides what OK does by adding to that list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupMessageDialog : MonoBehaviour
{
	[SerializeField] public UILabel labelCaption;
	[SerializeField] public UILabel labelMessage;


	[HideInInspector]public List<EventDelegate> onOkBtn = new List<EventDelegate>();

	public void Init(string caption, string msg)
	{
		labelCaption.text = caption;
		labelMessage.text = msg ;
	}

	public void OnTap()
	{
		EventDelegate.Execute(onOkBtn);
	}
}
