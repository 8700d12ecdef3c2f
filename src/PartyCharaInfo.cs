/*
 * Shows one character icon with up to four stat bonus labels taken from an equipped accessory. A
 * label appears only when its bonus is non-zero. Positive values use a red-to-orange gradient and
 * an upward triangle; negative ones use a blue gradient, a blue colour tag and a downward
 * triangle. Null data hides the whole object, and a null accessory hides all four labels.
 */
using UnityEngine;
using Commons;
using PartyData;

public class PartyCharaInfo : MonoBehaviour 
{
	[SerializeField] private CharacterIconBase _icon;
	[SerializeField] private UILabel _hp;
	[SerializeField] private UILabel _atk;
	[SerializeField] private UILabel _def;
	[SerializeField] private UILabel _speed;
	[SerializeField] private UIGrid _grid;

	private Color32 pulsTop 	= new Color32 (255, 0, 0, 255);
	private Color32 pulsBottom	= new Color32 (255, 167, 35, 255);
	private Color32 minusTop	= new Color32 (188, 241, 255, 255);
	private Color32 minusBottom	= new Color32 (85, 136, 247, 255);
	
	public void Init(
		CharacterIcon.Data data, 
		CharacterIconAsset asset,
		AcceEquipData.Accessory accs)
	{
		if (data != null)
		{
			gameObject.SetActive (true);
			_icon.Init (data, asset);
			
			if (accs != null)
			{
				_hp.text  = GetParamString (Localization.Get ("CMN_FULL_WIDTH_HP"),accs.hp);
				_atk.text = GetParamString (Localization.Get ("CMN_ATK"),accs.offense);
				_def.text = GetParamString (Localization.Get ("CMN_DEF"),accs.defense);
				_speed.text  = GetParamString (Localization.Get ("CMN_AGI"),accs.agility);
				
				_hp.gradientTop 	= accs.hp >= 0 ? pulsTop : minusTop;
				_hp.gradientBottom	= accs.hp >= 0 ? pulsBottom : minusBottom;
				_atk.gradientTop 	= accs.offense >= 0 ? pulsTop : minusTop;
				_atk.gradientBottom	= accs.offense >= 0 ? pulsBottom : minusBottom;
				_def.gradientTop	= accs.defense >= 0 ? pulsTop : minusTop;
				_def.gradientBottom	= accs.defense >= 0 ? pulsBottom : minusBottom;
				_speed.gradientTop 		= accs.agility >= 0 ? pulsTop : minusTop;
				_speed.gradientBottom	= accs.agility >= 0 ? pulsBottom : minusBottom;
				
				_hp.gameObject.SetActive(accs.hp != 0);
				_atk.gameObject.SetActive(accs.offense != 0);
				_def.gameObject.SetActive(accs.defense != 0);
				_speed.gameObject.SetActive(accs.agility != 0);
			} else {
				_hp.gameObject.SetActive (false);
				_atk.gameObject.SetActive (false);
				_def.gameObject.SetActive (false);
				_speed.gameObject.SetActive (false);
			}
			// Runs after the labels are toggled, so the grid lays out the set that is now shown.
			_grid.Reposition();
		} else {
			gameObject.SetActive (false);
		}
	}
	/// <summary>
	/// For defense -5 the text is the blue tag, the DEF label, "5", the inverted triangle and the
	/// closing tag. For +5 it is the label, "5" and the triangle, with no tag.
	/// </summary>
	private string GetParamString(string type,int param){
		return param >= 0 ? 
			string.Format ("{0}{1}{2}",type,param.ToString(),Localization.Get ("CMN_TRIANGLE")) : 
			string.Format ("[BCF1FF]{0}{1}{2}[-]",type,Mathf.Abs (param).ToString(), Localization.Get ("CMN_INVERTED_TRIANGLE"));
	}
}
