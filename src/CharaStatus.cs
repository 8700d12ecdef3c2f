using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of small icons under a fighter: its status ailments (SetStatus), or its raised and
/// lowered parameters (SetParam). Each entry is an id and a level; level 0 shows nothing.
/// </summary>
public class CharaStatus : MonoBehaviour
{
	[SerializeField] private UIGrid grid;
	[SerializeField] private List<UISprite> icons = new List<UISprite>();

	private bool _flip;

	/// <summary>
	/// Mirrors the icons back when the row sits under a mirrored fighter.
	/// </summary>
	public bool flip
	{
		get { return _flip; }
		set {
			_flip = value;
			foreach (UISprite icon in icons)
			{
				icon.transform.localScale = new Vector3(value ? -1f : 1f, 1f, 1f);
			}
		}
	}

	public void ResetStatus()
	{
		Show("status", null);
	}

	public void ResetParam()
	{
		Show("param", null);
	}

	/// <summary>
	/// Shows the ailments, e.g. {3: 1} shows "status_3_1".
	/// </summary>
	public void SetStatus(Dictionary<int, int> almt)
	{
		Show("status", almt);
	}

	/// <summary>
	/// Shows the parameters and returns the highest level among them (0 when none is raised), the
	/// aura the fighter wears.
	/// </summary>
	public int SetParam(Dictionary<int, int> prms)
	{
		Show("param", prms);
		int max = 0;
		if (prms != null)
		{
			foreach (int level in prms.Values)
			{
				max = Mathf.Max(max, level);
			}
		}
		return max;
	}

	// Fills the icons in order; icons beyond the entries, or entries beyond the icons, are hidden.
	private void Show(string kind, Dictionary<int, int> values)
	{
		int i = 0;
		if (values != null)
		{
			foreach (KeyValuePair<int, int> pair in values)
			{
				if (pair.Value == 0 || i >= icons.Count)
				{
					continue;
				}
				icons[i].spriteName = string.Format("{0}_{1}_{2}", kind, pair.Key, pair.Value);
				icons[i].gameObject.SetActive(true);
				i++;
			}
		}
		for (; i < icons.Count; i++)
		{
			icons[i].gameObject.SetActive(false);
		}
		grid.Reposition();
	}
}
