/*
 * Configures one shop entry button from server status and opens the matching shop scene when it is
 * tapped. Init must run first. It stores the lock flag and announcement URL, sets the lock, sale,
 * new and announcement marks, and registers the tap handler on the LongTap component. A tap then
 * routes by shop type: coin and event have their own scenes, and every other type opens the basic
 * shop with the type passed along.
 */
using UnityEngine;
using Commons;

public class GotoShopButton : MonoBehaviour
{

	[SerializeField]
	private ShopData.SHOPTYPE shopType;
	public ShopData.SHOPTYPE ShopType{get{return shopType;}}

	[SerializeField]
	private GameObject lockObject;

	[SerializeField]
	private GameObject saleMark;

	[SerializeField]
	private GameObject newMark;

	[SerializeField]
	private GameObject announceMark;

	private string announceUrl;

	public bool isLocked{ get; private set; }

	/// <summary>
	/// saleType 1 shows the sale mark and 2 the new mark, each only while unlocked; saleType 2 with
	/// isLocked true hides both.
	/// </summary>
	public void Init(int saleType, bool isLocked, string announceUrl)
	{
		this.isLocked = isLocked;
		this.announceUrl = announceUrl;
		//ロック
		if (lockObject != null)
		{
			lockObject.SetActive(isLocked);
		}
		//セール状態
		if (saleMark != null)
		{
			saleMark.SetActive(!isLocked && saleType == 1);
		}
		//New状態
		if (newMark != null)
		{
			newMark.SetActive(!isLocked && saleType == 2);
		}
		//告知ページ
		if (announceMark != null)
		{
			// Unlike the other marks, the announcement mark ignores the lock and depends only on a
			// non-empty URL.
			announceMark.SetActive(!string.IsNullOrEmpty(announceUrl));
		}
		//クリックしたら遷移
		gameObject.GetComponent<LongTap>().onTap.Add(new EventDelegate(OnClickGotoShopButton));
	}

	public void OnClickGotoShopButton()
	{
		// A locked button stays visible and tappable but navigates nowhere.
		if(isLocked)
		{
			return;
		}

		switch(shopType)
		{
			case ShopData.SHOPTYPE.COIN:
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShopCharge, null);
			break;

			case ShopData.SHOPTYPE.EVENT:
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShopEvent, null);
			break;

			// Any other type, such as GEM, goes to the shared basic shop, which learns which shop
			// to show from the boot parameter.
			default:
			//通常ショップ
			ShopBase.BootParam bootParam = new ShopBase.BootParam();
			bootParam.shopType = shopType;
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShopBasic, bootParam);
			break;
		}
	}

	/// <summary>
	/// Opens the web view with AddScene, on top of the current scene rather than replacing it. It
	/// does nothing when Init received a null or empty URL.
	/// </summary>
	public void OnClickAnnounceButton()
	{
		if(!string.IsNullOrEmpty(announceUrl))
		{
			AnnounceWebView.BootParam bootParam = new AnnounceWebView.BootParam();
			bootParam.url = announceUrl;

			MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, bootParam);
		}
	}
}
