using UnityEngine;
using System.Collections.Generic;
using com.adjust.sdk;

public class AppsFlyerEvent {

	public AppsFlyerEvent() {}

	/// <summary>
	/// Maps general event names to Adjust event tokens, and stays empty until Init runs.
	/// </summary>
	private static Dictionary<string, string> c_AdEvtMap = new Dictionary<string, string>();

	/// <summary>
	/// Call this only once, because a second call repeats the keys and Dictionary.Add throws
	/// ArgumentException.
	/// </summary>
	public static void Init(){
		AppsFlyer.setAppsFlyerKey ("APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID ("APPSFLYER_APP_ID"); 
		AppsFlyer.init ("APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");

		c_AdEvtMap.Add("af_chapter2_clear","t34asp");
		c_AdEvtMap.Add("ac_login","iyqh6u");
		c_AdEvtMap.Add("af_nickname","yptap2");
		c_AdEvtMap.Add("af_start","pfm87p");
		c_AdEvtMap.Add("af_tutorial_done","qk3tnv");

	}

	/// <summary>
	/// Each purchase goes to both services, with the item id as the AppsFlyer value and as the
	/// Adjust partner parameter "id".
	/// </summary>
	public static void SendPurchaseEvent(string id){
		AppsFlyer.trackEvent ("af_shop",id);

		AdjustEvent adjustEvent = new AdjustEvent("pzgq3h"); // event token указывается в Dashboard в разделе Apps > название игры > Events
		adjustEvent.addPartnerParameter ("id", id);
		Adjust.trackEvent(adjustEvent);
	}

	public static void SendPurchaseSetEvent(string id){
		AppsFlyer.trackEvent ("af_shop_set",id);

		AdjustEvent adjustEvent = new AdjustEvent("kvo8g0"); // event token указывается в Dashboard в разделе Apps > название игры > Events
		adjustEvent.addPartnerParameter ("id", id);
		Adjust.trackEvent(adjustEvent);
	}

	public static void SendPurchaseTicketEvent(string id){
		AppsFlyer.trackEvent ("af_shop_ticket",id);

		AdjustEvent adjustEvent = new AdjustEvent("opmg2r"); // event token указывается в Dashboard в разделе Apps > название игры > Events
		adjustEvent.addPartnerParameter ("id", id);
		Adjust.trackEvent(adjustEvent);
	}

    /// <summary>
    /// A name missing from c_AdEvtMap throws KeyNotFoundException after AppsFlyer has already
    /// recorded the event.
    /// </summary>
    public static void SendGeneralEvent(string a_EventName){
		AppsFlyer.trackEvent(a_EventName, string.Empty);
		
        AdjustEvent adjustEvent = new AdjustEvent (c_AdEvtMap [a_EventName]);
        Adjust.trackEvent(adjustEvent);
	}
}
