using UnityEngine;

namespace MultiBattle
{
	/// <summary>
	/// One bonus row: icon, title and a count shown as the localized cross sign followed by the
	/// number.
	/// </summary>
	public class MultiBattleBonusItem : MonoBehaviour
	{
		[SerializeField] UILabel descLabel;

		[SerializeField] UILabel numLabel;

		[SerializeField] MultiTypeIcon icon;

		public BonusData.Loaders loaders;

		private BattleBonus _data;
		public BattleBonus data
		{
			get
			{
				return _data;
			}
			// Assigning null hides the icon and clears both labels, so a row can be reused blank.
			set
			{
				_data = value;
				if (_data != null)
				{
					icon.gameObject.SetActive(true);
					icon.Init(loaders, _data.bonus, false);
					icon.AddOnTapToShowDetail(false);
					descLabel.text = _data.title;
					numLabel.text = Localization.Get("CMN_CROSS") + _data.bonus.num.ToString();
				}
				else
				{
					icon.gameObject.SetActive(false);
					descLabel.text = string.Empty;
					numLabel.text = string.Empty;
				}
			}
		}
	}
}
