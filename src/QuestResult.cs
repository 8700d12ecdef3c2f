using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The quest result (QuestData.QuestResultBootParam). After a boss beaten it shows what the boss
/// reply's clear data gave: the player's and the cards' experience with the rank-up and the drops'
/// treasure boxes, then the first-clear bonus and the chapter clear with the contents it opened;
/// a special quest retired shows how far it got. Then it goes back as QuestBoss.OnFinishedResult
/// does, or through the boot param's onFinished (a break on the field).
/// </summary>
public class QuestResult : MonoBehaviour
{
	[SerializeField] private GameObject main;
	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private QuestResultUserView userView;
	[SerializeField] private GameObject dropBonusPrefab;
	[SerializeField] private UIGrid dropBonusGrid;
	[SerializeField] private QuestResultItemPopup itemPopup;
	[SerializeField] private QuestResultClearBonus clearBonus;
	[SerializeField] private QuestResultChapterClear chapterClear;
	[SerializeField] private QuestResultSpecialLastView specialLastView;

	private QuestData.QuestResultBootParam bootParam;
	private QuestData.Loaders loaders;
	private QuestData.PlayClear clearData;
	private QuestData.SpecialData.Rank rank;
	private List<QuestResultDropBonus> drops = new List<QuestResultDropBonus>();

	void Awake()
	{
		main.SetActive(false);
		loaders = new QuestData.Loaders(loader);
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		// Each view shows in its turn.
		userView.Hide();
		itemPopup.Hide();
		clearBonus.Hide();
		chapterClear.gameObject.SetActive(false);
		specialLastView.gameObject.SetActive(false);
	}

	void OnStartScene(object param)
	{
		bootParam = param as QuestData.QuestResultBootParam;
		clearData = bootParam.bossData != null ? bootParam.bossData.clearData : null;

		loader.Clear();
		if (clearData != null)
		{
			userView.AddAssets(loaders, clearData);
			foreach (BonusData.Item item in clearData.drops)
			{
				QuestResultDropBonus drop = NGUITools.AddChild(dropBonusGrid.gameObject, dropBonusPrefab).GetComponent<QuestResultDropBonus>();
				item.AddAssets(loaders);
				if (item.category == BonusData.ITEMCATEGORY.ITEM)
				{
					loader.Add("item_illust/" + (int)item.mid);
				}
				drop.AddAssets(loaders, item);
				drops.Add(drop);
			}
			loader.Add("quest/result/treasure_box");
			if (clearData.clearBonus != null)
			{
				clearData.clearBonus.AddAssets(loaders);
				clearBonus.AddAssets(loaders, clearData.clearBonus);
			}
			if (0 < clearData.openInfos.Count)
			{
				chapterClear.AddAssets(loader);
			}
		}
		if (bootParam.isRetireOnSpecial)
		{
			rank = SpecialRank(bootParam.playData);
			specialLastView.AddAssets(loaders, rank);
		}
		loader.Load();
		MonoSingleton<SceneManager>.instance.ShowLoading(true);
	}

	/// <summary>
	/// How far the special quest got: the area, the characters still standing and the turns of the
	/// last outcome the field had, and the event rank.
	/// </summary>
	QuestData.SpecialData.Rank SpecialRank(QuestData.Play playData)
	{
		QuestData.SpecialData.Rank rank = new QuestData.SpecialData.Rank();
		rank.areaName = playData.areaName;
		if (playData.questInfo != null)
		{
			rank.aliveNum = playData.questInfo.hpList.Count(hp => 0 < hp);
			rank.turnNum = playData.questInfo.turn;
		}
		if (playData.eventInfo != null)
		{
			rank.rank = playData.eventInfo.ranking;
		}
		return rank;
	}

	public void OnLoadAsset()
	{
		main.SetActive(true);
		MonoSingleton<SceneManager>.instance.HideLoading();
		if (clearData != null)
		{
			userView.OnLoadAssets(loaders, clearData);
			userView.onFinished = OnFinishedUserView;
			SpineUtility.SpineAsset tbox = SpineUtility.Load(new SpineUtility.SpineAssetDirect("quest/result/treasure_box", "motion"), loader);
			foreach (QuestResultDropBonus drop in drops)
			{
				drop.OnLoadAssets(loaders, tbox, drop.bonusItem.category == BonusData.ITEMCATEGORY.ITEM);
				drop.onTap = OnTapDrop;
			}
			dropBonusGrid.Reposition();
			if (clearData.clearBonus != null)
			{
				clearBonus.OnLoadAssets(loaders, clearData.clearBonus);
				clearBonus.onFinished = OnFinishedClearBonus;
			}
			if (0 < clearData.openInfos.Count)
			{
				chapterClear.OnLoadAssets(loader, bootParam.bossData, clearData);
			}

			userView.Show();
			// With experience gained the rank bar fills step by step (Show skips straight on without).
			if (clearData.userInfo.exp != 0)
			{
				userView.StartRankExpProgress();
			}
			for (int i = 0; i < drops.Count; i++)
			{
				drops[i].Open(OnOpenedDrop, 0.3f * i);
			}
		}
		else if (rank != null)
		{
			specialLastView.OnLoadAssets(loaders, rank);
			specialLastView.onFinished = Finish;
			specialLastView.Show();
		}
		else
		{
			// A break on the field or a boss lost: the boot param holds nothing to show.
			Finish();
		}
	}

	/// <summary>
	/// A box opened: a rare one goes on to its second stage; then what it holds shows.
	/// </summary>
	void OnOpenedDrop(QuestResultDropBonus bonus, BonusData.Item item, string animName)
	{
		if (item != null)
		{
			bonus.tboxSpine.SetAnimation(animName, false);
		}
		bonus.ShowBoxContent();
	}

	void OnTapDrop(BonusData.Item item)
	{
		itemPopup.Show(loader, (int)item.mid);
	}

	/// <summary>
	/// The result's done button: the first-clear bonus, if any, then the chapter clear, if any.
	/// </summary>
	public void OnFinishedUserView()
	{
		if (clearData.clearBonus != null)
		{
			clearBonus.Show();
		}
		else
		{
			OnFinishedClearBonus();
		}
	}

	public void OnFinishedClearBonus()
	{
		clearBonus.Hide();
		if (0 < clearData.openInfos.Count)
		{
			chapterClear.Play(Finish);
		}
		else
		{
			Finish();
		}
	}

	/// <summary>
	/// Back to the field through onFinished, else to the quests the quest was chosen from.
	/// </summary>
	public void Finish()
	{
		if (bootParam.onFinished != null)
		{
			bootParam.onFinished();
			return;
		}

		QuestData.QUESTTYPE qType = bootParam.bossParam != null ? bootParam.bossParam.qType : bootParam.playData.qType;
		switch (qType)
		{
		case QuestData.QUESTTYPE.EVENT:
		case QuestData.QUESTTYPE.SPECIAL:
			EventQuestBootParam boot = new EventQuestBootParam();
			boot.isSpecialQuest = qType == QuestData.QUESTTYPE.SPECIAL;
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, boot);
			break;
		default:
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestArea, new QuestData.QuestAreaBootParam(bootParam.bossData.chapterId));
			break;
		}
	}
}
