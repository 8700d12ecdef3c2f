using UnityEngine;

/// <summary>
/// What waits at a stop on the quest field: the monster of a battle, or a treasure box. Hide
/// takes it away (opening the box first when asked) and then reports the stop to onEndHide.
/// </summary>
public class QuestPlayEventObject : MonoBehaviour
{
	public delegate void OnEndHideCallback(QuestData.PlayEvent ev);

	[SerializeField] private SpineUtility monster;
	[SerializeField] private SpineUtility treasureBox;
	[SerializeField] private float hideTime = 0.5f;

	[HideInInspector]
	public OnEndHideCallback onEndHide;

	private QuestData.PlayEvent ev;

	/// <summary>
	/// The monster's bundle ("char/" + mid) must already be loaded, as the quest screen queues it
	/// for every battle stop.
	/// </summary>
	public void Init(AssetBundleLoader loader, QuestData.PlayEvent ev, SpineUtility.SpineAsset treasureBoxAsset)
	{
		this.ev = ev;
		bool isBattle = ev.type == QuestData.EVENTTYPE.BATTLE;
		bool isItem = ev.type == QuestData.EVENTTYPE.ITEM;

		monster.gameObject.SetActive(isBattle);
		if (isBattle)
		{
			monster.SetAsset("char", ev.mid, "motion");
			monster.LoadAsset(loader);
			monster.Create(string.Empty);
			monster.SetAnimation(CHRANIM.WAIT, true);
		}

		treasureBox.gameObject.SetActive(isItem);
		if (isItem && treasureBoxAsset != null)
		{
			treasureBox.Create(treasureBoxAsset, "close");
		}
	}

	public void Hide()
	{
		Hide(false);
	}

	/// <summary>
	/// open plays the treasure box opening before it goes.
	/// </summary>
	public void Hide(bool open)
	{
		if (open && treasureBox.gameObject.activeSelf)
		{
			treasureBox.SetAnimation("open", false);
		}
		Invoke("OnHidden", hideTime);
	}

	private void OnHidden()
	{
		gameObject.SetActive(false);
		if (onEndHide != null)
		{
			onEndHide(ev);
		}
	}
}
