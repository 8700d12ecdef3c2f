/*
 * Confirms a party by copying the characters and accessories now in the edit drop slots into its
 * own icon lists. It sums their power and titles the popup with the party name. Tapping an icon
 * opens the matching detail scene.
 */
using UnityEngine;
using System.Collections.Generic;
using PartyData;

public class PartyConfirmPopup : UIPopup
{
	// Field
	[SerializeField] public UILabel titleLabel;
	[SerializeField] public UILabel powerLabel;
	[SerializeField] public GameObject okButtonObj;
	
	[SerializeField] public List<CharacterIconBase> icons = new List<CharacterIconBase>();
	[SerializeField] public List<AccessoryIconBase> asscs = new List<AccessoryIconBase>();
	
	/// <summary>
	/// Marked obsolete with error set, so any call to this overload fails to compile. Callers must
	/// use the overload that takes the party contents.
	/// </summary>
	[System.ObsoleteAttribute("cannot use this function.", true)] 
	public override void Show(UIPopup.Callback callback)
	{
	}
	
	public virtual void Show(
		int pid, 
		PartyDragCharacter charIcon, 
		CharacterIconAsset charAsset, 
		PartyDragAccessory accsIcon, 
		AccessoryIconAsset accsAsset,
		UIPopup.Callback callback, 
		string partyName)
	{	
		base.Show(callback);
		
		long power = 0;
		// Slot i of each list mirrors drop target i. A missing or empty target hides that slot,
		// and only shown icons add to the power total.
		for(int i = 0; i < icons.Count; i++) {

			PartyDropCharacter target = charIcon.GetTarget<PartyDropCharacter>(i);
			if(target != null && target.iconData != null)
			{
				icons[i].gameObject.SetActive(true);
				icons[i].onClickCallback = OnClickIcon;
				icons[i].Init(target.iconData, charAsset);

				power += Commons.Util.GetPower(target.iconData);
			}
			else
			{
				icons[i].gameObject.SetActive(false);
			}
		}
		for(int i = 0; i < asscs.Count; i++) {

			PartyDropAccessory target = accsIcon.GetTarget<PartyDropAccessory>(i);
			if(target != null && target.iconData != null)
			{
				asscs[i].gameObject.SetActive(true);
				asscs[i].onClickCallback = OnClickAccs;
				asscs[i].Init(target.iconData, accsAsset);
				
				power += Commons.Util.GetPower(target.iconData);
			}
			else
			{
				asscs[i].gameObject.SetActive(false);
			}
		}
		
		// An empty party name falls back to a numbered title built from pid.
		string id = string.IsNullOrEmpty(partyName) ? Localization.Format("BTL_PARTY_NO_FORMAT", pid) : partyName;
		this.titleLabel.text = Localization.Format("PARTY_CONFIRMATION_FORMAT", id);
		this.powerLabel.text = power.ToString();
	}
	
	private void OnClickIcon(CharacterIconBase icon)
	{
		CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
		
		param.parent = null;
		param.mid = icon.data.mid;
		param.cid = icon.data.cid;
		
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
	}
	
	private void OnClickAccs(AccessoryIconBase icon)
	{
		AcceDetail.BootParam param = new AcceDetail.BootParam();
		
		param.parent = null;
		param.eid = icon.data.eid;
		
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
	}
}
