/*
 * Renders one row of the reward list. A TITLE entry shows only the heading panel. Any other type
 * shows the icon, the item name and a rare marker. Null data hides both panels.
 */
using UnityEngine;

namespace MultiBattle
{
	public class MultiBattleRewardItem : MonoBehaviour
	{
		public delegate void OnClickInvite(MultiBattleFriendItem item);
		public MultiBattleRewardItem.OnClickInvite	onCkickInvite;

		[SerializeField] GameObject titlePanel;
		[SerializeField] GameObject itemPanel;
		[SerializeField] UILabel		title;
		[SerializeField] MultiTypeIcon	icon;
		[SerializeField] UILabel		itemName;
		[SerializeField] UISprite		rareSprite;

		public	BonusData.Loaders	loaders;
		private RewardItem			_data;
		public RewardItem data
		{
			get { return _data; }
			set
			{
				_data = value;

				if (_data != null)
				{
					if (_data.type == RewardItem.TYPE.TITLE)
					{
						titlePanel.SetActive(true);
						itemPanel.SetActive(false);
						title.text = _data.title;
					}
					else
					{
						titlePanel.SetActive(false);
						itemPanel.SetActive(true);
						// loaders must already be set by the list owner before data is assigned,
						// because the icon is initialised with it.
						icon.Init(loaders, _data.reward, false);
						icon.AddOnTapToShowDetail(false);
						itemName.text = _data.reward.name;
						// The rare marker shows only when rare equals exactly 1.
						rareSprite.gameObject.SetActive(_data.rare == 1);
					}
				}
				else
				{
					titlePanel.SetActive(false);
					itemPanel.SetActive(false);
				}
			}
		}
	}
}
