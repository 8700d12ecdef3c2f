/*
 * Fills the accessory enhancement confirmation screen from the composition data. It shows the base
 * accessory icon, a grid of the selected materials, the player's gran against the price, and a
 * preview of the base accessory's level and exp after the materials are used. The exec button is
 * enabled only when the price fits within the gran in the confirm data, and pressing it ends the
 * step through OnFinish.
 */
using UnityEngine;
using MasterData;

public class CompositionAccsConfirm : CompositionContents
{
	public	AccessoryIconBase	baseAccsItem;

	public	GameObject	iconPrefab;
	public	UIGrid		iconGrid;

	public	UILabel	basename;
	public	UILabel	baselevel;

	public	UILabel	need_gran;
	public	UILabel	granNum;

	public	UILabel	nextExp;
	public	UILabel	getExp1;
	public	UILabel	currLv1;
	public	UILabel	nextLv1;

	public	UILabel	getExp2;
	public	UILabel	currLv2;
	public	UILabel	nextLv2;

	public	Commons.LongTap	execButton;

	public CompositionArrowPrefab expArrow;

	public override void Init (Composition comp)
	{
		base.Init (comp);
	}

	public override void Show (AssetBundleLoader loader, OnFinishCallback callback)
	{
		base.Show (loader, callback);

		baseAccsItem.Init (compData.baseAccsData, accsAsset);

		// The grid is emptied first so icons from an earlier Show do not pile up.
		NGUITools.DestroyChildren (iconGrid.transform);
		foreach (CompositionData.Accessory data in compData.accessories) {
			if (data.select > 0) {
				AccessoryIconBase icon = NGUITools.AddChild (iconGrid.gameObject, iconPrefab).GetComponent<AccessoryIconBase> ();
				icon.transform.localScale = new Vector3 (0.52f, 0.52f, 0.52f);
				icon.enableCollider = false;

				AccessoryIcon.Data data2 = new AccessoryIcon.Data (data);
				data2.flock = 0;
				data2.select = 0;
				data2.disable = false;
				icon.Init (data2, accsAsset);
			}
		}
		iconGrid.Reposition ();

		// The '#,0' format adds group separators and no decimals, so 1234567 shows as 1,234,567.
		granNum.text = MonoSingleton<DataManager>.instance.playerData.gran.ToString ("#,0");

		MasterData.Equipment equipment = MonoSingleton<DataManager>.instance.GetEquipment (compData.baseAccsData.mid);
		basename.text = equipment != null ? equipment.name : string.Empty;
		foreach (CompositionData.Accessory data in compData.accessories) {
			// If no accessory matches the base eid, baselevel keeps its previous text.
			if (data.eid == baseAccsItem.data.eid) {
				baselevel.text = string.Format ("LV.{0}/{1}", data.level, data.maxlevel);
				break;
			}
		}

		need_gran.text = accsConfirmData.price.ToString("#,0");
		execButton.isEnabled = accsConfirmData.price <= accsConfirmData.gran;

		UpdateCompStatus ();
	}

	private void UpdateCompStatus ()
	{
		int accesoryExp = 0;
		CompositionData.Accessory target = null;

		// Sums the material exp of every selected entry and finds the base accessory by eid in the
		// same pass.
		foreach (CompositionData.Accessory item in compData.accessories) {
			if (item.select > 0) {
				accesoryExp += item.matrexp;
			}

			if (baseAccsItem.data.eid == item.eid) {
				target = item;
			}
		}

		if (target != null) {
			// The preview passes current exp plus material exp to Composition's level helpers, and
			// a negative next-exp result is shown as 0.
			int afterLevel = Composition.GetAfterLevel (target.exp + accesoryExp, target.maxlevel);
			long afterNextExp = Composition.GetAfterNextExp (target.exp + accesoryExp, afterLevel, target.maxlevel);

			if (afterNextExp < 0L) {
				afterNextExp = 0L;
			}

			int length = afterNextExp.ToString ().Length;
			// Values under nine digits are padded with leading zeros inside a colour tag whose
			// colour depends on awake mode, so 12345 shows four tagged zeros followed by 12345.
			if (length < 9) {
				// EXPが9桁未満の場合は先頭をゼロで埋める
				if (awakeMode == Composition.AWAKE.ON) {
					nextExp.text = string.Format ("[D08080]{0}[-]{1} EXP", new string ('0', 9 - length), afterNextExp);
				} else {
					nextExp.text = string.Format ("[76D0DB]{0}[-]{1} EXP", new string ('0', 9 - length), afterNextExp);
				}
			} else {
				nextExp.text = string.Format ("{0} EXP", afterNextExp);
			}

			getExp1.text = accesoryExp.ToString ();
			currLv1.text = Localization.Format ("CMPS_LV_FROM_FORMAT", target.level);
			nextLv1.text = string.Format ("Lv.{0}", afterLevel);
		} else {
			nextExp.text = "-- EXP";
			getExp1.text = "0";
			currLv1.text = string.Empty;
			nextLv1.text = string.Empty;
		}

		// The second set of labels mirrors the first.
		getExp2.text = getExp1.text;
		currLv2.text = currLv1.text;
		nextLv2.text = nextLv1.text;

		// The rate arrow appears only when the rate is above 1.
		if (accsConfirmData.rate > 1) {
			expArrow.gameObject.SetActive (true);
			expArrow.rateText = Localization.Format ("CMPS_SCALE_FORMAT", accsConfirmData.rate);
		} else {
			expArrow.gameObject.SetActive (false);
		}
	}

	public void OnClickExec ()
	{
		OnFinish (null);
	}
}
