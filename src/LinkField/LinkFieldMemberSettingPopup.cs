/*
 * Lets the user view and edit which users fill the boss and member slots of a link-field party.
 * Show requests the current member list and edit permission, waits for the shared loader to fetch
 * icons, then Open displays the read-only group. The setting button switches to the edit group,
 * which works on copies of the members, and Init wires its boss and member toggle rules. The
 * decision button posts each member not set to NONE with its position type and shows the result
 * alert. On success it returns to show mode with the list the server sent back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LinkField
{
	public class LinkFieldMemberSettingPopup : MonoBehaviour
	{
		/// <summary>
		/// Read-only layout: one boss slot plus a fixed set of member prefabs filled in order.
		/// </summary>
		[Serializable]
		private class ShowModeGroup
		{
			[SerializeField] private GameObject						baseObject;

			[SerializeField] private UIScrollView					scrollView;

			[SerializeField] private UITable						memberPrefabTable;

			[SerializeField] private LinkFieldMemberSettingPrefab	bossPrefab;

			[SerializeField] private GameObject						memberMark;

			[SerializeField] private List<LinkFieldMemberSettingPrefab>	memberPrefabs;

			[SerializeField] private GameObject						memberSettingButton;

			private List<SettingMember>	members;

			private CharacterIconAsset iconAsset;

			internal bool ActiveSelf { get { return baseObject.activeSelf; } }

			internal void Init(AssetBundleLoader loader)
			{
				iconAsset = new CharacterIconAsset(loader);
			}

			internal void Show(List<SettingMember> members, bool isEnableToSetMember)
			{
				this.members = members;

				baseObject.SetActive(true);
				memberSettingButton.SetActive(isEnableToSetMember);

				// If there is no boss, bossPrefab is left as it was last initialized.
				var boss = members.FirstOrDefault(m => m.posType == SettingMember.PositionType.BOSS);
				if (boss != null)
				{
					bossPrefab.Init(boss, iconAsset, isShownButton: false);
				}

				// Members fill prefabs in order; unused prefabs are hidden and members beyond the
				// prefab count are not shown. For example, 3 members with 9 prefabs shows 3 rows
				// and hides 6.
				var memberDataList = members.Where(m => m.posType == SettingMember.PositionType.MEMBER).ToArray();
				int i = 0;
				memberMark.SetActive(memberDataList.Length > 0);
				foreach (var memberPrefab in memberPrefabs)
				{
					if (i < memberDataList.Length)
					{
						memberPrefab.gameObject.SetActive(true);
						memberPrefab.Init(memberDataList[i], iconAsset, isShownButton: false);
					}
					else
					{
						memberPrefab.gameObject.SetActive(false);
					}
					i++;
				}
				// Repositioning runs after the activation changes so the table lays out only
				// visible rows; the scroll view is then reset to its start.
				memberPrefabTable.Reposition();

				scrollView.ResetPosition();
			}

			internal void Hide()
			{
				baseObject.SetActive(false);
			}			
		}

		/// <summary>
		/// Scrolling list of every candidate with boss and member toggle buttons, working on copies
		/// of the popup's members.
		/// </summary>
		[Serializable]
		private class EditModeGroup
		{
			[SerializeField] private GameObject						baseObject;

			[SerializeField] private UIScrollView					scrollView;

			[SerializeField] private GameObject						prefab;

			[SerializeField] private UILabel						bossStatusLabel;

			[SerializeField] private UILabel						memberStatusLabel;

			/// <summary>
			/// Created in Init, filled in Show, and read by OnTapDecisionButton to build the
			/// request.
			/// </summary>
			internal List<SettingMember>							editableMemberDatalist { get; private set; }

			internal Action<LinkFieldMemberSettingPrefab, List<SettingMember>>	onTapSetBossButton;

			internal Action<LinkFieldMemberSettingPrefab, List<SettingMember>>	onTapSetMemberButton;

			private CharacterIconAsset iconAsset;

			internal bool ActiveSelf { get { return baseObject.activeSelf; } }

			internal void Init(AssetBundleLoader loader)
			{
				iconAsset = new CharacterIconAsset(loader);
				
				editableMemberDatalist = new List<SettingMember>();
			}

			internal void Show(List<SettingMember> members)
			{
				editableMemberDatalist.Clear();
				// The copies let toggles change positions without touching the popup's members
				// list; that list only changes from a server response.
				editableMemberDatalist.AddRange(members.Select(m => m.Copy()));

				baseObject.SetActive(true);
				Commons.ScrollViewUtility.SetScrollView<SettingMember>(scrollView, prefab, editableMemberDatalist, OnInitializeItem, 8);

				UpdateStatusLabel();
			}

			internal void Hide()
			{
				baseObject.SetActive(false);
			}

			/// <summary>
			/// realIdx indexes the edit list. Each tap passes the row and the whole list to the
			/// popup's rule, then refreshes the count labels.
			/// </summary>
			private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
			{
				var item = obj.GetComponent<LinkFieldMemberSettingPrefab>();
				item.Init(editableMemberDatalist[realIdx], iconAsset, isShownButton: true);
				item.onTapSetBossButton = (instancePrefab) => {
					if (onTapSetBossButton != null)
					{
						onTapSetBossButton(instancePrefab, editableMemberDatalist);
					}
					UpdateStatusLabel();
				};
				item.onTapSetMemberButton = (instancePrefab) => {
					if (onTapSetMemberButton != null)
					{
						onTapSetMemberButton(instancePrefab, editableMemberDatalist);
					}
					UpdateStatusLabel();
				};
			}

			private void UpdateStatusLabel()
			{
				var bossCount = editableMemberDatalist.Count(m => m.posType == SettingMember.PositionType.BOSS);
				bossStatusLabel.text = string.Format("{0}/1", bossCount);
				bossStatusLabel.color = bossCount > 0 ? Color.white : Color.red;

				var memberCount = editableMemberDatalist.Count(m => m.posType == SettingMember.PositionType.MEMBER);
				// Members are capped at min(10, candidates) - 1. For example, 6 candidates gives
				// "n/5" and 15 gives "n/9". Each label turns red while its count is 0.
				memberStatusLabel.text = string.Format("{0}/{1}", memberCount, Mathf.Min(10, editableMemberDatalist.Count) - 1);
				memberStatusLabel.color = memberCount > 0 ? Color.white : Color.red;
			}
		}

		[SerializeField] private ShowModeGroup			showModeGroup;

		[SerializeField] private EditModeGroup			editModeGroup;

		/// <summary>
		/// Set before the first member request completes.
		/// </summary>
		internal bool isInited { get; private set; }

		private AssetBundleLoader loader;

		private CharacterIconAsset iconAsset;

		/// <summary>
		/// Server-side member list; replaced only by a Show response or a decision response that
		/// carries "member".
		/// </summary>
		private List<SettingMember> members = new List<SettingMember>();

		private bool isEnableToEdit;

		private bool isSuccess;

		private void Close()
		{
			gameObject.SetActive(false);
		}

		internal void Init(AssetBundleLoader loader)
		{
			this.loader = loader;

			iconAsset = new CharacterIconAsset(loader);

			isInited = true;

			// A NONE or MEMBER row becomes BOSS only if no boss exists yet, and tapping a BOSS row
			// clears it. This keeps at most one boss.
			editModeGroup.onTapSetBossButton = (item, editableMemberListData) => {
				switch(item.data.posType)
				{
					case (SettingMember.PositionType.NONE):
					case (SettingMember.PositionType.MEMBER):
						if (editableMemberListData.Count(m => m.posType == SettingMember.PositionType.BOSS) == 0)
						{
							item.SetPositionType(SettingMember.PositionType.BOSS);
						}
						break;
					case (SettingMember.PositionType.BOSS):
						item.SetPositionType(SettingMember.PositionType.NONE);
						break;
				}
			};
			// A row becomes MEMBER only while the member count is below min(10, candidates) - 1.
			// For example, 4 candidates allows 3 members. Tapping a MEMBER row clears it.
			editModeGroup.onTapSetMemberButton = (item, editableMemberListData) => {
				switch(item.data.posType)
				{
					case (SettingMember.PositionType.NONE):
					case (SettingMember.PositionType.BOSS):
						if (editableMemberListData.Count(m => m.posType == SettingMember.PositionType.MEMBER) < Mathf.Min(10, editableMemberListData.Count) - 1)
						{
							item.SetPositionType(SettingMember.PositionType.MEMBER);
						}
						break;
					case (SettingMember.PositionType.MEMBER):
						item.SetPositionType(SettingMember.PositionType.NONE);
						break;
				}
			};

			Show();
		}

		internal void Show()
		{
			// Cleared before the request, so the response repopulates the list from scratch.
			members.Clear();

			var service = new ProtocolService.DefaultService { url = "linkfield/member/" };
			service.onRecieveResponse += (response) => {
				
				var param = response.responseObject.param;
				// rcode 0 means editing is allowed; any other code disables it, and a missing
				// rcode keeps the previous value.
				if (param.ContainsKey("rcode")) 	isEnableToEdit	= int.Parse(param["rcode"].ToString()) == 0;
				if (param.ContainsKey("member"))	
					members.AddRange(((object[])param["member"]).Select(p => new SettingMember(p as Dictionary<string, object>, iconAsset)));

				loader.onLoad.Add(new EventDelegate(() => {
					loader.onLoad.Clear();
					
					showModeGroup.Init(loader);
					editModeGroup.Init(loader);
					// The groups are created only after the icons queued by the SettingMember
					// constructors have loaded.
					Open();
				})); 
				loader.Load(true);
			};
			ProtocolManager.Request(service);
		}

		private void Open()
		{
			gameObject.SetActive(true);

			showModeGroup.Show(members, isEnableToEdit);
			editModeGroup.Hide();
		}

		public void OnTapMemberSettingButton()
		{
			showModeGroup.Hide();
			editModeGroup.Show(members);
		}

		public void OnTapDecisionButton()
		{
			var service = new ProtocolService.DefaultService { url = "linkfield/member/setting/" };
			// Rows left at NONE are omitted; type is sent as the enum's integer, 1 for MEMBER and
			// 2 for BOSS.
			service.requestObject.param.Add("member", editModeGroup.editableMemberDatalist
				.Where(m => m.posType != SettingMember.PositionType.NONE)
				.Select(m => {
					var dict = new Dictionary<string, object>();
					dict.Add("uid", m.uid);
					dict.Add("type", (int)m.posType);

					return dict;
				}).ToArray()
			);
			service.onRecieveResponse += (response) => {
				var param = response.responseObject.param;
				var tips = string.Empty;
				if (param.ContainsKey("rcode"))
				{
					isSuccess = false;
					// rcode 0 reports success, 2 and 3 get specific messages, and any other code
					// gets the generic failure message.
					switch(int.Parse(param["rcode"].ToString()))
					{
						default:
							tips = Localization.Get("LF_CANT_SETTING");
							break;
						case 2:
							tips = Localization.Get("LF_CANT_SETTING_AUTH");
							break;
						case 3:
							tips = Localization.Get("LF_INVALID_SETTING");
							break;
						case 0:
							tips = Localization.Get("LF_SUCCESSED_REGISTER");
							isSuccess = true;
							break;
					}

					Alert.cautionDesc = tips;
				}

				if (param.ContainsKey("member"))
				{
					members.Clear();
					members.AddRange(((object[])param["member"]).Select(p => new SettingMember(p as Dictionary<string, object>, iconAsset)));
				}

				loader.onLoad.Add(new EventDelegate(() => {
					loader.onLoad.Clear();

					MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);

					// The alert is added for every response; only on success does the popup return
					// to show mode, otherwise edit mode stays open with the user's edits.
					if (isSuccess)
					{
						showModeGroup.Show(members, isEnableToEdit);
						editModeGroup.Hide();
					}
				})); 
				loader.Load(true);
			};
			ProtocolManager.Request(service);
		}

		public void OnTapReturnButton()
		{
			// In edit mode, returning re-requests the list; Open then hides the edit group and
			// shows the server's data, discarding the edits.
			if (editModeGroup.ActiveSelf)
			{
				Show();
			}
			else
			{
				showModeGroup.Hide();
				editModeGroup.Hide();
				Close();
			}
		}
	}
}
