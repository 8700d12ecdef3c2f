/*
 * Displays one quest row in a selection list: caption, name, cost, campaign bonus, new/clear/lock
 * marks and a star per stamp mission. It passes clicks out through three callbacks. Init resets
 * every mark before applying the quest's state, so reused rows keep nothing from earlier data, and
 * a null quest hides the row. The detail button opens the quest detail scene with a boot parameter
 * built in Init.
 */
using System.Linq;
using UnityEngine;

public class QuestSelectItem : MonoBehaviour
{
	public delegate void OnClickCallback(QuestSelectItem item);

	[SerializeField]
	private QuestAreaBonusPrefab bonusPrefab;

	[SerializeField]
	private UILabel questCaption;

	[SerializeField]
	private UILabel questName;

	[SerializeField]
	private UILabel questPtLabel;

	[SerializeField]
	private GameObject consumeQpt;

	[SerializeField]
	private UILabel consumeFormat;

	[SerializeField]
	private QuestSelectCheckMarkButton checkButton;

	[SerializeField]
	private GameObject detailButton;

	[SerializeField]
	private GameObject lockMask;

	[SerializeField]
	private GameObject newMark;

	[SerializeField]
	private GameObject clearMark;

	private QuestData.Quest data;

	public OnClickCallback onClick;

	public OnClickCallback onClickLock;

	public OnClickCallback onClickOther;

	private QuestDetail.BootParam detailBootParam;

	public QuestData.Quest Data
	{
		get
		{
			return data;
		}
	}

	public void Init(QuestData.Quest data, QuestDetail.OnExecute onShowDetail = null, QuestDetail.OnExecute onHideDetail = null, bool isInGame = false)
	{
		this.data = data;
		// Built before the null check, so it exists even for a hidden row.
		detailBootParam = new QuestDetail.BootParam(data, onShowDetail, onHideDetail, isInGame);
		ResetStatus();
		if (data != null)
		{
			base.gameObject.SetActive(true);
			questCaption.gameObject.SetActive(!data.isSpecial);
			questCaption.text = data.caption;
			questName.text = data.name;
			questPtLabel.text = data.questPt.ToString();
			if (!string.IsNullOrEmpty(data.consume_format))
			{
				consumeFormat.gameObject.SetActive(true);
				consumeFormat.text = data.consume_format;
			}
			else
			{
				consumeFormat.gameObject.SetActive(false);
			}
			// Reads the activity just set above. The quest point cost shows only when there is no
			// consume format text.
			consumeQpt.SetActive(!consumeFormat.gameObject.activeSelf);
			bonusPrefab.Init(data.campaignData);
			if (data.status == QuestData.Quest.STATUS.LOCK)
			{
				SetLockStatus();
			}
			else
			{
				// Checked after bonusPrefab.Init, so the new mark stays hidden whenever the bonus
				// object is visible.
				newMark.SetActive(data.status == QuestData.Quest.STATUS.NEW && !bonusPrefab.gameObject.activeSelf);
				clearMark.SetActive(data.status == QuestData.Quest.STATUS.CLEAR || data.status == QuestData.Quest.STATUS.SP_DISABLE_CLEAR);
			}
			// Passes each stamp's clear flag, in stamp order, to the star row.
			checkButton.Init((from s in data.stamp
				select s.clear).ToList());
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	public void ResetStatus()
	{
		lockMask.SetActive(false);
		bonusPrefab.Init(null);
		newMark.gameObject.SetActive(false);
		clearMark.SetActive(false);
		detailButton.SetActive(true);
	}

	/// <summary>
	/// Locked quests show the lock mask and lose the bonus, new and clear marks and the detail
	/// button.
	/// </summary>
	public void SetLockStatus()
	{
		lockMask.SetActive(true);
		bonusPrefab.Init(null);
		newMark.gameObject.SetActive(false);
		clearMark.SetActive(false);
		detailButton.SetActive(false);
	}

	public void OnClickQuestDetail()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.QuestDetail, detailBootParam);
	}

	/// <summary>
	/// Special quests in SP_DISABLE or SP_DISABLE_CLEAR ignore the click. Every other quest
	/// forwards it when a callback is set.
	/// </summary>
	private void OnClick()
	{
		if (onClick != null && (!data.isSpecial || (data.status != QuestData.Quest.STATUS.SP_DISABLE && data.status != QuestData.Quest.STATUS.SP_DISABLE_CLEAR)))
		{
			onClick(this);
		}
	}

	public void OnClickLock()
	{
		if (onClickLock != null)
		{
			onClickLock(this);
		}
	}

	public void OnClickOther()
	{
		if (onClickOther != null)
		{
			onClickOther(this);
		}
	}

	/// <summary>
	/// Leaves the detail button visible but turns off its collider so it takes no taps.
	/// </summary>
	public void DisableInnerUI()
	{
		detailButton.GetComponent<BoxCollider>().enabled = false;
	}

	public void HideDetailButton()
	{
		detailButton.SetActive(false);
	}

	public void HideClearMark()
	{
		clearMark.SetActive(false);
	}
}
