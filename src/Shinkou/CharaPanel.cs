/*
 * Holds the scroll view, grid, centering and wrap components of a character panel, with no
 * behaviour of its own.
 */
using UnityEngine;

namespace Shinkou
{
	public class CharaPanel : MonoBehaviour{
        public UIScrollView scrollView;
        public UIGrid grid;
        public UICenterOnChild centerOnChild;
        public UIWrapContent wrapContent;
    }
}
