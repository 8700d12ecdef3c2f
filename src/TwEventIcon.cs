/*
 * Sets up an event tab: its colour and on/off sprite, its title and a notice count badge.
 */
using UnityEngine;

public class TwEventIcon : MonoBehaviour
{
	[SerializeField] private UILabel m_Text;
	[SerializeField] private NoticeNumPrefab m_NoticeNum;
	[SerializeField] private UISprite m_Icon;
	
	private readonly string[] c_SpriteName = new string[]{"red","green","yellow","violet"};

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void setupIcon(int a_Idx,bool a_bEnable){
		// The index wraps over the four colours, so a_Idx 5 with a_bEnable true gives
		// "common_tab_green_on".
		m_Icon.spriteName = string.Format ("common_tab_{0}_{1}", c_SpriteName [a_Idx % c_SpriteName.Length],a_bEnable ? "on" : "off");
	}

	public void setupText(string a_Title){
		m_Text.text = a_Title;
	}

	public void setupNoticeNum(int a_Num){
		m_NoticeNum.Init (a_Num);
	}
}
