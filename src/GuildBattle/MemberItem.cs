/*
 * Shows one guild member's name, wins, points and character icons, and forwards button presses to
 * onPress when a handler is set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GuildBattle
{
	public class MemberItem : MonoBehaviour
	{
		public delegate void OnPress(MemberItem item);
		public OnPress onPress;
		
		[SerializeField]
		UILabel nameLabel;
		
		[SerializeField]
		UILabel winsLabel;
		
		[SerializeField]
		UILabel pointLabel;
		
		[SerializeField]
		private GameObject maskPanel;
						
		[HideInInspector]
		public CharacterIconAsset asset;
		
		[SerializeField]
		List<PlainCharacterIcon> icons = new List<PlainCharacterIcon>();
		
		private MemberInfo _data;
		public MemberInfo data {
			get {
				return _data;
			}
			// Set asset before data, because every icon is initialised with it. Icon slots beyond
			// the member's character count get null so stale icons are cleared. A null value is
			// stored but leaves the display unchanged. Points use digit grouping, so 12345 shows
			// as "12,345pt". The mask is shown when entry is false.
			set {
				_data = value;
				if (_data != null) {
					
					for (int i = 0; i < icons.Count; i++) {
						if (i < data.chara.Count) {
							icons[i].Init(data.chara[i], asset);
						} else {
							icons[i].Init(null, asset);
						}
					}
					
					this.nameLabel.text = _data.name;
					this.winsLabel.text = _data.wins.ToString();
					this.pointLabel.text = _data.point.ToString("#,0")+"pt";
					
					maskPanel.SetActive(!_data.entry);
				}
			}
		}
		
		public void OnPressButton()
		{
			if (onPress != null) {
				onPress(this);
			}
		}	

		/// <summary>
		/// Restores the normal scale on disable, so any scaling applied while the item was active
		/// does not carry over when it is shown again.
		/// </summary>
		void OnDisable()
		{
			this.transform.localScale = Vector3.one;
		}
	}
}
