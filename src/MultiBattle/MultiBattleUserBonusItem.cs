using UnityEngine;

namespace MultiBattle
{
	/// <summary>
	/// The bonuses one member brought to the battle: the member's favourite and name, then one
	/// bonus row per bonus.
	/// </summary>
	public class MultiBattleUserBonusItem : MonoBehaviour
	{
		[SerializeField] CharacterIconBase icon;

		[SerializeField] UILabel nameLabel;

		[SerializeField] UIGrid grid;

		[SerializeField] GameObject itemPrefab;

		public BonusData.Loaders loaders;

		private UserBonus _data;
		/// <summary>
		/// loaders must be set before data; the rows are rebuilt on every assignment.
		/// </summary>
		public UserBonus data
		{
			get
			{
				return _data;
			}
			set
			{
				_data = value;
				NGUITools.DestroyChildren(grid.transform);
				if (_data != null)
				{
					icon.Init(_data.user.favorite, loaders.iconAsset, null);
					nameLabel.text = _data.user.uname;
					foreach (var bonus in _data.bonuses)
					{
						var item = NGUITools.AddChild(grid.gameObject, itemPrefab).GetComponent<MultiBattleBonusItem>();
						item.loaders = loaders;
						item.data = bonus;
					}
				}
				else
				{
					icon.Init(null, null, null);
					nameLabel.text = string.Empty;
				}
				grid.Reposition();
			}
		}
	}
}
