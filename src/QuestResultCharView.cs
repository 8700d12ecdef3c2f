/*
 * Shows the characters' experience results over a background. AddAssets replaces data.charExpList
 * with five fixed entries and queues the background plus one "char/<mid>" bundle per entry.
 * OnLoadAssets sets the background and initialises one QuestResultExpCharInfo per entry, pairing
 * the list index with the slot index. Show activates the view and starts each slot's idle
 * animation, and OnClickDone forwards to onFinished.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestResultCharView : MonoBehaviour
{
	public delegate void OnFinishedCallback();
	public OnFinishedCallback onFinished;

	[SerializeField]
	private UITexture bgTexture;
	[SerializeField]
	private List<QuestResultExpCharInfo> chars = new List<QuestResultExpCharInfo>();

	public void AddAssets(QuestData.Loaders loaders, QuestData.PlayBoss data, QuestData.PlayClear clearData)
	{
		// Whatever charExpList held before is discarded. Both the entries below and the bundle
		// list built at the end come from this same list, so they stay in step.
		data.charExpList.Clear();
		data.charExpList.Add(
			new QuestData.CharExpInfo()
			{
				mid = 211000010,
				attr = 1,
				rare = 10,
				cawake = 1,
				cbreak = 0,
				name = "キャラ1",
				prevLv = 1,
				aftrLv = 2,
				lvMax = 10,
				prevExp = 0,
				aftrExp = 0,
				plusValue = 10,
				fmax = false,
			});
		data.charExpList.Add(
			new QuestData.CharExpInfo()
			{
				mid = 221000010,
				attr = 1,
				rare = 10,
				cawake = 1,
				cbreak = 0,
				name = "キャラ2",
				prevLv = 1,
				aftrLv = 2,
				lvMax = 10,
				prevExp = 0,
				aftrExp = 0,
				plusValue = 10,
				fmax = false,
			});
		data.charExpList.Add(
			new QuestData.CharExpInfo()
			{
				mid = 231000010,
				attr = 1,
				rare = 10,
				cawake = 1,
				cbreak = 0,
				name = "キャラ3",
				prevLv = 1,
				aftrLv = 2,
				lvMax = 10,
				prevExp = 0,
				aftrExp = 0,
				plusValue = 10,
				fmax = false,
			});
		data.charExpList.Add(
			new QuestData.CharExpInfo()
			{
				mid = 241000010,
				attr = 1,
				rare = 10,
				cawake = 1,
				cbreak = 0,
				name = "キャラ4",
				prevLv = 1,
				aftrLv = 2,
				lvMax = 10,
				prevExp = 0,
				aftrExp = 0,
				plusValue = 10,
				fmax = true,
			});
		data.charExpList.Add(
			new QuestData.CharExpInfo()
			{
				mid = 251000010,
				attr = 1,
				rare = 10,
				cawake = 1,
				cbreak = 0,
				name = "キャラ5",
				prevLv = 1,
				aftrLv = 2,
				lvMax = 10,
				prevExp = 0,
				aftrExp = 0,
				plusValue = 10,
				fmax = false,
			});

		loaders.loader.Add("common_bg/common_bg_6");

		// Bundle names come from mid; for example, mid 211000010 queues "char/211000010".
		// QuestResultExpCharInfo.Init loads the "char" asset by the same mid.
		foreach (var charExp in data.charExpList)
		{
			loaders.loader.Add("char/" + charExp.mid.ToString());
		}
	}

	public void OnLoadAssets(QuestData.Loaders loaders, QuestData.PlayBoss data, QuestData.PlayClear clearData, QuestData.ChapterMaster master)
	{
		this.bgTexture.mainTexture = loaders.loader.LoadObject("common_bg/common_bg_6", "bg.png") as Texture2D;

		for (int i = 0; i < this.chars.Count; i++)
		{
			// Returns rather than skipping, so slots past the end of the data are never given
			// Init; with 5 entries and 6 slots, the sixth keeps its serialized state.
			if (data.charExpList.Count <= i)
				return;

			var charExp = data.charExpList[i];
			var controller = this.chars[i];
			controller.Init(loaders.loader, charExp);
		}
	}

	public void Show()
	{
		this.gameObject.SetActive(true);

		// Iterates every slot in chars, including any that OnLoadAssets did not initialise.
		foreach (var view in this.chars)
		{
			view.SetAnimation();
		}
	}

	public void Hide()
	{
		this.gameObject.SetActive(false);
	}

	public void OnClickDone()
	{
		if (this.onFinished != null)
		{
			this.onFinished();
		}
	}
}
