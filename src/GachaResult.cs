/*
 * Turns a draw response into icon data and queued asset loads, then fills the matching result view
 * once the loads are done, and handles the Done button. Callers use AddAssets first, then
 * OnLoadAssets after the loaders finish, then Show. The parsed dataList and the pending addBonus
 * are kept between those calls. OnClickDone shows the bonus panel once, if there is one, before it
 * calls onFinished.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaResult : MonoBehaviour
{
	public delegate void OnFinishedCallback();

	public OnFinishedCallback onFinished;

	[SerializeField]
	private UITexture bgTexture;

	[SerializeField]
	private GachaResultSingle singleView;

	[SerializeField]
	private GachaResultMulti multiView;

	[SerializeField]
	private GachaResultBonus bonusView;

	private GachaData.GACHATYPE currentType;

	private GachaData.AddBonus addBonus;

	[HideInInspector]
	public List<GachaCharIcon.Data> dataList = new List<GachaCharIcon.Data>();

	public void AddAssets(GachaData.GACHATYPE type, BonusData.Loaders loaders, IDictionary<string, object> data)
	{
		// All three views start hidden, so the only visible view is the one OnLoadAssets picks for
		// currentType.
		singleView.gameObject.SetActive(false);
		multiView.gameObject.SetActive(false);
		bonusView.gameObject.SetActive(false);
		currentType = type;
		dataList.Clear();
		object value;
		// Without "param", dataList stays empty and no loads are queued.
		if (!data.TryGetValue("param", out value))
		{
			return;
		}
		IDictionary<string, object> dictionary = value as IDictionary<string, object>;
		if (dictionary.TryGetValue("cards", out value))
		{
			object[] array = value as object[];
			object[] array2 = array;
			object[] array3 = array2;
			foreach (object obj in array3)
			{
				GachaCharIcon.Data data2 = new GachaCharIcon.Data(obj as IDictionary<string, object>);
				dataList.Add(data2);
				// Equipment master ids go to the accessory loader and every other category goes to
				// the icon loader.
				if (data2.category == BonusData.ITEMCATEGORY.EQUIPMENT)
				{
					loaders.accsAsset.AddLoadMasterId(data2.mid);
				}
				else
				{
					loaders.iconAsset.AddLoadMasterId(data2.mid);
				}
			}
		}
		if (dictionary.TryGetValue("addbonus", out value))
		{
			addBonus = new GachaData.AddBonus(loaders, value as IDictionary<string, object>);
		}
	}

	internal void OnLoadAssets(GachaData.GachaTopData gachaData, BonusData.Loaders loaders)
	{
		bgTexture.mainTexture = loaders.loader.LoadObject(Commons.AssetBundleNameUtility.GetBackGroundTexture(gachaData.bgTextureId, gachaData.collaboId), "bg.png") as Texture2D;
		// A type other than SINGLE or MULTI leaves both views hidden, with only the background
		// set.
		switch (currentType)
		{
		case GachaData.GACHATYPE.SINGLE:
			singleView.Init(dataList, loaders);
			singleView.gameObject.SetActive(true);
			break;
		case GachaData.GACHATYPE.MULTI:
			multiView.Init(dataList, loaders);
			multiView.gameObject.SetActive(true);
			break;
		}
		// The bonus view is filled here but stays hidden until OnClickDone turns it on.
		if (addBonus != null)
		{
			bonusView.Init(addBonus, loaders);
		}
	}

	public void Show()
	{
		base.gameObject.SetActive(true);
		MonoSingleton<SceneManager>.instance.ShowFooter(false);
		MonoSingleton<SceneManager>.instance.HideHeader(false);
	}

	public void Hide()
	{
		// Only the header is brought back here; the footer hidden in Show stays hidden.
		base.gameObject.SetActive(false);
		MonoSingleton<SceneManager>.instance.ShowHeader(false);
	}

	public void OnClickDone()
	{
		// With a bonus, the first Done press swaps to the bonus view and clears addBonus, so the
		// second press reaches onFinished. Without a bonus, one press is enough.
		if (addBonus != null)
		{
			multiView.gameObject.SetActive(false);
			singleView.gameObject.SetActive(false);
			bonusView.gameObject.SetActive(true);
			bonusView.OnActivate();
			addBonus = null;
		}
		else if (onFinished != null)
		{
			onFinished();
		}
	}
}
