using UnityEngine;

namespace MultiBattle
{
	/// <summary>
	/// One entry in the reward totals, an icon plus its count.
	/// </summary>
	public class MultiBattleTotalItem : MonoBehaviour
	{
		[SerializeField] MultiTypeIcon	icon;
		[SerializeField] UILabel		numLabel;

		public	BonusData.Loaders	loaders;
		private BonusData.Item			_data;
		public BonusData.Item data
		{
			get { return _data; }
			set
			{
				_data = value;

				if (_data != null)
				{
					icon.gameObject.SetActive(true);
					icon.Init(loaders, _data, false);
					icon.AddOnTapToShowDetail(false);
					// The count is prefixed by a localized mark, e.g. num 3 shows the mark
					// followed by 3.
					numLabel.text = Localization.Get("CMN_CROSS") + _data.num.ToString();
				}
				else
				{
					// Null data hides the icon and clears the count, so reused items show
					// nothing stale.
					icon.gameObject.SetActive(false);
					numLabel.text = string.Empty;
				}
			}
		}
	}
}
