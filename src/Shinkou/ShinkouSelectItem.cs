using UnityEngine;

namespace Shinkou
{
	/// <summary>
	/// One companion of the select popup: its icon, name and whether it is the selected one.
	/// </summary>
	public class ShinkouSelectItem : MonoBehaviour
	{
		public Commons.LongTap button;

		[SerializeField]
		private CharacterIconBase icon;
		[SerializeField]
		private UILabel nameLabel;
		[SerializeField]
		private GameObject selectedMark;

		public MikoInfo data
		{
			get;
			private set;
		}

		public void Init(CharacterIconAsset iconAsset, MikoInfo data)
		{
			this.data = data;
			icon.Init(data, iconAsset);
			nameLabel.text = data.name;
			selectedMark.SetActive(data.selected);
		}
	}
}
