using UnityEngine;

namespace Tournament
{
	/// <summary>
	/// One row of the past titles list: an area's tournament and the player's rank in it.
	/// </summary>
	public class TitleItem : MonoBehaviour
	{
		public class ItemInfo
		{
			public int aid;
			public string name = string.Empty;
			public int total;
			public int local;
			/// <summary>
			/// The player's rank, 0 when they did not enter.
			/// </summary>
			public int trophy;
		}

		public delegate void OnClick(TitleItem item);

		[SerializeField]
		private UILabel titleLabel;
		[SerializeField]
		private UILabel rankLabel;

		public OnClick onClick;

		private ItemInfo _data;

		public ItemInfo data
		{
			get
			{
				return _data;
			}
			set
			{
				_data = value;
				if (_data == null)
				{
					return;
				}
				titleLabel.text = Localization.Format("TNMT_AREA_ORDINAL_FORMAT", _data.name, _data.total);
				rankLabel.text = (_data.trophy > 0) ? Localization.Format("CMN_RANK_UNIT_FORMAT", _data.trophy) : "--";
			}
		}

		public void OnPressButton()
		{
			if (onClick != null)
			{
				onClick(this);
			}
		}
	}
}
