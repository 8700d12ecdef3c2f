/*
 * Shows the experience gained in two labels, and each level change as "base, arrow, new level",
 * for example "10→12".
 */
using UnityEngine;

public class CompositionDetailBaseInfo : MonoBehaviour {
	public UILabel _gran_exp;
	public UILabel _coin_exp;
	public UILabel _gran_lv;
	public UILabel _coin_lv;

	public void Init(int base_level, int g_exp, int c_exp, int g_lv, int c_lv)
	{
		_gran_exp.text = g_exp.ToString();
		_coin_exp.text = c_exp.ToString ();
		_gran_lv.text = base_level.ToString ()  + Localization.Get ("CMN_ARROW") + g_lv.ToString ();
		_coin_lv.text = base_level.ToString () + Localization.Get ("CMN_ARROW") + c_lv.ToString ();

	}
}
