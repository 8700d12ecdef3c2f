/*
 * Holds one candidate user for a link-field party and the UI row that displays it. SettingMember
 * parses a server dictionary and queues the character icon on the given CharacterIconAsset. Copy
 * gives an entry whose position can change without touching the source. The row shows icon and
 * stats, forwards boss and member taps to its owner's callbacks, and SetPositionType updates the
 * data and repaints the toggles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LinkField
{
	internal class SettingMember
	{
		/// <summary>
		/// These integer values are both parsed from and sent back as the "type" field.
		/// </summary>
		internal enum PositionType
		{
			NONE		= 0,
			MEMBER		= 1,
			BOSS		= 2,
		}

		internal PositionType posType { get; private set; }

		internal string uid { get; private set; }
		internal string name { get; private set; }
		internal int level { get; private set; }
		internal int title1 { get; private set; }
		internal int title2 { get; private set; }
		internal int bpt { get; private set; }

		internal CharacterIconBase.Data charData { get; private set; }

		/// <summary>
		/// Used only by Copy.
		/// </summary>
		private SettingMember(){}

		/// <summary>
		/// Missing keys leave defaults (NONE, null, 0). Numbers are parsed from ToString, so a
		/// non-numeric value throws FormatException. The icon's mid is queued for loading only when
		/// "char" is present.
		/// </summary>
		public SettingMember(IDictionary<string, object> data, CharacterIconAsset iconAsset)
		{
			object dObj;
			if (data.TryGetValue("type", out dObj))		posType = (PositionType)int.Parse(dObj.ToString());
			if (data.TryGetValue("uid", out dObj))		uid = dObj.ToString();
			if (data.TryGetValue("name", out dObj))		name = dObj.ToString();
			if (data.TryGetValue("level", out dObj))	level = int.Parse(dObj.ToString());
			if (data.TryGetValue("title1", out dObj))	title1 = int.Parse(dObj.ToString());
			if (data.TryGetValue("title2", out dObj))	title2 = int.Parse(dObj.ToString());
			if (data.TryGetValue("title2", out dObj))	title2 = int.Parse(dObj.ToString());
			if (data.TryGetValue("bpt", out dObj))		bpt = int.Parse(dObj.ToString());
			if (data.TryGetValue("char", out dObj)) 	
			{
				charData = new CharacterIconBase.Data(dObj as IDictionary<string, object>);
				if (charData != null)
				{
					iconAsset.AddLoadMasterId(charData.mid);
				}
			}
		}

		internal void UpdatePosType(PositionType posType)
		{
			this.posType = posType;
		}

		/// <summary>
		/// Value fields are copied, but charData is the same object as the source's.
		/// </summary>
		internal SettingMember Copy()
		{
			return new SettingMember() {
				posType	= posType,
				uid		= uid,
				name	= name,
				level	= level,
				title1	= title1,
				title2	= title2,
				bpt		= bpt,
				charData= charData
			};
		}
	}

	public class LinkFieldMemberSettingPrefab : MonoBehaviour
	{
		[SerializeField] private CharacterIconBase	userIcon;
		
		[SerializeField] private UILabel			userNameLabel;
		
		[SerializeField] private UILabel			userRankLabel;
		
		[SerializeField] private UILabel			userBattlePtLabel;
		
		[SerializeField] private Commons.UserTitlePrefab titlePrefab;

		[SerializeField] private UISprite			setBossButton;

		[SerializeField] private UISprite			setMemberButton;

		[SerializeField] private UILabel			setBossButtonLabel;

		[SerializeField] private UILabel			setMemberButtonLabel;
		
		internal SettingMember	data { get; private set; }

		internal bool isShownButton { get; private set; }

		internal Action<LinkFieldMemberSettingPrefab>	onTapSetBossButton;

		internal Action<LinkFieldMemberSettingPrefab>	onTapSetMemberButton;

		/// <summary>
		/// data and isShownButton are stored before UpdateStatus, which reads both; the icon's
		/// collider is turned off.
		/// </summary>
		internal void Init(SettingMember data, CharacterIconAsset iconAsset, bool isShownButton)
		{
			this.data = data;
			this.isShownButton = isShownButton;

			userIcon.Init(data.charData, iconAsset, null);
			userIcon.enbableCollider = false;
			userNameLabel.text = data.name;
			titlePrefab.Init(data.title1, data.title2);
			userRankLabel.text = data.level.ToString();
			userBattlePtLabel.text = data.bpt.ToString();

			UpdateStatus();
		}

		private void UpdateStatus()
		{
			// Rows without buttons, such as those in show mode, skip the repaint.
			if (!isShownButton)	return;

			// The sprite suffix is on or off. For example, a BOSS row gets the pink button on and
			// the blue button off, with label alphas 1 and 0.5.
			setBossButton.spriteName = string.Format("common_btn_type06_pink_{0}", data.posType == SettingMember.PositionType.BOSS ? "on" : "off");
			setMemberButton.spriteName = string.Format("common_btn_type06_blue_{0}", data.posType == SettingMember.PositionType.MEMBER ? "on" : "off");
			setBossButtonLabel.alpha = (data.posType == SettingMember.PositionType.BOSS ? 1 : 0.5f);
			setMemberButtonLabel.alpha = (data.posType == SettingMember.PositionType.MEMBER ? 1 : 0.5f);
		}

		public void OnTapSetBossButton()
		{
			if (onTapSetBossButton != null)
			{
				onTapSetBossButton(this);
			}
		}

		public void OnTapSetMemberButton()
		{
			if (onTapSetMemberButton != null)
			{
				onTapSetMemberButton(this);
			}
		}

		/// <summary>
		/// Changes the shared SettingMember, which in edit mode is the entry in the edit list, so
		/// the next count check and status label see the new position.
		/// </summary>
		internal void SetPositionType(SettingMember.PositionType posType)
		{
			data.UpdatePosType(posType);
			UpdateStatus();
		}
	}
}
