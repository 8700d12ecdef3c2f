/*
 * Draws one reward row from an ItemInfo: an optional reward name, up to one icon per inspector
 * icon slot, a title-type item in its own container, and a divider chosen by whether the row ends
 * its reward. Rows are recycled, so the info setter first hides every icon and the title
 * container, then shows only what the new data needs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tournament
{
	public class RewardItem : MonoBehaviour
	{
		public class ItemInfo
		{
			public RewardBonusData bonus;
			public string title = string.Empty;
			public int fontsize;
			/// <summary>
			/// True on a reward's last row. It makes line1 show instead of line2.
			/// </summary>
			public bool term = true;

			public ItemInfo(string title, RewardBonusData bonus, bool term, int fontsize)
			{
				this.title = title;
				this.bonus = bonus;
				this.term = term;
				this.fontsize = fontsize;
			}
		}

		[Serializable]
		public class IconInfo
		{
			public GameObject container;
			public MultiTypeIcon icon;
			public UILabel num;
		}

		[Serializable]
		public class TitleInfo
		{
			public GameObject container;
			public UILabel title;
		}

		[SerializeField]
		private UILabel titleLabel;
		[SerializeField]
		private UITable table;
		[SerializeField]
		private TitleInfo title;
		[SerializeField]
		private GameObject line1;
		[SerializeField]
		private GameObject line2;
		[HideInInspector]
		public BonusData.Loaders loaders;
		private ItemInfo _info;
		[SerializeField]
		private List<IconInfo> icons = new List<IconInfo>();

		public ItemInfo info
		{
			set
			{
				_info = value;
				foreach (IconInfo icon in icons)
				{
					icon.container.SetActive(false);
				}
				if (title != null)
				{
					title.container.SetActive(false);
				}
				if (_info != null)
				{
					if (titleLabel != null)
					{
						titleLabel.text = _info.title;
						// A font size of zero or less falls back to 20.
						titleLabel.fontSize = ((_info.fontsize > 0) ? _info.fontsize : 20);
					}
					BonusData.Item item;
					// Icon slots match items by their position in item_list. A title item at index
					// 0 therefore leaves slot 0 hidden, and items at or beyond icons.Count are not
					// shown. With several title items, the last one's name is the one that stays.
					for (int j = 0; j < _info.bonus.item_list.Count; j++)
					{
						item = _info.bonus.item_list[j];
						if (item.category == BonusData.ITEMCATEGORY.TITLE)
						{
							if (title != null)
							{
								title.container.SetActive(true);
								title.title.text = item.name;
							}
						}
						else if (j < icons.Count)
						{
							icons[j].container.SetActive(true);
							icons[j].num.text = Localization.Format("CMN_NO_NAME_COUNT_FORMAT", item.num);
							MultiTypeIcon multiIcon = icons[j].icon;
							// Needs loaders set beforehand, as Reward.OnInitializeItem does.
							multiIcon.Init(loaders, item, false);
							multiIcon.AddOnTapToShowDetail(false);
						}
					}
					if (table != null)
					{
						table.Reposition();
					}
					if (line1 != null)
					{
						line1.SetActive(_info.term);
					}
					if (line2 != null)
					{
						line2.SetActive(!_info.term);
					}
				}
				else
				{
					// A null info blanks the name and hides both dividers, on top of the icons
					// already hidden above.
					if (titleLabel != null)
					{
						titleLabel.text = string.Empty;
					}
					if (line1 != null)
					{
						line1.SetActive(false);
					}
					if (line2 != null)
					{
						line2.SetActive(false);
					}
				}
			}
			get
			{
				return _info;
			}
		}
	}
}
