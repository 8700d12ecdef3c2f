using UnityEngine;

namespace Commons {
	/// <summary>
	/// A wheel picker prefab: a scroll view whose grid wraps its children endlessly
	/// (UIWrapContentEx) and centres one of them (UICenterOnChild). Both sit on the grid.
	/// </summary>
	public class WrapContentPanel : MonoBehaviour {

		[SerializeField]
		private UIScrollView _scrollView;
		[SerializeField]
		private UIGrid _grid;

		private UIWrapContentEx _wrapContent;
		private UICenterOnChild _centerOnChild;

		public UIScrollView scrollView {
			get { return _scrollView; }
		}

		public UIGrid grid {
			get { return _grid; }
		}

		public UIWrapContentEx wrapContent {
			get { return _wrapContent ?? (_wrapContent = _grid.GetComponent<UIWrapContentEx>()); }
		}

		public UICenterOnChild centerOnChild {
			get { return _centerOnChild ?? (_centerOnChild = _grid.GetComponent<UICenterOnChild>()); }
		}
	}
}
