/*
 * Drives the event bonus popup: the event item icon and gained count, per-character point rows for
 * the first drop entry, and an owned-item counter. AddAssets stores loaders and data and queues
 * icon loads for every nonzero card master id in both the drop and bonus point lists. OnLoadAssets
 * fills the rows and labels from that same data. Show starts the owned-item count-up and the first
 * bonus-point effect, and the tween callbacks cycle through the unit point lists using stored
 * indices. Null data makes both loading steps return early, leaving loaders and data unset.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestResultEventbonusPopupView : MonoBehaviour
{
	public delegate void OnFinishedCallback();
	public OnFinishedCallback onFinished;
	public OnFinishedCallback onContinued;

	/// <summary>
	/// One serialized row per character, filled in list order by OnLoadAssets.
	/// </summary>
	[System.Serializable]
	public class UIUnitChar
	{
		public GameObject obj;
		public CharacterIconBase icon;
		public UILabel count;
	}

	[SerializeField]
	private TweenAlpha bonusEffectPoint;		// ボーナスの獲得ポイントのエフェクト
	[SerializeField]
	private CharacterIconBase charIconOfPoint;	// 獲得ポイントのキャラクターアイコン
	[SerializeField]
	private UILabel addEffectPoint;		// ポイントの追加エフェクトの数値
	[SerializeField]
	private UILabel addBattlePoint;		// ボーナスの追加エフェクトの数値
	[SerializeField]
	private TweenProgressText addGetPoint;		// ボーナスの追加エフェクト
	[SerializeField]
	private TweenAlpha dropEffectPoint;		// ドロップの獲得アイテムのエフェクト
	[SerializeField]
	private CharacterIconBase charIconOfItem;	// 獲得アイテムのキャラクターアイコン
	[SerializeField]
	private UILabel addEffectItemNum;	// アイテム獲得数のエフェクト
	[SerializeField]
	private GameObject itemIcon;
	[SerializeField]
	private MultiTypeIcon bonusIcon;
	[SerializeField]
	private UILabel getItenNum;
	[SerializeField]
	private UILabel totalGetItemNum;
	[SerializeField]
	private TweenProgressText totalItemNum;		// 所持しているアイテムの数
	[SerializeField]
	private TweenProgressText totalPoint;		// 累計ポイント
	[SerializeField]
	private GameObject skipMask;
	[SerializeField]
	private UITable unitCharTable;
	[SerializeField]
	private List<UIUnitChar> uiUnitChars = new List<UIUnitChar>();
	[SerializeField]
	private GameObject eventItemArea;
	[SerializeField]
	private GameObject charaArea;

	private QuestData.Loaders loaders;
	private QuestData.EventBonusData data;

	/// <summary>
	/// Index of the next unit point shown by the drop and bonus effects. Each wraps to 0 at the end
	/// of its list and is reset by Show.
	/// </summary>
	private int dropEffectIndex;
	private int bonusEffectIndex;

	public void AddAssets(QuestData.Loaders loaders, QuestData.EventBonusData data)
	{
		if (data == null)
		{
			return;
		}

		this.loaders = loaders;
		this.data = data;

		foreach (var dropData in data.eventDropList)
		{
			foreach (var unitpoint in dropData.unitPointList)
			{
				// Cards with mid 0 are skipped, so empty slots queue no icon load.
				if (unitpoint.card.mid != 0)
				{
					loaders.iconAsset.AddLoadMasterId(unitpoint.card.mid);
				}
			}
		}

		foreach (var unitpoint in data.unitPointList)
		{
			if (unitpoint.card.mid != 0)
			{
				loaders.iconAsset.AddLoadMasterId(unitpoint.card.mid);
			}
		}

	}

	public void OnLoadAssets(QuestData.Loaders loaders, QuestData.EventBonusData data)
	{
		if (data == null)
		{
			return;
		}

		// 所持しているアイテムの数
		this.totalItemNum.enabled = false;

		if (0 < data.eventDropList.Count)
		{
			itemIcon.gameObject.SetActive(true);
			// Only the first drop entry feeds the item icon and the character rows.
			var dropData = data.eventDropList[0];
			if (dropData.bonus != null)
			{
				this.bonusIcon.Init(loaders, dropData.bonus, false);
			}
			getItenNum.text = Localization.Format("QST_RESULT_BONUS_ITEM_NUM_FORMAT", data.getBonusNum);
		}
		else
		{
			itemIcon.gameObject.SetActive(false);
		}

		var totalDropPoint = 0;

		var eventItemLocalPos = eventItemArea.transform.localPosition;
		if (0 < data.eventDropList.Count)
		{
			var addData = data.eventDropList[0];
			if (0 < addData.unitPointList.Count)
			{
				// The item area sits at y 90 when character rows are shown and at y 0 otherwise.
				eventItemLocalPos.y = 90.0f;
				charaArea.SetActive(true);

				for (int i = 0; i < uiUnitChars.Count; i++)
				{
					var uiUnitChar = uiUnitChars[i];
					if (i < addData.unitPointList.Count)
					{
						uiUnitChar.obj.SetActive(true);
						uiUnitChar.icon.Init(addData.unitPointList[i].card, loaders.iconAsset, null);
						uiUnitChar.count.text = string.Format("+{0}", addData.unitPointList[i].value);

						// Sums only rows that have a UI slot; points beyond uiUnitChars.Count are
						// not counted. For example, values 3 and 5 give 8.
						totalDropPoint += addData.unitPointList[i].value;
					}
					else
					{
						uiUnitChar.obj.SetActive(false);
					}
				}

				unitCharTable.Reposition();
			}
			else
			{
				eventItemLocalPos.y = 0.0f;
				charaArea.SetActive(false);
			}
		}
		else
		{
			eventItemLocalPos.y = 0.0f;
			charaArea.SetActive(false);
		}

		eventItemArea.transform.localPosition = eventItemLocalPos;
		// This is the starting value of the count-up: with ownBonusNum 120 and getBonusNum 20 the
		// label reads "100".
		totalItemNum.GetComponent<UILabel>().text = (data.ownBonusNum - data.getBonusNum).ToString();
		// With getBonusNum 20 and row points of 8, this shows "28".
		totalGetItemNum.text = (data.getBonusNum + totalDropPoint).ToString();

		bonusEffectPoint.gameObject.SetActive(false);
	}

	public void OnDropTweenFinished()
	{
		if (data.eventDropList.Count <= 0)
			return;

		var dropData = data.eventDropList[0];

		QuestData.UnitPointData unitPoint = null;

		if (1 < dropData.unitPointList.Count)
		{
			// With several entries, each call takes the next one and wraps around; with 3 entries
			// the order is 0, 1, 2, 0.
			unitPoint = dropData.unitPointList[this.dropEffectIndex];
			this.dropEffectIndex++;
			if (dropData.unitPointList.Count <= this.dropEffectIndex)
			{
				this.dropEffectIndex = 0;
			}
		}
		else if (0 < dropData.unitPointList.Count)
		{
			unitPoint = dropData.unitPointList[0];
		}

		if (unitPoint != null)
		{
		}
	}

	public void OnBonusTweenFinished()
	{
		QuestData.UnitPointData unitPoint = null;

		// Only with two or more entries is the alpha tween restarted and the index advanced. A
		// single entry is shown once, without replaying the tween.
		if (1 < data.unitPointList.Count)
		{
			unitPoint = data.unitPointList[this.bonusEffectIndex];
			this.bonusEffectIndex++;
			if (data.unitPointList.Count <= this.bonusEffectIndex)
			{
				this.bonusEffectIndex = 0;
			}
			this.bonusEffectPoint.ResetToBeginning();
			this.bonusEffectPoint.PlayForward();
		}
		else if (0 < data.unitPointList.Count)
		{
			unitPoint = data.unitPointList[0];
		}

		if (unitPoint != null)
		{
			bonusEffectPoint.gameObject.SetActive(true);
			this.charIconOfPoint.Init(unitPoint.card, loaders.iconAsset, null);
		}
	}

	public void Show()
	{
		this.gameObject.SetActive(true);
		this.StartTotalItemNum();

		// Both indices are reset before the first OnBonusTweenFinished call, so the display always
		// starts at entry 0.
		this.dropEffectIndex = 0;
		this.bonusEffectIndex = 0;
		this.OnBonusTweenFinished();
	}

	private void StartTweenProgressText(TweenProgressText text, long from, long to, string methodName)
	{
		var tween = text;
		// When there is nothing to count (from >= to), the named method runs immediately through
		// EventDelegate instead of after the tween.
		if (from < to)
		{
			var duration = 1.0f;

			tween.from = from;
			tween.to = to;
			tween.duration = duration;
			tween.enabled = true;
			tween.ResetToBeginning();
			tween.PlayForward();
			// EventDelegate resolves the method by name, so renaming the target method breaks this
			// callback.
			tween.onFinished.Add(new EventDelegate(this, methodName));
		}
		else
		{
			EventDelegate.Execute(new List<EventDelegate>()
			{
				new EventDelegate(this, methodName)
			});
		}
	}

	private void StartTotalItemNum()
	{
		// With ownBonusNum 120 and getBonusNum 20, this counts from 100 to 120 over 1 second, then
		// calls StartGetPointNum.
		this.StartTweenProgressText(this.totalItemNum, data.ownBonusNum - data.getBonusNum, data.ownBonusNum, "StartGetPointNum");
	}

	private void StartGetPointNum()
	{
	}

	private void StartTotalPoint()
	{
	}

	public void SkipTweenProgressText()
	{
		this.totalItemNum.enabled = false;
		// The "#,0" format adds group separators, for example 12345 becomes "12,345". OnLoadAssets
		// uses a plain ToString, so separators only appear after a skip.
		this.totalItemNum.GetComponent<UILabel>().text = data.ownBonusNum.ToString("#,0");

		this.FinishTweenProgressText();
	}

	private void FinishTweenProgressText()
	{
		this.skipMask.SetActive(false);
	}

	public void OnClickDone()
	{
		if (this.onFinished != null)
		{
			this.onFinished();
		}
	}

	public void OnClickContinue()
	{
		if (this.onContinued != null)
		{
			this.onContinued();
		}
	}
}
