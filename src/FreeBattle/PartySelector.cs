/*
 * Lays out one PartyContainer and one toggle for each BattlePartyData in a scroll grid that
 * centers on a child, and keeps each in a ContainerInfo in actives. Each container and toggle is
 * named with its list index as text, and every lookup parses that name back into an index into
 * actives. Selection follows centering: centerOnChild's onCenter callback is OnCenter, which
 * updates the title, the toggle and the arrows. Toggle presses and left or right presses only ask
 * centerOnChild to center a container. GetPartyID reads the pid of whichever container is
 * centered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FreeBattle
{
	/// <summary>
	/// パーティ一覧選択
	/// </summary>
	public class PartySelector : MonoBehaviour
	{
		/// <summary>
		/// スクロールビュー
		/// </summary>
		[SerializeField]
		private UIScrollView scrollView = null;

		/// <summary>
		/// 格納グリッド
		/// </summary>
		[SerializeField]
		private UIGrid grid = null;

		/// <summary>
		/// トグルグリッド
		/// </summary>
		[SerializeField]
		private UIGrid toggleGrid = null;

		/// <summary>
		/// パーティタイトルラベル
		/// </summary>
		[SerializeField]
		private UILabel titleLabel = null;

		/// <summary>
		/// パーティプレハブ
		/// </summary>
		[SerializeField]
		private GameObject partyPrefab = null;

		/// <summary>
		/// トグルプレハブ
		/// </summary>
		[SerializeField]
		private GameObject togglePrefab = null;

		/// <summary>
		/// 左矢印
		/// </summary>
		[SerializeField]
		private ArrowButton leftArrow = null;

		/// <summary>
		/// 右矢印
		/// </summary>
		[SerializeField]
		private ArrowButton rightArrow = null;

		/// <summary>
		/// 中央寄せコンポーネント
		/// </summary>
		private UICenterOnChild _centerOnChild;
		private UICenterOnChild centerOnChild
		{
			get
			{
				// Looked up from grid on first use and then cached.
				return (_centerOnChild ?? (_centerOnChild = grid.GetComponent<UICenterOnChild>()));
			}
		}

		/// <summary>
		/// 表示中のオブジェクト達
		/// </summary>
		private List<ContainerInfo> actives = new List<ContainerInfo>();

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="parties">パーティリスト</param>
		/// <param name="group">トグルグループ</param>
		public void Init(List<BattlePartyData> parties, CharacterIconAsset asset, int group)
		{
			// OnCenter is the single place where the title, toggle and arrows are updated when a
			// container is centered.
			centerOnChild.onCenter = OnCenter;
			actives.Clear();

			// Children of both grids are destroyed, so calling Init again rebuilds the list from
			// parties alone.
			NGUITools.DestroyChildren(grid.transform);
			NGUITools.DestroyChildren(toggleGrid.transform);
			for (int i = 0; i < parties.Count; ++i)
			{
				BattlePartyData data = parties[i];


				PartyContainer container = NGUITools.AddChild(grid.gameObject, partyPrefab).GetComponent<PartyContainer>();
				UIToggle toggle = NGUITools.AddChild(toggleGrid.gameObject, togglePrefab).GetComponent<UIToggle>();
				container.Init(data.charas, asset);
				// Names carry the list index that OnCenter, OnPressToggle, UpdateArrow,
				// OnPressButton and GetPartyID parse, so the names and the order of actives must
				// stay in step.
				container.name = i.ToString();
				toggle.name = i.ToString();
				// Toggles sharing a group act as one set: turning one on turns the others off.
				toggle.group = group;
				var button = toggle.GetComponent<UIButton>();
				// The button calls OnPressToggle by method name, with this toggle as its argument,
				// which is why that method is public.
				var del = new EventDelegate();
				del.target = this;
				del.methodName = "OnPressToggle";
				del.parameters[0].obj = toggle;
				EventDelegate.Set(button.onClick, del);

				actives.Add(new ContainerInfo(container, toggle, data));
			}

			// Layout is repositioned before the scroll view is reset, so the reset uses the final
			// positions.
			toggleGrid.Reposition();
			grid.Reposition();
			scrollView.ResetPosition();

			// With no parties, nothing is selected or centered and the arrows are left as they
			// were.
			if (actives.Count > 0)
			{
				ContainerInfo info = actives[0];
				foreach (var a in actives)
				{
					// instantTween is on only while the first toggle is set, so the first
					// selection skips its animation.
					a.toggle.instantTween = true;
				}
				info.toggle.value = true;
				foreach (var a in actives)
				{
					a.toggle.instantTween = false;
				}
				centerOnChild.CenterOn(info.container.transform);
			}
		}

		/// <summary>
		/// 中央に来たときのコールバック
		/// </summary>
		/// <param name="obj">対象オブジェクト</param>
		private void OnCenter(GameObject obj)
		{
			// A null centered object is ignored.
			if (obj != null)
			{
				int index = int.Parse(obj.name);
				ContainerInfo info = actives[index];

				// An empty name falls back to the numbered format with pid.
				if (string.IsNullOrEmpty(info.data.name))
				{
					titleLabel.text = Localization.Format("BTL_PARTY_NO_FORMAT", info.data.pid);
				}
				else
				{
					titleLabel.text = info.data.name;

				}

				info.toggle.value = true;

				UpdateArrow();
			}
		}

		/// <summary>
		/// トグルを押下したときのコールバック
		/// </summary>
		/// <param name="toggle"></param>
		public void OnPressToggle(UIToggle toggle)	// use by message
		{
			int index = int.Parse(toggle.name);
			centerOnChild.CenterOn(actives[index].container.transform);
		}

		/// <summary>
		/// 矢印の有効状態を更新
		/// </summary>
		private void UpdateArrow()
		{
			GameObject target = centerOnChild.centeredObject;
			if (target == null)
			{
				return;
			}
			int index = int.Parse(target.name);
			// With three parties, index 0 hides the left arrow, index 2 hides the right one and
			// index 1 shows both; a single party hides both.
			leftArrow.SetActive(index > 0);
			rightArrow.SetActive(index < (actives.Count - 1));
		}

		/// <summary>
		/// 左右押下した際のコールバック
		/// </summary>
		/// <param name="go"></param>
		public void OnPressButton(GameObject go)	// use by message
		{
			GameObject src = centerOnChild.centeredObject;
			if (src == null)
			{
				return;
			}

			int curr = int.Parse(src.name);
			int next = curr;
			// Only objects named "left" or "right" move the selection; any other name leaves next
			// equal to curr, and nothing happens.
			if (go.name == "left")
			{
				next = curr - 1;
			}
			else if (go.name == "right")
			{
				next = curr + 1;
			}

			if (next != curr)
			{
				// At either end the step is dropped instead of wrapping around.
				if (next >= 0 && next < actives.Count)
				{
					centerOnChild.CenterOn(actives[next].container.transform);
				}
			}
		}

		/// <summary>
		/// 選択中のパーティIDの取得
		/// </summary>
		/// <returns>リストに無い場合は 0 を返す</returns>
		public long GetPartyID()
		{
			GameObject obj = centerOnChild.centeredObject;
			// Returns 0 when nothing is centered.
			return (obj != null) ? actives[int.Parse(obj.name)].data.pid : 0;
		}

		/// <summary>
		/// コンテナ、トグル、パーティデータを保持するクラス
		/// </summary>
		public class ContainerInfo
		{
			/// <summary>
			/// コンテナ
			/// </summary>
			public PartyContainer container;

			/// <summary>
			/// トグル
			/// </summary>
			public UIToggle toggle;

			/// <summary>
			/// パーティデータ
			/// </summary>
			public BattlePartyData data;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="container">コンテナ</param>
			/// <param name="toggle">トグル</param>
			/// <param name="data">パーティデータ</param>
			public ContainerInfo(PartyContainer container, UIToggle toggle, BattlePartyData data)
			{
				this.container = container;
				this.toggle = toggle;
				this.data = data;
			}
		}
	}
}
