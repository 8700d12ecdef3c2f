/*
 * Base for objects that react to popup open, close, cancel and lock changes; every hook does
 * nothing, and unloading assets defaults to false.
 */
using UnityEngine;

public class PopupParentInterface: MonoBehaviour {

	public virtual void OnOpenPopup() {}
	public virtual void OnClosePopup() {}
	public virtual void OnCancelPopup() {}

	public virtual void OnChangeLockState(string cid, bool lockState){}
	public virtual void OnChangeBookLockState(int skillid, bool lockState){}

	public virtual bool IsUnloadAssetOnRemoveScene()
	{
		return false;
	}
}
