/*
 * Fills a buff row's label and icon from an item's master data, looked up by id through
 * DataManager; the item's effect type picks the localized format key and the status sprite.
 */
using UnityEngine;

public class QuestBuffItem : MonoBehaviour {
	public UILabel text;
	public UISprite icon;

	public void SetBuff(long mid){
		MasterData.Item data = MonoSingleton<DataManager>.instance.getItemData(mid);
		if(data!=null){
			// A missing item or an effect type outside 1 to 5 leaves the label and icon unchanged.
			// Effect values are hundredths, so an ef_value of 150 formats as 1.5.
			switch (data.ef_type) {
			case 1:
				this.text.text = Localization.Format ("QST_DROP_MULTIPUL_FORMAT", data.ef_value/100f);
				this.icon.spriteName = "battle_chara_status_atk_up_4_w44h26";
				break;
			case 2:
				this.text.text = Localization.Format ("QST_EXP_MULTIPUL_FORMAT", data.ef_value/100f);
				this.icon.spriteName = "battle_chara_status_atk_up_4_w44h26";
				break;
			case 3:
				this.text.text = Localization.Format ("QST_ATK_MULTIPUL_FORMAT", data.ef_value/100f);
				this.icon.spriteName = "battle_chara_status_atk_up_4_w44h26";
				break;
			case 4:
				this.text.text = Localization.Format ("QST_DEF_MULTIPUL_FORMAT", data.ef_value/100f);
				this.icon.spriteName = "battle_chara_status_def_up_4_w44h26";
				break;
			case 5:
				this.text.text = Localization.Format ("QST_AGI_MULTIPUL_FORMAT", data.ef_value/100f);
				this.icon.spriteName = "battle_chara_status_agi_up_4_w44h26";
				break;
			}
		}
	}
}
