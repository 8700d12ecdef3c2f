using UnityEngine;

/// <summary>
/// Lock switch of the detail screens. It only holds the state; the screen saves a change when it
/// is left, and onStatusChange is told of each tap.
/// </summary>
public class CharacterDetailLockControl : MonoBehaviour
{
	public delegate void OnStatusChange(bool lockStatus);
	public OnStatusChange onStatusChange;

	[SerializeField] GameObject lockOn;		// ロック中
	[SerializeField] GameObject lockOff;	// ロック解除中

	private bool isLock = false;

	public void SetLock(bool on)
	{
		isLock = on;
		lockOn.SetActive(on);
		lockOff.SetActive(!on);
	}

	public bool GetLock()
	{
		return isLock;
	}

	// ロックボタン押下
	public void OnClickLock()
	{
		SetLock(!isLock);
		if (onStatusChange != null) {
			onStatusChange(isLock);
		}
	}
}
