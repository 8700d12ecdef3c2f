/*
 * Toggle for one search mode: a tap reports the configured type through onTapThisButton, and
 * OnResultTapThisButton tints the widget and label white when that type is selected, gray
 * otherwise.
 */
using UnityEngine;

namespace SearchGameData {
  public class SearchGameDataTypeToggleButton : MonoBehaviour {
    [SerializeField] SEARCH_TYPE searchType;
    [SerializeField] UIWidget button;
    [SerializeField] UILabel label;
    internal System.Action<SEARCH_TYPE> onTapThisButton;

    public void OnTapThisButton() {
      if (onTapThisButton != null) {
        onTapThisButton.Invoke(searchType);
      }
    }

    internal void OnResultTapThisButton(SEARCH_TYPE selectedType) {
      var selectColor = selectedType == searchType ? Color.white : Color.gray;
      label.color = button.color = selectColor;
    }
  }
}
