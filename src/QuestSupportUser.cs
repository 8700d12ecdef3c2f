/*
 * Displays a support user's icon, name, titles, rank, card level and stats, plus a friend mark
 * when friend is nonzero. Tap and long tap run the onSelect and onDetail delegate lists.
 */
using System.Collections.Generic;
using Commons;
using UnityEngine;

public class QuestSupportUser : MonoBehaviour
{
	public CharacterIconBase charIcon;

	public UILabel nickname;

	[SerializeField]
	private UserTitlePrefab titlePrefab;

	public UILabel userRank;

	public UILabel cardLevel;

	public UILabel hp;

	public UILabel atk;

	public UILabel def;

	public UILabel agi;

	public GameObject friend;

	[HideInInspector]
	public QuestData.SupportUser data;

	[HideInInspector]
	public List<EventDelegate> onSelect = new List<EventDelegate>();

	[HideInInspector]
	public List<EventDelegate> onDetail = new List<EventDelegate>();

	/// <summary>
	/// Turns off the icon's own collider input.
	/// </summary>
	private void Awake()
	{
		charIcon.enbableCollider = false;
	}

	/// <summary>
	/// data must be non-null, since every field is read without a check.
	/// </summary>
	public void Init(CharacterIconAsset asset, QuestData.SupportUser data)
	{
		this.data = data;
		charIcon.Init(data, asset);
		nickname.text = data.name;
		titlePrefab.Init(data.title1, data.title2);
		userRank.text = data.rank.ToString();
		cardLevel.text = string.Format("Lv.{0}", data.cardlv);
		hp.text = data.hp.ToString();
		atk.text = data.atk.ToString();
		def.text = data.def.ToString();
		agi.text = data.agi.ToString();
		friend.SetActive(data.friend != 0);
	}

	public void OnTap()
	{
		EventDelegate.Execute(onSelect);
	}

	public void OnLongTap()
	{
		EventDelegate.Execute(onDetail);
	}

	public void SelectMark()
	{
		charIcon.SelectMark(0, true);
	}

	/// <summary>
	/// Each enable resets this object's scale to one while keeping the icon's local scale as it
	/// was.
	/// </summary>
	public void OnEnable()
	{
		Vector3 localScale = charIcon.transform.localScale;
		base.transform.localScale = Vector3.one;
		charIcon.transform.localScale = localScale;
	}
}
