/*
 * Sets up one row of history field buttons numbered from startNo, hiding any button whose number
 * exceeds lastNo. A tap parses the tapped button's name back into its field number and passes it
 * to the delegate.
 */
using System;
using System.Collections.Generic;
using Commons;
using UnityEngine;

public class LinkFieldHistoryButtonsPrefab : MonoBehaviour
{
	[SerializeField] List<UILabel> labels = new List<UILabel>();
	[SerializeField] List<LongTap> buttons = new List<LongTap>();

	Action<int> del;

	internal void Init(int startNo, int lastNo, Action<int> del)
	{
		this.del = del;
		// labels is indexed alongside buttons, so it needs at least as many entries.
		for (var i = 0; i < buttons.Count; i++)
		{
			var no = startNo + i;
			buttons[i].gameObject.SetActive(no <= lastNo);
			// The button's name holds its number so that OnTapThisPrefab can recover it with
			// int.Parse.
			buttons[i].name = no.ToString();
			labels[i].text = no.ToString();
		}
	}

	public void OnTapThisPrefab(GameObject obj)
	{
		if (del != null)
		{
			del(int.Parse(obj.name));
		}
	}
}
