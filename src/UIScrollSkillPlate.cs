using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スキルのスクロールリスト: one skill plate row per skill, a few row objects reused as the list
/// scrolls.
/// </summary>
public class UIScrollSkillPlate : MonoBehaviour
{
	[HideInInspector]
	public UIScrollView scrollView;
	[HideInInspector]
	public UIScrollContent scrollContent;

	[SerializeField]
	private GameObject containerPrefab;

	public SkillInfo.OnClickCallback onSelect;

	private List<MasterData.Skill> skills = new List<MasterData.Skill>();
	private SkillInfoContainer.SkillChecker checker;

	void Awake()
	{
		// The scroll view and its content sit on this same object.
		scrollView = GetComponent<UIScrollView>();
		scrollContent = GetComponent<UIScrollContent>();
	}

	/// <summary>
	/// スキルを追加
	/// </summary>
	public void Add(MasterData.Skill skill)
	{
		skills.Add(skill);
	}

	/// <summary>
	/// Makes at most numRows row objects for the skills added so far; Add must come first.
	/// </summary>
	public void Setup(int numRows, SkillInfoContainer.SkillChecker skillChecker)
	{
		checker = skillChecker;

		scrollContent.onInitializeItem = OnInitializeItem;
		scrollContent.minIndex = 0;
		scrollContent.maxIndex = skills.Count - 1;

		int count = System.Math.Min(skills.Count, numRows);
		for (int i = 0; i < count; ++i) {
			GameObject obj = NGUITools.AddChild(scrollView.gameObject, containerPrefab);
			OnInitializeItem(obj, 0, i);
		}
	}

	/// <summary>
	/// スクロールリストの項目を初期化
	/// </summary>
	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		SkillInfoContainer container = obj.GetComponent<SkillInfoContainer>();
		container.onSelect = OnSelect;
		container.SetData(skills[realIdx], checker);
	}

	private void OnSelect(SkillInfo skill)
	{
		if (onSelect != null) {
			onSelect(skill);
		}
	}

	/// <summary>
	/// 位置をリセットする
	/// </summary>
	public void ResetPosition()
	{
		scrollContent.SortBasedOnScrollMovement();
		scrollView.ResetPosition();
	}

	/// <summary>
	/// 全て外す
	/// </summary>
	public void ClearAll()
	{
		scrollContent.ResetAll();
		skills.Clear();
	}
}
