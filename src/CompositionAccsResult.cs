/*
 * Shows the result of an accessory enhancement. AddAsset queues the base accessory's illustration
 * and icon, and Show fills the texture, name, skill plate, stats, level, awake sprite and the stat
 * gains from up_info. GetParamString turns each gain into coloured markup text, and negative gains
 * also set minusColor on their label. Both buttons end the step: OnClickNext passes the base
 * accessory's eid and OnClickTop passes null.
 */
using UnityEngine;
using MasterData;

public class CompositionAccsResult : CompositionContents
{
	[SerializeField]
	private UITexture accsTexture;

	[SerializeField]
	private UILabel titleName;

	[SerializeField]
	private UILabel accsName;

	[SerializeField]
	private AccessoryIconBase accsIcon;

	[SerializeField]
	private UILabel hp;

	[SerializeField]
	private UILabel hpPlus;

	[SerializeField]
	private UILabel atk;

	[SerializeField]
	private UILabel atkPlus;

	[SerializeField]
	private UILabel def;

	[SerializeField]
	private UILabel defPlus;

	[SerializeField]
	private UILabel agi;

	[SerializeField]
	private UILabel agiPlus;

	[SerializeField]
	private UILabel lv;

	[SerializeField]
	private UILabel maxLv;

	[SerializeField]
	private UISprite awakeSprite;

	[SerializeField]
	private UISprite plateSprite;

	[SerializeField]
	private UISprite rareSprite;

	[SerializeField]
	private UILabel skillNameLabel;

	[SerializeField]
	private UILabel skillInfoLabel;

	[SerializeField]
	private UILabel nextLabel;

	private string accsTextureAssetName;

	private Color32 minusColor = new Color32 (188, 241, 255, 255);

	public override void Init (Composition comp)
	{
		base.Init (comp);
	}

	public override void AddAsset (AssetBundleLoader loader)
	{
		// The asset name is kept so that Show loads the texture from the bundle queued here.
		accsTextureAssetName = "accs_illust/" + accExeData.baseAccs.mid.ToString ();
		accsAsset.AddLoadMasterId (accExeData.baseAccs.mid);
		loader.Add (accsTextureAssetName);
	}

	public override void Show (AssetBundleLoader loader, CompositionContents.OnFinishCallback callback)
	{
		base.Show (loader, callback);

		// テクスチャ
		accsTexture.mainTexture = loader.LoadObject (accsTextureAssetName, "N.png") as Texture2D;

		// ボタンの文言
		nextLabel.text = Localization.Get (awakeMode == Composition.AWAKE.ON ? "CMPS_CONTINUE_AWAKE" : "CMPS_CONTINUE_ENHANCE");

		// アクセサリアイコン
		AccessoryIconBase.Data data = new AccessoryIconBase.Data (accExeData.baseAccs);
		accsIcon.Init (data, accsAsset);

		// アクセサリ名
		Equipment equipment = MonoSingleton<DataManager>.instance.GetEquipment (accExeData.baseAccs.mid);
		// titleName is set to an empty string in both branches, and a missing equipment master
		// shows '--' as the name.
		if (equipment != null) {
			titleName.text = string.Format ("");
			accsName.text = equipment.name;
		} else {
			titleName.text = string.Format ("");
			accsName.text = "--";
		}

		MasterData.Skill master = accExeData.baseAccs.skill;
		// Without a skill, only the plate and the info label are hidden.
		if (master != null) {
			plateSprite.gameObject.SetActive(true);
			skillInfoLabel.gameObject.SetActive(true);

			plateSprite.spriteName = CommonAtlasSprite.SkillPlateName(master.attr, true);
			rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName (master.rare, true);
			skillNameLabel.text = master.name;
			skillInfoLabel.text = master.info;
		} else {
			plateSprite.gameObject.SetActive (false);
			skillInfoLabel.gameObject.SetActive (false);
		}

		// パラメータ
		hp.text = accExeData.baseAccs.hp.ToString ();
		atk.text = accExeData.baseAccs.offense.ToString ();
		def.text = accExeData.baseAccs.defense.ToString ();
		agi.text = accExeData.baseAccs.agility.ToString ();

		// Lv・開花
		lv.text = string.Format ("Lv{0}/", accExeData.baseAccs.level);
		maxLv.text = accExeData.baseAccs.maxlevel.ToString ();
		// The awake value is appended to 'revo_' to pick the sprite, so awake 2 selects 'revo_2'.
		awakeSprite.spriteName = "revo_" + accExeData.baseAccs.awake;

		// With no up_info, the gain labels are blanked.
		if (accExeData.up_info != null) {
			hpPlus.text = GetParamString (accExeData.up_info.up_hp);
			atkPlus.text = GetParamString (accExeData.up_info.up_atk);
			defPlus.text = GetParamString (accExeData.up_info.up_def);
			agiPlus.text = GetParamString (accExeData.up_info.up_agi);

			// Negative gains switch their label to minusColor.
			if (accExeData.up_info.up_hp < 0) {
				hpPlus.color = minusColor;
			}
			if (accExeData.up_info.up_atk < 0) {
				atkPlus.color = minusColor;
			}
			if (accExeData.up_info.up_def < 0) {
				defPlus.color = minusColor;
			}
			if (accExeData.up_info.up_agi < 0) {
				agiPlus.color = minusColor;
			}

		} else {
			hpPlus.text = string.Empty;
			atkPlus.text = string.Empty;
			defPlus.text = string.Empty;
			agiPlus.text = string.Empty;
		}
	}

	public void OnClickNext ()
	{
		OnFinish (accsConfirmData.baseAccs.eid);
	}

	public void OnClickTop ()
	{
		OnFinish (null);
	}

	private string GetParamString (int param)
	{
		// Zero gives empty text. A positive value gets an explicit plus inside a colour tag, so 5
		// becomes '+5'. A negative value keeps the minus sign from ToString inside a different
		// colour tag, so -3 stays '-3'.
		if (param == 0) {
			return string.Empty;
		} else if (param > 0) {
			return string.Format ("[FF0000]{0}{1}[-]", "+", param.ToString ());
		} else {
			return string.Format ("[BCF1FFFF]{0}[-]", param.ToString ());
		}
	}
}
