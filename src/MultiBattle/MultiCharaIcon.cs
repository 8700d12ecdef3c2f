using UnityEngine;

namespace MultiBattle
{
	/// <summary>
	/// Icon of a room member or NPC that may be a character or a monster: a monster is drawn with
	/// the monster icon, anything else (also no data) with the character icon.
	/// </summary>
	public class MultiCharaIcon : MonoBehaviour
	{
		public delegate void OnClickCallback(MultiCharaIcon icon);
		public OnClickCallback onClickCallback;

		[SerializeField] private CharacterIconBase	charaIcon;
		[SerializeField] private MonsterIcon		monsterIcon;

		public void Init(CharaData data, CharacterIconAsset chAsset, MonsterIconAsset mnAsset)
		{
			if (data != null && data.isMonster)
			{
				charaIcon.gameObject.SetActive(false);
				monsterIcon.gameObject.SetActive(true);
				monsterIcon.Init(mnAsset, data.mid, data.attr, false);
			}
			else
			{
				monsterIcon.gameObject.SetActive(false);
				charaIcon.gameObject.SetActive(true);
				charaIcon.Init(data, chAsset, null);
				charaIcon.onClickCallback = OnClickChara;
			}
		}

		private void OnClickChara(CharacterIconBase icon)
		{
			if (onClickCallback != null)
			{
				onClickCallback(this);
			}
		}
	}
}
