/*
 * Shows a popup asking to spend coins on a stamina reward, with the player's coin count before and
 * after the purchase. The confirm button's handler comes from setEvent, and show or
 * onCloseBtnClicked opens and closes the popup root together with this object.
 */
using UnityEngine;

public class TwEventDailyStaminaPurchase : MonoBehaviour
{
	[SerializeField] private UILabel m_Message;
	[SerializeField] private UILabel m_StoneBefore;
	[SerializeField] private UILabel m_StoneAfter;
	[SerializeField] private Commons.LongTap m_EarnButton;
	[SerializeField] private GameObject m_PopupRoot;
	
	
	// Use this for initialization
	void Start ()
	{
    }
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void setEvent(EventDelegate a_Evt){
		m_EarnButton.onTap.Clear ();
		m_EarnButton.onTap.Add (a_Evt);
	}
	
	/// <summary>
	/// The balance comes from the player data in DataManager. With 30 coins and 50 required, cal is
	/// -20, so the label reads "- 20" in red.
	/// </summary>
	public void setCoinLabel(int a_Required){
		m_Message.text = string.Format (Localization.Get ("TW_DAILY_STAMINA_PURCHASE"),a_Required);
		m_StoneBefore.text = MonoSingleton<DataManager>.instance.playerData.coin.ToString ();
		int cal = MonoSingleton<DataManager>.instance.playerData.coin - a_Required;
		if (cal < 0) {
			m_StoneAfter.text = string.Format("- {0}",System.Math.Abs(cal));
			m_StoneAfter.color = Color.red;
		} else {
			m_StoneAfter.text = cal.ToString();
		}
	}

	/// <summary>
	/// Deactivates this object, then show(false) also hides the popup root.
	/// </summary>
	public void onCloseBtnClicked(){
		gameObject.SetActive(false);
		show (false);
	}

	public void show(bool a_Show){
		m_PopupRoot.SetActive (a_Show);
		gameObject.SetActive(a_Show);
	}
}
