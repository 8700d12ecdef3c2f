using System.Collections.Generic;
using UnityEngine;

namespace FreeBattle
{
	/// <summary>
	/// パーティを構成する4キャラクターのコンテナ
	/// </summary>
	/// <description>
	/// キャラクター位置情報は Card を表す GameObject の name に記述
	/// </description>
	public class PartyContainer : MonoBehaviour {

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="charas">キャラクター情報リスト</param>
		/// <param name="asset">キャラクターアセット</param>
		public void Init(List<CharaData> charas, CharacterIconAsset asset)
		{
			// Runs over every icon slot, not over charas, so unused slots are cleared rather than
			// left with old data.
			for (int i = 0; i < icons.Count; ++i)
			{
				PlainCharacterIcon icon = icons[i];

				if (i < charas.Count)
				{
					var c = charas[i];
					icon.Init(c, asset);

					// long.Parse throws if cid is non-empty and not numeric; a cid of 0 means no
					// detail can be opened.
					if (!string.IsNullOrEmpty(c.cid) && long.Parse(c.cid) != (long)0)
					{
						icon.detail = PlainCharacterIcon.DETAIL.TAP;
						// A user id of "0" makes the detail show master data for the character.
						icon.userID = "0";	// マスタデータのキャラ詳細を表示するようにフラグセット
						icon.charaID = c.cid;
					}
					else
					{
						icon.detail = PlainCharacterIcon.DETAIL.NONE;
					}
						
				}
				else
				{
					icon.Init(null, asset);
					icon.detail = PlainCharacterIcon.DETAIL.NONE;
				}

			}
		}

		/// <summary>
		/// キャラクター情報
		/// </summary>
		[SerializeField]
		private List<PlainCharacterIcon> icons = new List<PlainCharacterIcon>();
	}
}
