/*
 * Shows one opponent card: a leader icon, a row of party icons and a power value. Assigning data
 * refreshes every widget, and null empties them. chAsset and mnAsset must be set before data,
 * because the setter passes them to each icon's Init.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Commons;

namespace MultiBattle
{
	public class EnemyPanel : MonoBehaviour
	{
		[SerializeField] private MultiCharaIcon icon;
		[SerializeField] private UISprite	enemySprite;
		[SerializeField] private UILabel	powerLabel;
		[SerializeField] private List<MultiCharaIcon>	party = new List<MultiCharaIcon>();

		[HideInInspector]
		public CharacterIconAsset	chAsset;
		[HideInInspector]
		public MonsterIconAsset		mnAsset;

		private MemberData	_data;
		public MemberData data 
		{
			get { return this._data; }
			set
			{
				this._data = value;

				if(this._data != null)
				{
					this.icon.Init(this._data.favorite,this.chAsset,this.mnAsset);
					// The click handler is attached only while there is data; clearing the data
					// detaches it.
					this.icon.onClickCallback = this.OnClickIcon;

					for(int i=0;i<this.party.Count;i++)
					{
						// Slots past the member count are emptied. For example, 3 chars and 5
						// slots leave slots 3 and 4 blank.
						if(i < this._data.chars.Count) {
							this.party[i].Init(this._data.chars[i],this.chAsset,this.mnAsset);
						}
						else
                        {
							this.party[i].Init(null,this.chAsset,this.mnAsset);
						}
					}
					
					this.enemySprite.gameObject.SetActive(true);
					// The bpt value is shown as a plain integer string.
					this.powerLabel.text = this._data.bpt.ToString();
				}
				else
                {
					this.icon.Init(null,this.chAsset,this.mnAsset);
					this.icon.onClickCallback = null;
					
					for(int i=0;i<this.party.Count;i++)
						this.party[i].Init(null,this.chAsset,this.mnAsset);

					this.enemySprite.gameObject.SetActive(false);
					this.powerLabel.text = string.Empty;
				}
			}
		}
		
		public void OnClickIcon(MultiCharaIcon icon)
		{
			// Opens the profile only when the data is present and enabled; otherwise the click
			// does nothing.
			if (this._data != null && this._data.isEnable)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, this._data.uid);
			}
		}
	}
}
