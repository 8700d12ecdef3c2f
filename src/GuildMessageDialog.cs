using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Message box of the guild screens: a caption, a message and an OK button that runs whatever the
/// owner put in onOkBtn.
/// </summary>
public class GuildMessageDialog : MonoBehaviour
{
	[SerializeField] public UILabel labelCaption;
	[SerializeField] public UILabel labelMessage;

	[HideInInspector] public List<EventDelegate> onOkBtn = new List<EventDelegate>();

	public void Init(string caption, string msg)
	{
		labelCaption.text = caption;
		labelMessage.text = msg;
	}

	public void OnTapOk()
	{
		EventDelegate.Execute(onOkBtn);
	}
}
