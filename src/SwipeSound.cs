using UnityEngine;

/// <summary>
/// Sits on a paged scroll view and plays a sound each time another page is centred. The page
/// centred at the start (StartIndex) plays none.
/// </summary>
public class SwipeSound : MonoBehaviour
{
	[SerializeField]
	private string seName;

	private UICenterOnChild centerOnChild;

	private int index;

	public int StartIndex
	{
		get { return index; }
		set { index = value; }
	}

	void Start()
	{
		centerOnChild = GetComponentInChildren<UICenterOnChild>();
	}

	void LateUpdate()
	{
		if (centerOnChild == null || centerOnChild.centeredObject == null)
		{
			return;
		}
		// The pages are the grid's children in order, so the centred child's place is the page.
		int current = centerOnChild.centeredObject.transform.GetSiblingIndex();
		if (current != index)
		{
			index = current;
			if (!string.IsNullOrEmpty(seName))
			{
				MonoSingleton<SoundManager>.instance.PlaySE(seName);
			}
		}
	}
}
