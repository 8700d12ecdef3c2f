/*
 * Shows one daily stamina reward entry: a valid-time range, the stamina amount and a claim button
 * whose look and tap handling follow a reward state. Callers set the tap handler with setEvent,
 * fill the text with setTimeString and setStaminaVal, then pick the visuals with setRewardState.
 */
using UnityEngine;

public class TwEventDailyStamina : MonoBehaviour
{
	[SerializeField] private UILabel m_ValidTimeLabel;
	[SerializeField] private GameObject m_StaminaIcon;
	[SerializeField] private GameObject m_GotIcon;
	[SerializeField] private UILabel m_StaminaValLabel;
	[SerializeField] private GameObject m_EarnButton;
	[SerializeField] private UILabel m_EarnLabel;

	public enum DailyStaminaState{
		VALID,
		GOT,
		OUT_OF_TIME,
		BEFORE_VALID
	} 

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Clears the LongTap handlers before adding the new one, so repeated calls replace the handler
	/// instead of adding more.
	/// </summary>
	public void setEvent(EventDelegate a_Evt){
		Commons.LongTap lt = m_EarnButton.GetComponent<Commons.LongTap> ();
		lt.onTap.Clear ();
		lt.onTap.Add (a_Evt);
	}

	/// <summary>
	/// Only hour and minute are shown and the date is dropped; for example 09:05 and 21:30 give
	/// "09:05 ~ 21:30".
	/// </summary>
	public void setTimeString(System.DateTime a_StartTime,System.DateTime a_EndTime){
		m_ValidTimeLabel.text = string.Format ("{0:00}:{1:00} ~ {2:00}:{3:00}",a_StartTime.Hour,a_StartTime.Minute,
		                                        a_EndTime.Hour,a_EndTime.Minute);
	}

	public void setStaminaVal(int a_Stamina){
		m_StaminaValLabel.text = Localization.Get ("CMN_QUESTPT") + "+ " + a_Stamina.ToString ();
	}

	/// <summary>
	/// Each state sets the same four objects, so switching states never leaves an earlier state's
	/// visibility behind. GOT hides the button and leaves its LongTap and sprite unchanged.
	/// </summary>
	public void setRewardState(DailyStaminaState a_State){
		switch( a_State ){
		case DailyStaminaState.VALID:
			m_GotIcon.SetActive(false);
			m_EarnButton.SetActive(true);
			m_StaminaIcon.SetActive(true);
			m_StaminaValLabel.gameObject.SetActive(true);
			m_EarnLabel.text = Localization.Get("TW_DAILY_STAMINA_EARN");
			m_EarnButton.GetComponent<Commons.LongTap>().enabled = true;
			m_EarnButton.GetComponent<UISprite>().spriteName = "common_btn_type01_green";
			break;
		case DailyStaminaState.GOT:
			m_GotIcon.SetActive(true);
			m_EarnButton.SetActive(false);
			m_StaminaIcon.SetActive(false);
			m_StaminaValLabel.gameObject.SetActive(false);
			break;
		// Shows a tappable red button with the repair label instead of the earn label.
		case DailyStaminaState.OUT_OF_TIME:
			m_GotIcon.SetActive(false);
			m_EarnButton.SetActive(true);
			m_StaminaIcon.SetActive(true);
			m_StaminaValLabel.gameObject.SetActive(true);
			m_EarnLabel.text = Localization.Get("TW_DAILY_STAMINA_REPAIR");
			m_EarnButton.GetComponent<Commons.LongTap>().enabled = true;
			m_EarnButton.GetComponent<UISprite>().spriteName = "common_btn_type01_red";
			break;
		// The gray button stays visible but its LongTap is disabled, so tapping it does nothing.
		case DailyStaminaState.BEFORE_VALID:
			m_GotIcon.SetActive(false);
			m_EarnButton.SetActive(true);
			m_StaminaIcon.SetActive(true);
			m_StaminaValLabel.gameObject.SetActive(true);
			m_EarnLabel.text = Localization.Get("TW_DAILY_STAMINA_EARN");
			m_EarnButton.GetComponent<Commons.LongTap>().enabled = false;
			m_EarnButton.GetComponent<UISprite>().spriteName = "common_btn_type01_gray";
			break;
		}
	}	
}
