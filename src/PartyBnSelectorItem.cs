/*
 * Shows one battalion as a pager page. Init gives each party widget its party from the battalion
 * and adds their bpt into the total label. The name label shows the battalion's name, or a
 * localized default built from pgid when the name is empty; a null battalion shows "-" and a total
 * of 0. Edit taps from the party widgets and taps on the name button are passed on together with
 * this page's battalion.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PartyBnSelectorItem : MonoBehaviour
{
    public delegate void OnTapEditCallback(PartyBnData.PartyBattalion battalion, PartyData.Party party);
    public OnTapEditCallback onTapEdit;

    public delegate void OnTapNameCallback(PartyBnData.PartyBattalion battalion);
    public OnTapNameCallback onTapName;

    #region Serialize

    [SerializeField]
    List<PartyBnSelectorItemParty> parties;

    [SerializeField]
    UILabel partyBnName;

    [SerializeField]
    Commons.LongTap editNameButton;

    [SerializeField]
    UILabel totalBpt;

    /// <summary>
    /// Position in the selector's items list, set by SetItem and read by OnCenter.
    /// </summary>
    public int index;

    #endregion

    PartyBnData.PartyBattalion partyBattalion;

    #region Functions

    public void Init(CharacterIconAsset iconAsset, PartyBnData.PartyBattalion pbData)
    {
        this.partyBattalion = pbData;

        var bpt = 0;
        // With null data the party widgets are not re-initialised and keep what they last showed.
        if (pbData != null)
        {
            for (var i = 0; i < this.parties.Count; i++)
            {
                // Widgets past the battalion's party count get null, which hides their characters
                // and shows a bpt of 0.
                var data = i < pbData.party.parties.Count ? pbData.party.parties[i] : null;
                this.parties[i].Init(iconAsset, data);
                this.parties[i].onTapEdit = OnTapEdit;

                if (data != null)
                {
                    bpt += data.bpt;
                }
            }
            this.partyBnName.text = String.IsNullOrEmpty(pbData.name) ? Localization.Format("PARTY_BATTALION_FORMAT",pbData.pgid) : pbData.name;
        }
        else
        {
            this.partyBnName.text = "-";
        }
        this.totalBpt.text = bpt.ToString();

    }

    public void OnTapNameBtn()
    {
        if (onTapName != null)
        {
            onTapName(this.partyBattalion);
        }
    }

    void OnTapEdit(PartyData.Party party)
    {
        if (onTapEdit != null)
        {
            onTapEdit(this.partyBattalion, party);
        }
    }

    public string Name
    {
        get
        {
            // Returns the label, so an unnamed battalion gives back the localized default text,
            // not an empty name.
            return this.partyBnName.text;
        }
        set
        {
            this.partyBattalion.name = value;
            this.partyBnName.text = value;
        }
    }

    public void ChangeEnableOfEditButtons(bool state)
    {
        // The name button is disabled through its BoxCollider, while each party's edit button is
        // hidden outright.
        editNameButton.GetComponent<BoxCollider>().enabled = state;
        foreach (var party in parties)
        {
            party.editButtonEnable = state;
        }
    }
    
    public PartyBnData.PartyBattalion GetData()
    {
        return partyBattalion;
    }
    #endregion
}
