/*
 * Holds one battalion for a list layout. Init gives each of the first MAX_PN_PARTY_NUM child rows
 * its party from the battalion, or clears every row for null data. The remaining methods pass each
 * call on to every child and add up their bpt.
 */
using UnityEngine;
using System.Collections.Generic;

// 部隊編成の一つの部隊
public class PartyBnItem : MonoBehaviour
{
    #region CONST
    static int MAX_PARTY_NUM = PartyBnData.MAX_PN_PARTY_NUM;
    #endregion

    #region Serialize

    [SerializeField]
    List<PartyBnChild> childList;

    #endregion

    #region Public Members

    // 編成データ
    [HideInInspector]
    public PartyBnData.PartyBattalion data;

    // 部隊番号
    [HideInInspector]
    public int index;

    // 部隊名
    [HideInInspector]
    public string name = string.Empty;

    #endregion

    #region Functions

    public void Init(int _index, PartyBnData.PartyBattalion _data)
    {
        data = _data;
        index = _index;
        // Null data clears every child but still stores index and keeps the previous name.
        if (data == null)
        {
            foreach(PartyBnChild child in childList)
            {
                child.Init(null, null);
            }
            return;
        }
        name = data.name;
        for (int i = 0; i < MAX_PARTY_NUM; i++)
        {
            // childList needs at least MAX_PARTY_NUM entries. Children past that count are not
            // re-initialised here but still take part in setupCharacter, requestChangeStatus and
            // GetBpt.
            childList[i].Init(data, data.party.Get(i));
        }
    }

    public void setupCharacter(CharacterIconAsset iconAsset)
    {
        foreach(PartyBnChild child in childList)
        {
            child.setupCharacter(iconAsset);
        }
    }

    public void requestChangeStatus()
    {
        foreach(PartyBnChild child in childList)
        {
            child.requestChangeStatus();
        }
    }

    public int GetBpt()
    {
        int bpt = 0;
        foreach(PartyBnChild child in childList)
        {
            // Sums every child's last stored bpt, including rows whose party was null.
            bpt += child.GetBpt();
        }
        return bpt;
    }

    public string GetPartyName()
    {
        return name;
    }
    #endregion

}
