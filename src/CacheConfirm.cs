/*
 * Shows one panel chosen by mode, clears status on each show, and records a button press as a yes
 * or no status.
 */
using UnityEngine;
using System.Collections.Generic;

public class CacheConfirm : MonoBehaviour
{
	public enum MODE
	{
		UPDATE,
		FORCEUPDATE,
		PROGRESS,
		RESULT
	}

	public enum STATUS
	{
		NONE,
		STANDBY = NONE,
		YES,
		NO
	}

	[SerializeField]
	private List<GameObject> panels;

	[HideInInspector]
	public STATUS status;

	public void Show(MODE mode)
	{
		status = STATUS.NONE;

		gameObject.SetActive(true);

		for (int panel = 0; panel < panels.Count; ++panel)
		{
			// The list index follows the enum order, so PROGRESS (2) activates only panels[2].
			panels[panel].SetActive((int)mode == panel);
		}
	}

	public void OnPressButton(GameObject go)
	{
		if (go.name == "yes")
		{
			status = STATUS.YES;
		}
		else
		{
			// Any button not named "yes" counts as NO.
			status = STATUS.NO;
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
