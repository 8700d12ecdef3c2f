using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The navigator's line on the quest field. The start reply's "comments" holds one line per stop
/// (index 0 before the first); SetComment shows the line for a stop, and hides the balloon when
/// that stop has none.
/// </summary>
public class QuestPlayComment : MonoBehaviour
{
	[SerializeField] private GameObject balloon;
	[SerializeField] private UILabel commentLabel;

	private List<string> comments = new List<string>();

	public void AddAssets(AssetBundleLoader loader, IDictionary<string, object> data)
	{
		comments.Clear();
		object obj;
		if (data.TryGetValue("comments", out obj))
		{	// comments:Array/イベント毎のコメント
			foreach (object comment in obj as object[])
			{
				comments.Add(comment != null ? comment.ToString() : string.Empty);
			}
		}
	}

	public void OnLoadAssets(AssetBundleLoader loader)
	{
		balloon.SetActive(false);
	}

	public void SetComment(int eventId)
	{
		if (0 <= eventId && eventId < comments.Count && !string.IsNullOrEmpty(comments[eventId]))
		{
			commentLabel.text = comments[eventId];
			balloon.SetActive(true);
		}
		else
		{
			balloon.SetActive(false);
		}
	}
}
