using UnityEngine;

/// <summary>
/// The title shown when a new phase of the battle begins (e.g. the second wave). Each phase is
/// shown once; phase 0 has no title.
/// </summary>
public class BattleTitleEffect : MonoBehaviour
{
	public delegate void OnFinished(int id);

	[SerializeField] private UISprite title;
	[SerializeField] private float showTime = 1f;

	private int shownId;
	private int playingId;
	private OnFinished onFinished;

	/// <summary>
	/// Forgets the phases shown, for a battle played again.
	/// </summary>
	public void Init()
	{
		shownId = 0;
	}

	/// <summary>
	/// Shows the title of phase id and calls back when it is over. Returns false, without calling
	/// back, when there is nothing to show.
	/// </summary>
	public bool Play(int id, OnFinished callback)
	{
		if (id <= 0 || id == shownId)
		{
			return false;
		}
		shownId = id;
		playingId = id;
		onFinished = callback;
		title.spriteName = "battle_phase_" + id;
		gameObject.SetActive(true);
		Invoke("OnShown", showTime);
		return true;
	}

	/// <summary>
	/// Hides the title at once; a title still showing does not call back.
	/// </summary>
	public void Reset()
	{
		CancelInvoke("OnShown");
		onFinished = null;
		gameObject.SetActive(false);
	}

	private void OnShown()
	{
		gameObject.SetActive(false);
		OnFinished callback = onFinished;
		onFinished = null;
		if (callback != null)
		{
			callback(playingId);
		}
	}
}
