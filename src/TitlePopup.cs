using UnityEngine;

/// <summary>
/// Base of the title screen's popups: the sort direction, sort key and type filter of a title list,
/// kept in PlayerPrefs under a key that each list makes its own with prefix, and a refresh hook
/// that CharacterTitle calls on open popups when new title data arrives.
/// </summary>
public class TitlePopup : UIPopup
{
	[HideInInspector]
	public TitleData.SORT sortParam = TitleData.SORT.NO;
	[HideInInspector]
	public TitleData.SORTDIR sortDir = TitleData.SORTDIR.ASC;
	[HideInInspector]
	public TitleData.TYPE filterParam = TitleData.TYPE.ALL;

	/// <summary>
	/// Added to the PlayerPrefs keys, so each entry point keeps its own sort settings.
	/// </summary>
	public virtual string prefix {
		get {
			return string.Empty;
		}
	}

	private string sortKey { get { return "TitleSort" + prefix; } }
	private string dirKey { get { return "TitleSortDir" + prefix; } }
	private string filterKey { get { return "TitleFilter" + prefix; } }

	/// <summary>
	/// Title number, ascending, every type when nothing has been saved.
	/// </summary>
	protected void LoadSortParam()
	{
		sortParam = (TitleData.SORT)PlayerPrefs.GetInt(sortKey, (int)TitleData.SORT.NO);
		sortDir = (TitleData.SORTDIR)PlayerPrefs.GetInt(dirKey, (int)TitleData.SORTDIR.ASC);
		filterParam = (TitleData.TYPE)PlayerPrefs.GetInt(filterKey, (int)TitleData.TYPE.ALL);
	}

	protected void SaveSortParam()
	{
		PlayerPrefs.SetInt(sortKey, (int)sortParam);
		PlayerPrefs.SetInt(dirKey, (int)sortDir);
		PlayerPrefs.SetInt(filterKey, (int)filterParam);
	}

	/// <summary>
	/// The type names of the filter's bits, in the words UserTitle.GetTypeString uses, e.g. FRONT
	/// and BACK give "1st/2nd".
	/// </summary>
	protected string GetFilterString(TitleData.TYPE filter)
	{
		string text = string.Empty;
		if ((filter & TitleData.TYPE.FIX) != 0) text = AddFilterName(text, "All");
		if ((filter & TitleData.TYPE.FRONT) != 0) text = AddFilterName(text, "1st");
		if ((filter & TitleData.TYPE.BACK) != 0) text = AddFilterName(text, "2nd");
		return text;
	}

	private static string AddFilterName(string text, string name)
	{
		return string.IsNullOrEmpty(text) ? name : text + "/" + name;
	}

	/// <summary>
	/// Called on each open popup after the title data has been fetched again; nothing to redo by
	/// default.
	/// </summary>
	public virtual void OnTitleDataUpdate()
	{
	}
}
