/*
 * Opens a help page when a tap reaches OnTap. The serialized id decides what happens: NONE does
 * nothing, REGULATION opens an external page in the browser, and any other id starts the common
 * web-view scene in help mode with the id as its page number. isDisabled blocks taps without
 * unhooking the handler.
 */
using UnityEngine;

public class HelpButton : MonoBehaviour {
	public enum HelpId {
		NONE = 0,

		INDEX = 1,
		USER_TITLE = 2,
		DICTIONARY = 3,
		FAITH = 4,
		GUILD_IN = 5,
		GUILD_OUT = 6,
		MY_CHARACTER = 7,
		PROFILE = 8,
		RANKING = 9,
		QUEST_IN = 10,
		QUEST_OUT = 11,
		QUEST_EVENT = 12,
		QUEST_SPECIAL = 13,
		COLOSSEUM = 14,
		FREE_BATTLE = 15,
		TOURNAMENT = 16,
		CHARACTER = 17,
		ACCESSORY = 18,
		COMP_STRONG = 19,
		COMP_AWAKE = 20,
		PARTY = 21,
		BATTALION = 22,

		SHOP = 23,
		GACHA = 24,
		RANKING_REWARD = 25,

		// 神能
		SHINOU = 26, 

		//招き
		INVITATION = 27,

		// 超当たり
		CHANGERARITY = 28,

		BATTLE_REGULATION = 29,
		SHOP_DARKNESS = 30,
		LINKFIELD_RULE = 31,
		TREASUREDRAW = 32,

		// Names the composition and event quest screens use for the pages above.
		COMPOSITION = COMP_STRONG,
		COMPOSITION_AWAKE = COMP_AWAKE,
		Event = QUEST_EVENT,
		Elemental = QUEST_SPECIAL,

		REGULATION = 999,
	}


	[SerializeField]
	HelpId helpId;

	public HelpId helpID {
		get {
			return helpId;
		}
		set {
			helpId = value;
		}
	}

	[HideInInspector]
	public bool isDisabled = false;



	void Awake() {
		var longTap = this.gameObject.GetComponent<Commons.LongTap>();
		if (longTap != null) {
			EventDelegate.Add(longTap.onTap, OnTap);
		}
	}

	public void OnTap() {
		if(isDisabled) {
			return;
		}
		if(helpId == HelpId.REGULATION) {
			Application.OpenURL("http://publisher.example/mobile/ctc/pay_login.aspx?srv=20180416");
			return;
		}
		if(helpId == HelpId.NONE) {
			return;
		}


		CommonWebView.BootParam param = new CommonWebView.BootParam (CommonWebView.TYPE.NONE, 0, 0, null, null);
		param.type = CommonWebView.TYPE.HELP;
		// The cast sends the enum value itself, so an alias such as COMPOSITION opens the same
		// page as the member whose number it shares.
		param.urlid = (int)helpId;

		MonoSingleton<SceneManager>.instance.AddScene (SceneId.CommonWebView, param);
	}


	//Editor用仕様
	public void SetId(HelpId helpId){
		this.helpId = helpId;
	}
}
