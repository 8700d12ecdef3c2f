/*
 * Renders one numbered cell of the link field. The short Init resets the cell to a white,
 * untappable panel. The full Init calls the short one first, then uses the Grid data to decide
 * whether the cell is tappable, which background variant to use, whether to show the attack count,
 * and which overlay mark (spark, stun, NPC or defeated) to show, with the defeater's icon taken
 * from memberIconDict. OnTapThis passes a tap on to the callback only when the cell was made
 * tappable.
 */
using UnityEngine;
using System.Collections.Generic;
using Commons;
using System;

namespace LinkField
{
	public class LinkFieldGridChildPrefab : MonoBehaviour
	{
		[SerializeField] UISprite bgSprite;
		[SerializeField] UISprite numberMark;
		[SerializeField] UILabel atkRemainLabel;
		[SerializeField] UISprite sparkMark;
		[SerializeField] UISprite defeatedMark;
		[SerializeField] CharacterIconBase userIcon;
		[SerializeField] UISprite npcMark;
		[SerializeField] UISprite stunMark;

		internal Action<LinkFieldGridChildPrefab> onTapCallback;
		AssetBundleLoader loader;
		bool isEnableTap;
		BoxCollider thisCollider;

		internal int no { get; private set; }

		internal Grid data { get; private set; }

		/// <summary>
		/// 初期化
		/// </summary>
		internal void Init(int no, AssetBundleLoader loader = null)
		{
			// The collider is looked up once and cached, because Init can run many times on the
			// same cell.
			if (thisCollider == null)
			{
				thisCollider = GetComponent<BoxCollider>();
			}
			this.no = no;
			this.loader = loader;
			numberMark.spriteName = string.Format("linkfield_number_{0}", no);
			atkRemainLabel.gameObject.SetActive(false);
			thisCollider.enabled = isEnableTap = false;
			var color = bgSprite.color;
			color.r = color.g = color.b = 1f;
			numberMark.color = color;
			bgSprite.color = color;
		}

		internal void Init(int no, AssetBundleLoader loader, Grid data, Action<LinkFieldGridChildPrefab> onTapCallback, Dictionary<string, CharacterIconBase.Data> memberIconDict = null, UIAtlas atlas = null)
		{
			Init(no, loader);
			this.data = data;
			this.onTapCallback = onTapCallback;
			if (atlas != null)
			{
				stunMark.atlas = npcMark.atlas = defeatedMark.atlas = sparkMark.atlas = atlas;
			}
			// Only UNKNOWN cells are tappable. The collider also needs a callback, so cells given
			// a null callback never receive taps.
			isEnableTap = data.status == Grid.STATUS.UNKNOWN;
			thisCollider.enabled = this.onTapCallback != null && isEnableTap;
			int spriteTypeNo = 0;
			if(isEnableTap)
			{
				// Background variant: atkCount 0 gives panel_3, 1 gives panel_2, and 2 or more
				// gives panel_1. Cells that are not tappable keep panel_0.
				switch (data.atkCount)
				{
					case 0:
						spriteTypeNo = 3;
						break;
					case 1:
						spriteTypeNo = 2;
						break;
					default:
						spriteTypeNo = 1;
						break;
				}
			}
			bgSprite.spriteName = string.Format("guild_linkfield_panel_{0}", spriteTypeNo);
			atkRemainLabel.gameObject.SetActive(this.onTapCallback != null && isEnableTap && data.atkCount > 0);
			atkRemainLabel.text = data.atkCount.ToString();
			sparkMark.gameObject.SetActive(data.status == Grid.STATUS.SPARK);
			if (data.status == Grid.STATUS.SPARK)
			{
				// For spark cells, opt holds the colour number. Any value other than 2 or 3 falls
				// back to green.
				switch (int.Parse(data.opt))
				{
					case 1:
					default:
						sparkMark.spriteName = "linkfield_spark_obj_green";
						break;
					case 2:
						sparkMark.spriteName = "linkfield_spark_obj_blue";
						break;
					case 3:
						sparkMark.spriteName = "linkfield_spark_obj_red";
						break;
				}
			}
			stunMark.gameObject.SetActive(data.status == Grid.STATUS.STUN);
			npcMark.gameObject.SetActive(data.status == Grid.STATUS.NPC);
			defeatedMark.gameObject.SetActive(data.status == Grid.STATUS.DEFEATED || data.status == Grid.STATUS.BOSS_DEFEATED);
			// For defeated cells, opt is the uid key into memberIconDict. The icon is set only
			// when a loader is present, and the uid must be in the dictionary.
			if (defeatedMark.gameObject.activeSelf && loader != null)
			{
				defeatedMark.spriteName = string.Format("gekiha_chara_frame_{0}", data.status == Grid.STATUS.BOSS_DEFEATED ? "boss" : "win");
				userIcon.Init(memberIconDict[data.opt], new CharacterIconAsset(loader));
				userIcon.enbableCollider = false;
			}

			var color = bgSprite.color;
			// A tappable cell that was last attacked is tinted red (1, 0.25, 0.25). A cell that is
			// not tappable dims both its background and its number to 0.5, while tappable cells
			// keep the white number colour set by the short Init.
			if(isEnableTap)
			{
				if (data.isLastAttacked)
				{
					color.r = 1;
					color.g = color.b = 0.25f;
				}
				else
				{
					color.r = color.g = color.b = 1;
				}
			}
			else
			{
				color.r = color.g = color.b = 0.5f;
				numberMark.color = color;
			}
			bgSprite.color = color;
		}
		#region 
		public void OnTapThis()
		{
			if (isEnableTap && onTapCallback != null)
			{
				onTapCallback(this);
			}
		}
		#endregion 
	}
}
