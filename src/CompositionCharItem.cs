/*
 * Wraps a CharacterIcon for one character entry in a composition list. Awake sets whether the name
 * is shown and sends icon clicks to the onSelect delegates. Init copies a few fields into fresh
 * icon data. The selection and disable calls go straight to the icon, which holds the selection
 * state.
 */
using System.Collections.Generic;
using UnityEngine;
using CompositionRecipe = CompositionData.CompositionRecipes.Recipe;

public class CompositionCharItem : MonoBehaviour
{
    public CharacterIcon cicon = null;
    [HideInInspector]
	public CharacterIcon.Data		_data;
	[HideInInspector]
	public CompositionCharItemFrame		frame = null;
    private bool isselect = false;

    [SerializeField]
    public bool enableName = true;

    [HideInInspector]
	public	List<EventDelegate>	onSelect		= new List<EventDelegate>();

    //========================================
    private void Awake()
    {
        cicon.SetEnableName(enableName);
        cicon.onClickCallback = OnSelect;
    }

    /// <summary>
    /// Only mid, attr, rare, awake and flock are copied, so every other icon field, selection
    /// included, keeps the default of a new Data. A null argument passes null on to the icon.
    /// </summary>
    public void Init(CharacterIcon.Data data = null, CharacterIconAsset asset = null)
	{
		_data		= data;

		CharacterIcon.Data	charData = null;
		if(data != null)
        {
            charData = new CharacterIcon.Data();
			charData.mid	= data.mid;
			charData.attr	= data.attr;
            charData.rare   = data.rare;  
            charData.awake  = data.awake;
            charData.flock  = data.flock;
        }

		cicon.Init(charData, asset);
    }

    //============================================

    public void SelectMark(int number, bool flash)
    {
        // The flash time is fixed at 1 second.
        cicon.SelectMark(number, flash, 1.0f);
        
    }

    public void DeselectMark()
    {
        cicon.DeselectMark();
    }

    public void Renumber(int number)
    {
        cicon.Renumber(number);
    }

    public bool IsSelected()
    {
        return cicon.IsSelected();
    }
    //============================================
    public void OnSelect(CharacterIcon icon)
    {
        EventDelegate.Execute(onSelect);
    }

    public void SetDisable(bool disable)
    {
        cicon.SetDisable(disable);
    }
    

}
