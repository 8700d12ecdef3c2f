using UnityEngine;

namespace Commons {
	/// <summary>
	/// A user's title (称号), made of a front and a back title id, shown on one label.
	/// </summary>
	public class UserTitlePrefab : MonoBehaviour {

		[SerializeField]
		private UILabel titleLabel;

		public void Init(int title1, int title2) {
			Init(TitleData.GetTitle(title1, title2));
		}

		public void Init(TitleData titleData) {
			titleLabel.text = titleData != null ? titleData.name : string.Empty;
		}

		public void Clear() {
			titleLabel.text = string.Empty;
		}

		public string GetTitleText() {
			return titleLabel.text;
		}
	}
}
