/*
 * Lists the viewer's past tournament titles and opens the matching ranking. Show requests the
 * history. OnReceiveProtocol builds the filter choices, an entry-only label followed by one label
 * per area name, and UpdateContents rebuilds the scroll list for the chosen filter. OnValueChange
 * reruns UpdateContents when the popup selection changes. Tapping a row passes its area, counts
 * and a formatted title to the PastRanking popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tournament
{
	public class PastTitle : TournamentPopup
	{
		public enum FILTERTYPE
		{
			ENTRY,
			AREA
		}

		[SerializeField]
		private PastRanking rankingPopup;
		[SerializeField]
		private UIScrollablePopupList popupList;
		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private GameObject itemPrefab;
		[SerializeField]
		private UISlider slider;
		private UIPopup.Callback callback;
		private PastHistoryData historyData;
		private List<TitleItem.ItemInfo> contents = new List<TitleItem.ItemInfo>();
		/// <summary>
		/// Maps each filter label to the way it filters. Keys are display text, so an area is
		/// picked by comparing its name with the selected label.
		/// </summary>
		private Dictionary<string, FILTERTYPE> listItems = new Dictionary<string, FILTERTYPE>();
		private string currentFilter = string.Empty;

		public override void Show(TournamentData data, UIPopup.Callback callback)
		{
			tdata = data;
			this.callback = callback;
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "tournament/legend/history/";
			service.onRecieveResponse += OnReceiveProtocol;
			service.request.param.Add("tid", Tournament.tournamentID);
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			historyData = new PastHistoryData(service.responseObject.param);
			gameObject.SetActive(true);
			listItems.Clear();
			// Set to the same label that popupList.value gets below, so OnValueChange sees no
			// change for the initial selection.
			currentFilter = Localization.Get("TNMT_ENTRY_RECORD_ONLY");
			listItems.Add(Localization.Get("TNMT_ENTRY_RECORD_ONLY"), FILTERTYPE.ENTRY);
			// Dictionary.Add throws on a repeated key, so area names must differ from each other
			// and from the entry label.
			foreach (PastHistoryAreaData area in historyData.area_list)
			{
				listItems.Add(area.name, FILTERTYPE.AREA);
			}
			popupList.items = new List<string>(listItems.Keys);
			popupList.value = popupList.items[0];
			UpdateContents();
		}

		private void UpdateContents()
		{
			FILTERTYPE value;
			// A label that is not in the map falls back to the entry filter.
			if (!listItems.TryGetValue(currentFilter, out value))
			{
				value = FILTERTYPE.ENTRY;
			}
			contents.Clear();
			int num = 0;
			foreach (PastHistoryAreaData area in historyData.area_list)
			{
				// ENTRY skips areas where the viewer has no rank above zero. AREA keeps only the
				// area whose name matches the selected label.
				switch (value)
				{
				case FILTERTYPE.ENTRY:
				{
					bool noEntry = true;
					foreach (PastRankingListData ranking in area.ranking_list)
					{
						if (ranking.my_rank > 0)
						{
							noEntry = false;
							break;
						}
					}
					if (noEntry)
					{
						continue;
					}
					break;
				}
				case FILTERTYPE.AREA:
					if (area.name != currentFilter)
					{
						continue;
					}
					break;
				}
				foreach (PastRankingListData ranking2 in area.ranking_list)
				{
					// For example, an area whose rankings have my_rank 0, 2 and 5 gives two rows
					// under ENTRY and three under its own AREA filter.
					if (value != FILTERTYPE.ENTRY || ranking2.my_rank > 0)
					{
						TitleItem.ItemInfo itemInfo = new TitleItem.ItemInfo();
						itemInfo.aid = area.aid;
						itemInfo.name = area.name;
						itemInfo.total = ranking2.total_count;
						itemInfo.local = ranking2.local_count;
						itemInfo.trophy = ranking2.my_rank;
						contents.Add(itemInfo);
					}
				}
				num++;
			}
			UIScrollContent component = scrollView.GetComponent<UIScrollContent>();
			component.ResetAll();
			scrollView.restrictWithinPanel = true;
			component.onInitializeItem = OnInitializeItem;
			component.minIndex = 0;
			component.maxIndex = contents.Count - 1;
			// At most 16 row objects are created. UIScrollContent recycles them through
			// OnInitializeItem for longer lists.
			num = Math.Min(contents.Count, 16);
			for (int i = 0; i < num; i++)
			{
				GameObject gameObject = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				TitleItem component2 = gameObject.GetComponent<TitleItem>();
				component2.onClick = OnPressItem;
				OnInitializeItem(gameObject, 0, i);
			}
			component.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			slider.value = 0f;
			base.Show(tdata, callback);
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			obj.GetComponent<TitleItem>().data = contents[realIdx];
		}

		public void OnValueChange()
		{
			if (currentFilter != popupList.value)
			{
				currentFilter = popupList.value;
				UpdateContents();
			}
		}

		private void OnPressItem(TitleItem item)
		{
			// The ranking title is built from the area name and its total count, and no callback
			// is passed to the ranking popup.
			string title = Localization.Format("TNMT_AREA_ORDINAL_FORMAT", item.data.name, item.data.total);
			rankingPopup.Show(title, item.data.aid, item.data.total, item.data.local, tdata, null);
		}
	}
}
