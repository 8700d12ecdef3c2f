/*
 * Relays taps on a character's skill area to the callbacks given in SetTapHandler. A release or a
 * long tap goes to onTap with the character data, and an ability tap goes to onAbilityTap only
 * when data is set.
 */
using UnityEngine;
using System;

namespace Commons
{
	public class PartySelectorCharSkills : MonoBehaviour
	{
		public delegate void OnTapCallback(bool isDown, PartySelector.Data.Char data);

		private OnTapCallback onTap;
		private OnTapCallback onAbilityTap;

		private PartySelector.Data.Char data;

		public BoxCollider collider;

		void Awake()
		{

		}

		public void SetTapHandler(OnTapCallback tap, OnTapCallback abilityTap, PartySelector.Data.Char data = null)
		{
			onTap = tap;
			onAbilityTap = abilityTap;
			this.data = data;
		}
		void OnPress(bool isDown)
		{
			// Press-down is ignored; a long tap is reported as isDown true through OnLongTap
			// instead.
			if(!isDown && onTap != null)
			{
				onTap(isDown, data);
			}
		}

		public void OnLongTap()
		{
			if(onTap != null)
			{
				onTap(true, data);
			}
		}

		public void OnAbilityTap()
		{
			if(onAbilityTap != null && data != null)
			{
				onAbilityTap(true, data);
			}
		}
	}
}
