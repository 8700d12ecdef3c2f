/*
 * A button for one ability. It shows the name, a set mark, a mask when the ability is not owned,
 * and a yellow tint when selected. UpdateData runs the setter again after the data has changed in
 * place.
 */
using UnityEngine;
using Commons;

namespace MultiBattle
{
	public class MultiBattleAbilityItem : MonoBehaviour
	{
		public delegate void OnPress(MultiBattleAbilityItem item);

		[SerializeField] private UISprite	buttonSprite;

		[SerializeField] private GameObject	maskSprite;

		[SerializeField] private UILabel	namelabel;

		[SerializeField] private GameObject	setMark;

		/// <summary>
		/// The tint used for a selected ability; unselected buttons stay white.
		/// </summary>
		private static Color	activeColor = 	new Color32(255,255,100,255);

		public OnPress	onPress;

		private AbilityData _data = null;
		public AbilityData data
		{
			get 
			{ 
				return this._data; 
			}
			set
			{
				this._data = value;
				
				// An ability without master data is shown like an empty slot: blank name, masked
				// and untinted.
				if(this._data != null && this._data.master != null)
				{
					this.namelabel.text = this._data.master.name;

						setMark.SetActive (this._data.isset);
						maskSprite.SetActive (!_data.isowned);
						
						this.buttonSprite.color = this._data.selected ? activeColor : Color.white;
				}
				else
                {
					this.namelabel.text = string.Empty;
					setMark.SetActive(false);
					this.maskSprite.SetActive (true);
					this.buttonSprite.color = Color.white;
				}
			}
		}
		public void UpdateData(){
			// Reassigning the same object re-runs the setter, so changes to isset, isowned or
			// selected made in place show up.
			this.data = this._data;
		}

		public void OnPressButton()
		{
			if(this.onPress != null)
				this.onPress(this);
		}
	}
}
