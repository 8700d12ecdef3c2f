/*
 * Fetches the protect event history from the server and shows it on two screens: a scrolling list
 * with one row per day, and a per-wave list for the day the user picks. OnStartScene sends the
 * request and shows the loading indicator. The response's "history" array is parsed into
 * DateResultData entries, each holding its WaveResultData list. These go to DateResultView, whose
 * rows call ShowTimeResultView from their detail button. Both lists fill rows through
 * ScrollViewUtility, which picks the data entry by the row's real index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ProtectEvent
{
	public class ProtectHistory : MonoBehaviour
	{
		#region Serialize field
		[SerializeField]
		private GameObject main;
		[SerializeField]
		private DateResultView dateResultView;
		[SerializeField]
		private WaveResultView waveResultView;
		#endregion

		#region Unity method
		void Awake()
		{
			// Everything starts hidden so nothing shows before the response arrives.
			this.main.SetActive(false);
			this.dateResultView.Hide();
			this.waveResultView.Hide();
		}
		#endregion

		/// <summary>
		/// シーン開始時の呼び出しメソッド
		/// </summary>
		void OnStartScene(object param)
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "home/protect/history/";
			service.onRecieveResponse += (response) =>
			{
				var res = response.responseObject.param;
				{
					object list;
					// With no "history" key the day view keeps its previous list, which is empty
					// on first use, and shows with no rows.
					if (res.TryGetValue("history", out list))
					{
						// Each array element is read as a dictionary, and ShowTimeResultView
						// becomes the detail button action for every day row.
						this.dateResultView.Init((list as object[]).Select(o => new DateResultData(o as IDictionary<string, object>)), ShowTimeResultView);
					}
				}

				this.main.SetActive(true);
				this.dateResultView.Show();
				// The loading indicator shown after the request is hidden only here, once the
				// response has been handled.
				MonoSingleton<SceneManager>.instance.HideLoading();
			};
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading();
		}

		private void ShowTimeResultView(DateResultData data)
		{
			this.dateResultView.Hide();
			this.waveResultView.Show(data);
		}

		/// <summary>
		/// 閉じるボタンをタップした時の呼び出しメソッド
		/// </summary>
		public void OnTapCloseButton()
		{
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.ProtectHistory);
		}

		/// <summary>
		/// 戻るボタンをタップした時の呼び出しメソッド
		/// </summary>
		public void OnTapReturnDateViewButton()
		{
			this.dateResultView.Show();
			this.waveResultView.Hide();
		}

		/// <summary>
		/// Parsed from the numeric "success" field. UNDECIDED shows neither the success mark nor
		/// the failure mark.
		/// </summary>
		internal enum RESULT
		{
			FAILURE = 0,	//防衛失敗
			SUCCESS = 1,	//防衛成功
			UNDECIDED = 2,	//防衛中
		}

		/// <summary>
		/// One day's result. A missing key leaves the default: null text, FAILURE (0) and scores of
		/// 0.
		/// </summary>
		internal class DateResultData
		{
			internal string dateText;
			internal RESULT result;
			internal int finishedScore;
			internal int goalScore;

			internal List<WaveResultData> waveDataList = new List<WaveResultData>();

			internal DateResultData(IDictionary<string, object> data)
			{
				object obj;
				if (data.TryGetValue("day", out obj))
				{
					this.dateText = obj.ToString();
				}

				if (data.TryGetValue("success", out obj))
				{
					// int.Parse throws on a non-numeric value, and the number is cast to RESULT
					// without a range check.
					this.result = (RESULT)int.Parse(obj.ToString());
				}

				if (data.TryGetValue("mhp", out obj))
				{
					this.goalScore = int.Parse(obj.ToString());
				}

				if (data.TryGetValue("hp", out obj))
				{
					this.finishedScore = int.Parse(obj.ToString());
				}

				if (data.TryGetValue("waves", out obj))
				{
					this.waveDataList.Clear();
					this.waveDataList.AddRange((obj as object[]).Select(o => new WaveResultData(o as IDictionary<string, object>)));
				}
			}
		}

		/// <summary>
		/// 一日分の結果ビュー
		/// </summary>
		[Serializable]
		private class DateResultView
		{
			#region Serialize field
			[SerializeField]
			private GameObject baseObject;
			[SerializeField]
			private UIScrollView scrollView;
			[SerializeField]
			private GameObject prefab;
			#endregion

			private List<DateResultData> resultDataList = new List<DateResultData>();
			/// <summary>
			/// Handed to every row so its detail button can open that day's waves.
			/// </summary>
			private Action<DateResultData> detailButtonCallback;

			internal void Init(IEnumerable<DateResultData> data, Action<DateResultData> detailButtonCallback)
			{
				this.resultDataList.Clear();
				this.resultDataList.AddRange(data);

				this.detailButtonCallback = detailButtonCallback;
			}

			internal void Show()
			{
				this.baseObject.SetActive(true);
				
				// Rebuilds the scroll list from resultDataList, with OnInitializeItem filling each
				// row.
				Commons.ScrollViewUtility.SetScrollView(this.scrollView, this.prefab, this.resultDataList, OnInitializeItem, 10);
			}

			internal void Hide()
			{
				this.baseObject.SetActive(false);
			}

			void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
			{
				// realIndex is the position in resultDataList; wrapIndex is not used.
				obj.GetComponent<ProtectHistoryDatePrefab>().Init(resultDataList[realIndex], detailButtonCallback);
			}
		}

		/// <summary>
		/// One wave's result, parsed with the same rules as DateResultData: missing keys leave
		/// defaults and bad numbers throw.
		/// </summary>
		internal class WaveResultData
		{
			internal RESULT result;
			internal string periodText;
			internal string scoreName;
			internal int score;
			internal string totalName;
			internal int total;

			internal WaveResultData(IDictionary<string, object> data)
			{
				object obj;
				if (data.TryGetValue("success", out obj))
				{
					this.result = (RESULT)int.Parse(obj.ToString());
				}

				if (data.TryGetValue("period", out obj))
				{
					this.periodText = obj.ToString();
				}

				if (data.TryGetValue("scorename", out obj))
				{
					this.scoreName = obj.ToString();
				}

				if (data.TryGetValue("score", out obj))
				{
					this.score = int.Parse(obj.ToString());
				}

				if (data.TryGetValue("totalname", out obj))
				{
					this.totalName = obj.ToString();
				}

				if (data.TryGetValue("total", out obj))
				{
					this.total = int.Parse(obj.ToString());
				}
			}
		}

		/// <summary>
		/// 各決算時の結果ビュー
		/// </summary>
		[Serializable]
		private class WaveResultView
		{
			#region Serialize field
			[SerializeField]
			private GameObject baseObject;
			[SerializeField]
			private ProtectHistoryDatePrefab headerViewer;
			[SerializeField]
			private UIScrollView scrollView;
			[SerializeField]
			private GameObject prefab;
			#endregion

			private DateResultData data;

			internal void Show(DateResultData data)
			{
				this.data = data;
				this.baseObject.SetActive(true);

				// The header reuses the day row prefab with a null callback, which hides its
				// detail button.
				this.headerViewer.Init(data, null);

				// Rows here come from the chosen day's waveDataList, which is kept in data so
				// OnInitializeItem can index it.
				Commons.ScrollViewUtility.SetScrollView(this.scrollView, this.prefab, data.waveDataList, OnInitializeItem, 10);
			}

			internal void Hide()
			{
				this.baseObject.SetActive(false);
			}

			void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
			{
				obj.GetComponent<ProtectHistoryWavePrefab>().Init(data.waveDataList[realIndex]);
			}
		}
	}

	/// <summary>
	/// 結果一覧で作るPrefabの管理クラス
	/// </summary>
	class ProtectHistoryDatePrefab : MonoBehaviour
	{
		/// <summary>
		/// Gauge width in pixels when finishedScore equals goalScore.
		/// </summary>
		private const int scoreGaugeLength = 252;

		#region Serialize field
		[SerializeField]
		private UILabel dateLabel;
		[SerializeField]
		private GameObject successMark;
		[SerializeField]
		private GameObject failureMark;
		[SerializeField]
		private UISprite scoreGauge;
		[SerializeField]
		private GameObject detailButton;
		#endregion

		private ProtectHistory.DateResultData data;
		private Action<ProtectHistory.DateResultData> detailButtonCallback;

		internal void Init(ProtectHistory.DateResultData data, Action<ProtectHistory.DateResultData> detailButtonCallback)
		{
			this.data = data;
			this.dateLabel.text = data.dateText;
			this.successMark.SetActive(data.result == ProtectHistory.RESULT.SUCCESS);
			this.failureMark.SetActive(data.result == ProtectHistory.RESULT.FAILURE);
			// The width scales with the score ratio, for example 50 of 200 gives 0.25 * 252 = 63.
			// A score above the goal gives a width over 252.
			this.scoreGauge.width = (int)(scoreGaugeLength * ((float)data.finishedScore / (float)data.goalScore));
			// The detail button is visible only when there is an action for it.
			this.detailButton.SetActive(detailButtonCallback != null);
			this.detailButtonCallback = detailButtonCallback;
		}

		/// <summary>
		/// 詳細ボタンをタップした時の呼び出しメソッド
		/// </summary>
		public void OnTapDetailButton()
		{
			if (detailButtonCallback != null)
			{
				detailButtonCallback(this.data);
			}
		}
	}

	/// <summary>
	/// 結果一覧で作るPrefabの管理クラス
	/// </summary>
	class ProtectHistoryWavePrefab : MonoBehaviour
	{
		#region Serialize field
		[SerializeField]
		private GameObject successMark;
		[SerializeField]
		private GameObject failureMark;
		[SerializeField]
		private UILabel periodLabel;
		[SerializeField]
		private UILabel scoreNameLabel;
		[SerializeField]
		private UILabel scoreLabel;
		[SerializeField]
		private UILabel totalNameLabel;
		[SerializeField]
		private UILabel totalLabel;
		#endregion

		private ProtectHistory.WaveResultData data;

		internal void Init(ProtectHistory.WaveResultData data)
		{
			this.data = data;
			// Marks follow the same rule as the day rows, so an undecided wave shows neither.
			this.successMark.SetActive(data.result == ProtectHistory.RESULT.SUCCESS);
			this.failureMark.SetActive(data.result == ProtectHistory.RESULT.FAILURE);
			this.periodLabel.text = data.periodText;
			this.scoreNameLabel.text = data.scoreName;
			this.scoreLabel.text = data.score.ToString();
			this.totalNameLabel.text = data.totalName;
			this.totalLabel.text = data.total.ToString();
		}
	}
}
