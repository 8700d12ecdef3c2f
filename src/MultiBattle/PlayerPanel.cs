/*
 * Draws one member's side from a MemberData, and setting data does all the drawing at once: the
 * favourite icon, the party icons slot by slot, the battle power, and either the multi skill's
 * name or a no-ability text. Because asset and disableSkills are only read inside that setter,
 * changing them later changes nothing until data is set again. A tap on the favourite icon opens
 * that member's profile.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MultiBattle
{
	/// <summary>
	/// The member's side of a versus intro: favourite, party, battle power and multi skill.
	/// </summary>
	public class PlayerPanel : MonoBehaviour
	{
		[SerializeField] private CharacterIconBase	icon;
		[SerializeField] private UILabel	powerLabel;
		[SerializeField] private UILabel	skillLabel;
		[SerializeField] private List<CharacterIconBase>	party = new List<CharacterIconBase>();

		[HideInInspector]
		public CharacterIconAsset	asset;
		[HideInInspector]
		public bool	disableSkills;

		private MemberData	_data;
		/// <summary>
		/// asset and disableSkills must be set before data; empty slots show blank icons.
		/// </summary>
		public MemberData data
		{
			get { return this._data; }
			set
			{
				this._data = value;
				this.skillLabel.gameObject.SetActive(!this.disableSkills);

				if (this._data != null)
				{
					this.icon.Init(this._data.favorite, this.asset, null);
					this.icon.onClickCallback = this.OnClickIcon;

					for (int i = 0; i < this.party.Count; i++)
					{
						// Party slots past the member's chars are drawn empty; for example, 5
						// icons with 3 chars leave slots 3 and 4 blank.
						if (i < this._data.chars.Count)
							this.party[i].Init(this._data.chars[i], this.asset, null);
						else
							this.party[i].Init(null, this.asset, null);
					}

					this.powerLabel.text = this._data.bpt.ToString();
					this.skillLabel.text = this._data.master != null ? this._data.master.name : Localization.Get("MULTI_BTL_NOABILITY");
				}
				else
				{
					this.icon.Init(null, this.asset, null);
					// Clearing the callback keeps a tap on the blank favourite from reaching
					// OnClickIcon.
					this.icon.onClickCallback = null;

					for (int i = 0; i < this.party.Count; i++)
						this.party[i].Init(null, this.asset, null);

					this.powerLabel.text = string.Empty;
					this.skillLabel.text = string.Empty;
				}
			}
		}

		public void OnClickIcon(CharacterIconBase icon)
		{
			// Without data, or for a member whose isEnable is false, the tap does nothing.
			if (this._data != null && this._data.isEnable)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, this._data.uid);
			}
		}
	}
}
