using UnityEngine;

/// <summary>
/// The guild's event view. Opening it tells the owner OPEN (so the home hides its top contents),
/// and its return button tells RETURN; the owner then calls Hide.
/// </summary>
public class GuildHomeEvent : MonoBehaviour
{
	public enum EVENT
	{
		OPEN,
		RETURN
	}

	public delegate void OnEvent(EVENT ev);

	private OnEvent onEvent;

	public void Show(OnEvent onEvent)
	{
		this.onEvent = onEvent;
		gameObject.SetActive(true);
		if (onEvent != null)
		{
			onEvent(EVENT.OPEN);
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnClickReturn()
	{
		if (onEvent != null)
		{
			onEvent(EVENT.RETURN);
		}
	}
}
