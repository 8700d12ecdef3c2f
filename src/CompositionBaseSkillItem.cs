/*
 * Shows one skill slot of the base item during composition: plate, rarity, name, evolution mark
 * and rate labels for the assigned BaseSkillInfo. Assigning data rebuilds the sprites in the skill
 * or skill-book style chosen by type, then SetParams fills the evolution and rate parts according
 * to compType. Press events switch the glow on or off and are forwarded through onTouchItem.
 */
using UnityEngine;
using System.Collections.Generic;

//**************************************************************
//!	ベースのスキル書 アイテムフレーム
//**************************************************************
public class CompositionBaseSkillItem : MonoBehaviour
{
	/// <summary>
	/// Decides which rate_list entry SetParams shows and whether the arrow appears.
	/// </summary>
	[SerializeField] public	Composition.COMPTYPE compType;
	[SerializeField] private UISprite lineSprite;
	[SerializeField] private UISprite baseSprite;
	[SerializeField] private UISprite plateSprite;
	[SerializeField] private UISprite rareSprite;
	[SerializeField] private UISprite lockSprite;
	[SerializeField] private UISprite markSprite;
	[SerializeField] private UILabel  nameLabel;
	[SerializeField] private UISprite labelBg;
	[SerializeField] private UILabel rateLabel;
	[SerializeField] private UILabel countLabel;
	[SerializeField] private CompositionArrowPrefab arrow;
	[SerializeField] private UISprite glowSprite;
	[SerializeField] private List<UILabel> numLabels;

	// 更新デリゲート
	public delegate void OnTouchItem( CompositionBaseSkillItem item, bool isDown );
	public OnTouchItem onTouchItem;

	private CompositionData.BaseSkillInfo _data = null;
	/// <summary>
	/// Number label tints: branchColor when evo_num exceeds 1, evoColor when it is above 0 but not
	/// above 1.
	/// </summary>
	private static Color branchColor= new Color32(208, 187, 255, 255);
	private static Color evoColor   = new Color32(252, 255, ( byte)  10, 255);// FC, FF, 0A

	/// <summary>
	/// SKILL selects the skill style and any other value the skill-book style; set it before
	/// assigning data, since the setter and SetParams both read it.
	/// </summary>
	[SerializeField] public Composition.TYPE type = Composition.TYPE.SKILL;
	public CompositionData.BaseSkillInfo data {
		get {
			return _data;
		}
		set {
			_data = value;
			
			// コインかスキルか
			if( type == Composition.TYPE.SKILL ) {
				// スキル--------------------
				glowSprite.spriteName = "evo_eff_plate_select_abi";
				baseSprite.spriteName = "ability_noability_l";
				baseSprite.MakePixelPerfect();
				// In skill style a null value only hides rarity and plate; the lock sprite is
				// hidden either way.
				if( value != null ) {

					// リージョン取得
					if( value.master != null ) {
						rareSprite.gameObject.SetActive( true );
						rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName( value.master.rare, true );

						plateSprite.gameObject.SetActive( true );
						plateSprite.spriteName = CommonAtlasSprite.AbilityPlateName( value.master.attr, true );
						plateSprite.MakePixelPerfect();

						nameLabel.text = value.master.name;

					} else {
						rareSprite.gameObject.SetActive( false );
						plateSprite.gameObject.SetActive( false );
					}
					SetParams( value );

				} else {
					rareSprite.gameObject.SetActive( false );
					plateSprite.gameObject.SetActive( false );
					SetParams( null );
				}
				lockSprite.gameObject.SetActive( false );

			} else {
				// スキルブック----------------
				glowSprite.spriteName = "evo_eff_plate_select";
				if( value != null ) {

					// リージョン取得
					if( value.master != null ) {
						baseSprite.spriteName = "skill_brankplate_l";
						baseSprite.MakePixelPerfect();

						rareSprite.gameObject.SetActive( true );
						rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName( value.master.rare, true );

						plateSprite.gameObject.SetActive( true );
						plateSprite.spriteName = CommonAtlasSprite.SkillPlateName( value.master.attr, true );
						plateSprite.MakePixelPerfect();

						nameLabel.text = value.master.name;

						lockSprite.gameObject.SetActive( false );

					} else {
						baseSprite.spriteName = "skill_brankplate_l";
						baseSprite.MakePixelPerfect();

						rareSprite.gameObject.SetActive( false );
						plateSprite.gameObject.SetActive( false );
						lockSprite.gameObject.SetActive( false );
					}

					SetParams( value );

				} else {
					// In skill-book style a null value shows the lock plate and lock icon instead.
					baseSprite.spriteName = "skill_lockplate_l";
					baseSprite.MakePixelPerfect();

					rareSprite.gameObject.SetActive( false );
					plateSprite.gameObject.SetActive( false );
					lockSprite.gameObject.SetActive( true );

					SetParams( null );
				}
			}
			glowSprite.MakePixelPerfect();
		}
	}
	
	void SetParams( CompositionData.BaseSkillInfo data )
	{
		// 進化パターンが１つ以上ある場合は表示
		if( type == Composition.TYPE.SKILL ) {
			lineSprite.spriteName = "evo_line_list_purple";
			labelBg.spriteName = "evo_frame_forecast_purple";
		} else {
			lineSprite.spriteName = "evo_line_list_green";
			labelBg.spriteName = "evo_frame_forecast_green";
		}
		// Null data and unevolved data (evo_num 0 or below) both fall back to the white line, gray
		// frame and hidden numbers, overriding the colors picked above.
		if( data == null ) {
			markSprite.gameObject.SetActive( false );
			lineSprite.spriteName = "evo_line_list_white";
			labelBg.spriteName = "evo_frame_forecast_gray";
			// すべての数値ラベル非表示
			foreach( UILabel label in numLabels ) {
				label.gameObject.SetActive( false );
			}
			return;
		}

		// 色変更
		Color color = Color.white;
		if( data.evo_num > 1  ) {
			markSprite.gameObject.SetActive( true );
			markSprite.spriteName = "party_st_icon_bunki_l";
			color = branchColor;

		} else if( data.evo_num > 0 ) {
			markSprite.gameObject.SetActive( true );
			markSprite.spriteName = "party_st_icon_sinka_l";
			color = evoColor;	
		
		} else {
			// 未進化の場合は表示しない
			markSprite.gameObject.SetActive( false );
			lineSprite.spriteName = "evo_line_list_white";
			labelBg.spriteName = "evo_frame_forecast_gray";
			// すべての数値ラベル非表示
			foreach( UILabel label in numLabels ) {
				label.gameObject.SetActive( false );
			}
			return;
		}

		foreach( UILabel label in numLabels ) {
			label.gameObject.SetActive( true );
			label.color = color;
		}
		
		// コインとスキルの表示状態
		if( compType == Composition.COMPTYPE.COIN && data.rate_list.Count > 1 ) {
			rateLabel.text = string.Format( "[ff8080]{0}[-]%", data.rate_list[1] );

		} else if( compType == Composition.COMPTYPE.MONSTER_COIN && data.rate_list.Count > 0 ) {
			rateLabel.text = string.Format( "{0}%", data.rate_list[0] );

		} else {
			rateLabel.text = string.Empty;
		}

		if( compType == Composition.COMPTYPE.COIN && data.rate_list.Count > 1 ) {
			arrow.gameObject.SetActive( data.rate_list[1] > data.rate_list[0] );
		} else {
			arrow.gameObject.SetActive( false );
		}
		countLabel.text = data.evo_judge.ToString();
	}

	// スキルコインの場合のみ使用
	public int skillCoinRate {
		// Write-only; formats the value into the arrow's text through a localized format string.
		set {
			arrow.rateText = Localization.Format( "CMPS_SCALE_FORMAT", value );
		}
	}

	/// <summary>
	/// Press down and press up both notify onTouchItem, told apart by isDown, after switching the
	/// glow.
	/// </summary>
	public void OnPressDown()
	{
		glowSprite.gameObject.SetActive( true );
		if( onTouchItem != null ) {
			onTouchItem( this, true );
		}
	}

	public void OnPressUp()
	{
		glowSprite.gameObject.SetActive( false );
		if( onTouchItem != null ) {
			onTouchItem( this, false );
		}
	}
}
