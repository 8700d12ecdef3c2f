/*
 * Shows one party inside a pager page. Each CharacterUI slot shows the icon, accessory plate and
 * level of a character with nonzero mid, and is hidden otherwise. The bpt label shows the party's
 * value, or 0 when there is no party. The edit button passes the stored party to onTapEdit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PartyBnSelectorItemParty : MonoBehaviour
{
    public delegate void OnTapEditCallback(PartyData.Party data);
    public OnTapEditCallback onTapEdit;

    #region Serialize

    [SerializeField]
    UILabel name;

    [SerializeField]
    UILabel bpt;

    [SerializeField]
    GameObject editButton;

    #endregion

    #region Members

    PartyData.Party partyData;

    #endregion


    #region CharacterUI 群

    [Serializable]
    public class CharacterUI
    {
        public GameObject obj;
        public CharacterIconBase charIcon;
        public AccessaryPlate accePlate;
        public UILabel level;
    }
    [SerializeField]
    List<CharacterUI> uiChars = new List<CharacterUI>();
    #endregion

    #region 初期化

    void Awake()
    {
        foreach (CharacterUI ui in uiChars)
        {
            // Icon colliders are switched off once at Awake, before any Init.
            ui.charIcon.enbableCollider = false;
        }
    }


    #endregion

    #region Functions

    public void Init(CharacterIconAsset iconAsset, PartyData.Party data)
    {
        this.partyData = data;

        for (int i = 0; i < this.uiChars.Count; i++)
        {
            var ui = this.uiChars[i];

            // A slot hides when there is no party, the party has fewer characters than slots, or
            // the character's mid is 0. Example: with 3 slots and 2 characters, the third slot
            // hides.
            if (data == null || data.chars.Count <= i || data.chars[i].mid == 0)
            {
                ui.obj.SetActive(false);
            }
            else
            {
                ui.obj.SetActive(true);

                var pchar = data.chars[i];

                CharacterIconBase.Data cdata = new CharacterIconBase.Data(){
                    mid = pchar.mid,
                    cid = pchar.cid,
                    attr = pchar.attr,
                    rare = pchar.rare,
                    awake = pchar.cawake
                };

                ui.charIcon.Init(cdata, iconAsset, null);
                // The plate loads through the icon asset's loader, on which PartyBn queued every
                // nonzero accessory id.
                ui.accePlate.Init(pchar.acce, string.Empty, pchar.acceAwake, iconAsset.loader, null);
                ui.level.text = string.Format("Lv.{0}", pchar.level);
            }
        }

        this.bpt.text = data != null ? data.bpt.ToString() : "0";
    }

    public void OnTapEdit()
    {
        if (onTapEdit != null)
        {
            onTapEdit(this.partyData);
        }
    }

    public void OnTapChar(CharacterIconBase icon)
    {
    }

    public void OnLongTapChar(CharacterIconBase icon)
    {
    }

    public bool editButtonEnable
    {
        get
        {
            // Reports whether the button object itself is active, as set by the setter below.
            return this.editButton.activeSelf;
        }
        set
        {
            this.editButton.SetActive(value);
        }
    }

    #endregion
}
