/*
 * Shows one reward entry with a name, description, price, an item icon with an optional sale or
 * new badge, and an earn button in one of three states. An optional announce button opens the item
 * detail scene for a given announce ID. TwEventTotalShop extends this class with a progress bar.
 */
using UnityEngine;

public class TwEventGeneralReward : MonoBehaviour
{
	[SerializeField] private UILabel m_NameLabel;
	[SerializeField] private UILabel m_DescLabel;
	[SerializeField] private UILabel m_PriceDesc;
	[SerializeField] private Commons.LongTap m_EarnButton;
	[SerializeField] private UISprite m_EarnSprite;
	[SerializeField] private UILabel m_EarnButtonLabel;
	[SerializeField] private GameObject m_DescButton;
	[SerializeField] private UILabel m_DescButtonLabel;
	[SerializeField] private UISprite m_SaleIcon;
	[SerializeField] private MultiTypeIcon m_Icon;

	public enum EarnBtnState{
		ENABLE,
		DISABLE,
		GOTO_SHOP,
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
	/// Clearing first means the earn button keeps only the latest handler.
	/// </summary>
	public void setEarnEvent(EventDelegate a_Func){
		m_EarnButton.onTap.Clear ();
		m_EarnButton.onTap.Add (a_Func);
	}

	public void setLabels(string a_Name,string a_Desc,string a_Price){
		m_NameLabel.text = a_Name;
		m_DescLabel.text = a_Desc;
		m_PriceDesc.text = a_Price;
	}

	/// <summary>
	/// a_SaleState 0 hides the badge, 1 shows the sale sprite and 2 the new sprite. Any other
	/// nonzero value shows the badge with its previous sprite.
	/// </summary>
	public void setIcon(BonusData.Loaders a_loader,BonusData.Item a_IconData, int a_SaleState){
		m_Icon.Init (a_loader, a_IconData, false);
		m_SaleIcon.gameObject.SetActive(!(0 == a_SaleState));
		switch( a_SaleState ){
		case 1:
			m_SaleIcon.spriteName = "shop_icon_sale";
			break;
		case 2:
			m_SaleIcon.spriteName = "shop_icon_new";
			break;
		}
	}

	/// <summary>
	/// ENABLE and GOTO_SHOP leave the LongTap on and differ only in sprite colour and label text.
	/// DISABLE greys the button and turns the LongTap off.
	/// </summary>
	public void setRewardEnable(EarnBtnState a_State){
		switch (a_State) {
		case EarnBtnState.ENABLE:
			m_EarnSprite.spriteName = "common_btn_type01_blue";
			m_EarnButtonLabel.text = Localization.Get("TW_DAILY_STAMINA_EARN");
            m_EarnButton.enabled = true;
			break;
		case EarnBtnState.DISABLE:
			m_EarnSprite.spriteName = "common_btn_type01_gray";
			m_EarnButtonLabel.text = Localization.Get("TW_DAILY_STAMINA_EARN");
            m_EarnButton.enabled = false;
			break;
		case EarnBtnState.GOTO_SHOP:
			m_EarnSprite.spriteName = "common_btn_type01_red";
			m_EarnButtonLabel.text = Localization.Get("TW_EVENT_SHOP");
            m_EarnButton.enabled = true;
			break;
		}
	}

	/// <summary>
	/// The EventDelegate finds onAnnounceClicked by name and passes a_AnnounceID as its first
	/// parameter, so renaming that method breaks the link. When a_bHasAnnounce is false the button
	/// is hidden and its old handlers stay.
	/// </summary>
	public void setAnnounce(bool a_bHasAnnounce,string a_AnnounceID){
		m_DescButton.SetActive (a_bHasAnnounce);
		if (a_bHasAnnounce) {
			EventDelegate evt = new EventDelegate(this ,"onAnnounceClicked");
			evt.parameters[0].value = a_AnnounceID;
			Commons.LongTap lt = m_DescButton.GetComponent<Commons.LongTap>();
			lt.onTap.Clear();
			lt.onTap.Add(evt);
		}
	}

	/// <summary>
	/// Opens the ItemDetail scene for the announce ID, passing true in its boot parameters.
	/// </summary>
	private void onAnnounceClicked(string a_AnnounceID){
		MonoSingleton<SceneManager>.instance.AddScene (SceneId.ItemDetail,new ItemDetail.BootParam(a_AnnounceID,true));
	}
}
