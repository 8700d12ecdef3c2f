/*
 * Shows the draw results. On the response it parses the winners and queues each winner's character
 * icon on the shared loader; after loading it fills the top winner and as many winner slots as
 * there are winners, hiding the rest. Clicking a winner opens that user's profile, and the receive
 * button opens the confirmation popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TreasureDrawViewResult : TreasureDrawView
{
	[SerializeField] private TreasureDrawElected topElected;
	[SerializeField] private UITable electedTable;
	[SerializeField] private List<TreasureDrawElected> electeds = new List<TreasureDrawElected>();

	[SerializeField] private TreasureDrawReceiveConfirm confirmPopup;

	private TreasureDrawData.ResultViewData viewData;
	private CharacterIconAsset iconAsset;

	public override void OnReceiveResponse(AssetBundleLoader loader, IDictionary<string, object> data)
	{
		viewData = new TreasureDrawData.ResultViewData(data);
		if (iconAsset == null)
		{
			iconAsset = new CharacterIconAsset(loader);
		}
		foreach (var item in viewData.topElecteds)
		{
			iconAsset.AddLoadMasterId(item.mid);
		}
		foreach (var item in viewData.electeds)
		{
			iconAsset.AddLoadMasterId(item.mid);
		}
	}

	public override void OnLoadAsset(AssetBundleLoader loader)
	{
		// The top slot is left untouched when there is no top winner.
		if (0 < viewData.topElecteds.Count)
		{
			topElected.Init(iconAsset, viewData.topElecteds[0]);
			topElected.onClick = OnClickCharacter;
		}
		for (var i = 0; i < electeds.Count; ++i)
		{
			var electedView = electeds[i];
			if (i < viewData.electeds.Count)
			{
				electedView.gameObject.SetActive(true);
				electedView.Init(iconAsset, viewData.electeds[i]);
				electedView.onClick = OnClickCharacter;
			}
			else
			{
				electedView.gameObject.SetActive(false);
			}
		}
		// Repositioning after hiding slots closes up the rows that are still shown.
		electedTable.Reposition();
	}

	private void OnClickCharacter(TreasureDrawData.ElectedUser user)
	{
		SceneManager.instance.AddScene(SceneId.CharacterProfile, user.uid);
	}

	public void OnTapReceive()
	{
		confirmPopup.Show();
	}
}
