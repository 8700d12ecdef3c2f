/*
 * Two-pane popup for link field results. Init fetches the results for each round, newest round
 * first, and shows them in the result list pane. Tapping a row calls the MVP pane's Show with that
 * round. The MVP pane requests that round's rankings, turns each breaker, point-getter and sparker
 * entry into an MvpData while queuing character icons, and shows its list once the loader
 * finishes. The two panes are not shown together: each pane's Show sets isShowingMVP, whose setter
 * hides the other pane. The MVP pane keeps the last round it fetched and reuses that list when the
 * same round is tapped again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LinkField {
	public class LinkFieldResultPopup : MonoBehaviour {

		[SerializeField]
		ResultListView resultListView;

		[SerializeField]
		MvpMemberView mvpMemberView;

		AssetBundleLoader loader;

		List<LinkFieldResult> resultDataList = new List<LinkFieldResult> ();

		/// <summary>
		/// Serialized pane holding the round list. Its rows call showMvpList with their round's
		/// data.
		/// </summary>
		[System.Serializable]
		class ResultListView {

			[SerializeField]
			LinkFieldResultPopup parent;


			[SerializeField]
			GameObject baseObject;

			[SerializeField]
			UIScrollView scrollView;

			[SerializeField]
			GameObject prefab;


			Action<LinkFieldResult> showMvpList;

			List<LinkFieldResult> resultDataList = new List<LinkFieldResult> ();

			internal bool isInited { get; private set; }


			/// <summary>
			/// Keeps a reference to the popup's own list, so when the popup clears and refills that
			/// list, the change shows here without another Init.
			/// </summary>
			internal void Init (List<LinkFieldResult> resultDataList, Action<LinkFieldResult> showMvpList) {
				this.resultDataList = resultDataList;
				this.showMvpList = showMvpList;

				isInited = true;
			}

			internal void Show () {
				baseObject.SetActive (true);

				Commons.ScrollViewUtility.SetScrollView (scrollView, prefab, resultDataList, OnInitializeItem, 7);

				parent.isShowingMVP = false;
			}

			internal void Hide () {
				baseObject.SetActive (false);
			}


			void OnInitializeItem (GameObject obj, int wrapIdx, int realIdx) {
				obj.GetComponent <LinkFieldResultPrefab> ().Init (resultDataList [realIdx], showMvpList);
			}
		}


		[System.Serializable]
		internal class MvpMemberView {

			[SerializeField]
			LinkFieldResultPopup parent;


			[SerializeField]
			GameObject baseObject;

			[SerializeField]
			UIScrollView scrollView;

			[SerializeField]
			GameObject prefab;


			AssetBundleLoader loader;

			CharacterIconAsset iconAsset;


			LinkFieldResult oldData;

			List<MvpData> mvpDataList = new List<MvpData> ();

			internal enum MVP_TYPE {
				NONE = 0,
				BREAKER,
				POINT_GETTER,
				SPARKER
			}

			/// <summary>
			/// One row of the MVP list. A null dictionary builds a placeholder with hasData false,
			/// which is used when the server sends no entries for a category. Missing keys leave
			/// their fields at default values.
			/// </summary>
			internal class MvpData {
				internal MVP_TYPE mvpType { get; private set; }

				internal bool hasData { get; private set; }

				internal int rank { get; private set; }

				internal string uid { get; private set; }

				internal string name { get; private set; }

				internal int title1 { get; private set; }

				internal int title2 { get; private set; }

				internal CharacterIconBase.Data charData { get; private set; }

				internal long val { get; private set; }

				internal bool isFirst;


				internal MvpData (MVP_TYPE mvpType, IDictionary<string, object> data, CharacterIconAsset iconAsset) {
					this.mvpType = mvpType;

					hasData = data != null;

					if (hasData) {

						object obj;

						if (data.TryGetValue ("rank", out obj)) {
							rank = int.Parse (obj.ToString ());
						}

						if (data.TryGetValue ("uid", out obj)) {
							uid = obj.ToString ();
						}

						if (data.TryGetValue ("name", out obj)) {
							name = obj.ToString ();
						}

						if (data.TryGetValue ("title1", out obj)) {
							title1 = int.Parse (obj.ToString ());
						}

						if (data.TryGetValue ("title2", out obj)) {
							title2 = int.Parse (obj.ToString ());
						}

						if (data.TryGetValue ("char", out obj)) {
							charData = new CharacterIconBase.Data (obj as IDictionary<string, object>);
						}

						if (data.TryGetValue ("val", out obj)) {
							val = long.Parse (obj.ToString ());
						}

						// Only entries whose character has a non-zero master id queue an icon, so
						// the loader fetches icons just for rows that show one.
						if (iconAsset != null && charData != null && charData.mid != 0) {
							iconAsset.AddLoadMasterId (charData.mid);
						}
					}
				}
			}


			internal void Init (AssetBundleLoader loader) {
				this.loader = loader;
				iconAsset = new CharacterIconAsset (loader);
			}

			internal void Show (LinkFieldResult resultData) {
				// The first tap or a different round fetches again. Tapping the same round again
				// redraws the kept list without a request.
				if (oldData == null || oldData.round != resultData.round) {
					oldData = resultData;

					mvpDataList.Clear ();

					var serv = new ProtocolService.DefaultService ();
					serv.url = "linkfield/result/ranking/";
					serv.requestObject.param.Add ("round", resultData.round);

					serv.onRecieveResponse += response => {

						var data = response.responseObject.param;

						object obj;
						if (data.TryGetValue ("breaker", out obj)) {
							mvpDataList.AddRange (
								(obj as object[])
									.Select (o => new MvpData (MVP_TYPE.BREAKER, o as IDictionary<string, object>, iconAsset))
							);
						} else {
							mvpDataList.Add (new MvpData (MVP_TYPE.BREAKER, null, null));
						}

						if (data.TryGetValue ("pointgetter", out obj)) {
							mvpDataList.AddRange (
								(obj as object[])
									.Select (o => new MvpData (MVP_TYPE.POINT_GETTER, o as IDictionary<string, object>, iconAsset))
							);
						} else {
							mvpDataList.Add (new MvpData (MVP_TYPE.POINT_GETTER, null, null));
						}

						if (data.TryGetValue ("sparker", out obj)) {
							mvpDataList.AddRange (
								(obj as object[])
									.Select (o => new MvpData (MVP_TYPE.SPARKER, o as IDictionary<string, object>, iconAsset))
							);
						} else {
							mvpDataList.Add (new MvpData (MVP_TYPE.SPARKER, null, null));
						}


						// Rows are added grouped by type in breaker, point-getter, sparker order.
						// Flagging each row whose type differs from the row before marks the head
						// of each group, and starting from NONE makes the very first row a head.
						var mvpType = MVP_TYPE.NONE;
						foreach (var mvpData in mvpDataList) {
							if (mvpType != mvpData.mvpType) {
								mvpData.isFirst = true;
								mvpType = mvpData.mvpType;
							}
						}


						// The handler clears onLoad itself, so later Load calls do not show this
						// pane again.
						loader.onLoad.Add (new EventDelegate (() => {
							loader.onLoad.Clear ();

							baseObject.SetActive (true);

							Commons.ScrollViewUtility.SetScrollView (scrollView, prefab, mvpDataList, OnInitializeItem, 10);


							parent.isShowingMVP = true;
						}));

						loader.Load ();
					};

					ProtocolManager.Request (serv);

				}
				else {
					baseObject.SetActive (true);


					Commons.ScrollViewUtility.SetScrollView (scrollView, prefab, mvpDataList, OnInitializeItem, 7);


					parent.isShowingMVP = true;
				}
			}

			internal void Hide () {
				baseObject.SetActive (false);
			}


			void OnInitializeItem (GameObject obj, int wrapIdx, int realIdx) {
				obj.GetComponent <LinkFieldMVPPrefab> ().Init (iconAsset, mvpDataList [realIdx]);
			}
		}

		internal bool isInited { get; private set; }
		/// <summary>
		/// Write-only switch: true hides the result list and false hides the MVP pane. It does not
		/// show anything itself.
		/// </summary>
		internal bool isShowingMVP {
			set {
				if (value) {
					resultListView.Hide ();
				} else {
					mvpMemberView.Hide ();
				}
			}
		}


		internal void Init (AssetBundleLoader loader) {
			this.loader = loader;
			isInited = true;

			mvpMemberView.Init (loader);

			var serv = new ProtocolService.DefaultService ();
			serv.url = "linkfield/result/";
			serv.onRecieveResponse += response => {
				var data = response.responseObject.param;

				resultDataList.Clear ();

				object obj;
				// Rounds are sorted in descending order so the newest round is at the top of the
				// list.
				if (data.TryGetValue ("result", out obj)) {
					resultDataList.AddRange (
						(obj as object[])
							.Select (o => new LinkFieldResult (o as IDictionary<string, object>))
							.OrderByDescending (r => r.round)
					);
				}

				Show ();
			};

			ProtocolManager.Request (serv);
		}

		internal void Show () {
			gameObject.SetActive (true);

			// Show always opens on the result list with the MVP pane hidden. Only the first Show
			// hands the list and the callback to the result pane.
			mvpMemberView.Hide ();

			if (!resultListView.isInited) {
				resultListView.Init (resultDataList, mvpMemberView.Show);
			}

			resultListView.Show ();
		}

		internal void Hide () {
			gameObject.SetActive (false);
		}


		public void OnTapReturnToFirstViewButton () {
			Hide ();
		}

		public void OnTapReturnToResultButton () {
			resultListView.Show ();
		}
	}
}
