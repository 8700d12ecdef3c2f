/*
 * Shows one party as a row in a list layout. Init stores the battalion and party and copies the
 * party's bpt. Setting bpt also writes it to the label. setupCharacter fills the member slots, and
 * requestChangeStatus advances each slot's status view; both do nothing while party is null. The
 * edit button opens the PartyPnEdit scene with a PartyPnBootParam, the same structure
 * PartyBn.OnTapEdit fills.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PartyPnBootParam
{
    public PartyBnData.PartyBattalion battalion;
    /// <summary>
    /// pid of the party to preselect when the edit scene opens.
    /// </summary>
    public int selectPid;
}

public class PartyBnChild : MonoBehaviour
{
    [SerializeField]
    UILabel bptNum;

    [SerializeField]
    List<PartyBnContainerItem> charaList;

    #region Properties

    static int MAX_PARTY_MEMBER_NUM = PartyBnData.MAX_PN_PARTYMEMBER_NUM;

    int _bpt;
    public int bpt{
        get {
            return _bpt;
        }

        set {
            _bpt = value;
            // Init sets this only for a non-null party, so a row given no party keeps its earlier
            // value and label.
            bptNum.text = bpt.ToString();
        }
    }
    #endregion

    #region Members

    PartyBnData.PartyBattalion battalion = null;
    PartyData.Party party = null;

    #endregion

    #region Functions

    public void Init(PartyBnData.PartyBattalion _battalion, PartyData.Party _party)
    {
        battalion = _battalion;
        party = _party;
        if (party == null)
            return;
        bpt = party.bpt;
    }

    public void setupCharacter(CharacterIconAsset asset)
    {
        if (party == null)
            return;
        // charaList needs at least MAX_PARTY_MEMBER_NUM entries; a missing character or one with
        // mid 0 is passed as null, which hides that slot.
        for (int i = 0; i < MAX_PARTY_MEMBER_NUM; i++ )
        {
            PartyData.Char pchar = party.GetChar(i);
            if (pchar == null || pchar.mid == 0)
                charaList[i].setup(null, asset);
            else
                charaList[i].setup(pchar, asset);
        }
    }

    public void requestChangeStatus()
    {
        if (party == null)
            return;
        for (int i = 0; i < MAX_PARTY_MEMBER_NUM; i++ )
        {
            charaList[i].changeStatus();
        }
    }

    #endregion

    /// <summary>
    /// /編集ボタンを押した（リスト型）
    /// </summary>
    public void OnClickEditBtn()
    {
        PartyPnBootParam param = new PartyPnBootParam();
        param.battalion = battalion;
        param.selectPid = party.pid;
        MonoSingleton<SceneManager>.instance.AddScene(SceneId.PartyPnEdit, param);
    }

    public int GetBpt()
    {
        return bpt;
    }
}
