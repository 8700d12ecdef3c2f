/*
 * A confirmation dialog that lists material icons the player must acknowledge before going on.
 * Show sets the message, clears the acknowledgement (which disables Yes), and fills the grid from
 * the charBase prefab with colliders off. OnPressUserOK toggles the acknowledgement. Yes closes
 * the dialog and calls toEndCallback only when the acknowledgement is set, and No just closes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompositionCheckMaterial : MonoBehaviour
{
	public delegate void ToEndCallback ();

	[SerializeField] private GameObject mask     = null;
	[SerializeField] private UIGrid iconGrid     = null;
	[SerializeField] private Commons.LongTap yesBtn = null;
	[SerializeField] private GameObject rareCheckButton = null;
	[SerializeField] private GameObject userCheckMark = null;
	[SerializeField] private GameObject charBase = null;
	[SerializeField] private UILabel msgLabel = null;
 
	public	ToEndCallback	toEndCallback		= null;

	/// <summary>
	/// The setter keeps the Yes button and the check mark in step with the flag.
	/// </summary>
	private bool userCheckFlg
	{
		set {
			_userCheck	= value;
			yesBtn.isEnabled = _userCheck;
			userCheckMark.SetActive(_userCheck);
		}
		get { return _userCheck; }
	}
	private bool _userCheck;

	public void Show(List<CharacterIcon.Data> materials, CharacterIconAsset iconAsset, string message)
	{
		msgLabel.text = message;
        userCheckFlg = false;

		// An empty list leaves the grid as it is. Close clears the grid on both the Yes and No
		// paths.
		if (0 < materials.Count)
		{
			NGUITools.DestroyChildren(iconGrid.transform);
			foreach (CharacterIcon.Data data in materials)
			{
				GameObject go = NGUITools.AddChild(iconGrid.gameObject, charBase);
				CharacterIconBase ci = go.GetComponent<CharacterIconBase>();
				ci.enbableCollider = false;

				// flock, select and disable are cleared so each icon shows as a plain material
				// without lock or selection marks.
				CharacterIconBase.Data param= new CharacterIconBase.Data(data) { flock=0, select=0, disable=false };
				ci.Init(param, iconAsset);
			}
		}

		// Reposition lays out the new children in the grid.
		iconGrid.Reposition();

		gameObject.SetActive(true);
		mask.gameObject.SetActive(true);
	}

    public void OnPressUserOK()
    {
        userCheckFlg = !userCheckFlg;
    }

	public void OnPressYes ()
	{
        if (userCheckFlg)
        {
            // The dialog closes and its icons are destroyed before toEndCallback runs.
            Close();
			if (toEndCallback != null)
				toEndCallback();
        }
	}

	public void OnPressNo()
	{
		Close();
	}

	private void Close()
	{
		NGUITools.DestroyChildren(iconGrid.transform);
		mask.gameObject.SetActive(false);
		this.gameObject.SetActive(false);
	}
}
