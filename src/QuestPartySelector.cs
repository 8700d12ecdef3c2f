/*
 * Builds a list of party cards and tracks which one is centered. Init creates the cards once and
 * centers on the last used party. From then on, the centering callbacks update the name and bpt
 * labels and the matching toggle, call onChange while moving, and call onSelect when movement
 * ends. positionindex drives the prev and next buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestPartySelector : MonoBehaviour
{
    public UILabel currentName;
    public UILabel currentBpt;
    public GameObject partyPrefab;
    public UICenterOnChild centerOnChild;
    public UIScrollView scrollView;

    private QuestParty currentParty;
    private bool initialized;
    private bool positionset;
    private int positionindex;     
    public List<UIToggle> partyToggles = new List<UIToggle>();
    private List<QuestParty> questParties = new List<QuestParty>();
    public delegate void SelectorCallback(QuestData.Party party);
    public SelectorCallback onChange;
    public SelectorCallback onSelect;

    void Awake()
    {
        centerOnChild.onCenter = OnCenter;
        centerOnChild.onFinished = OnFinished;
    }

    public void Init(CharacterIconAsset asset,  QuestData.Chapter chapter,
        QuestData.Area area)
    {
        Init(asset, chapter.parties, area, chapter.lastusepid);
        
    }
    public void Init(CharacterIconAsset asset, List<QuestData.Party> parties,  QuestData.Area area, int selectedPid = 1)
    {
        int i = 0;

        // The body runs only once; later calls do nothing, even when given different parties.
        if (!initialized)
        {
            QuestParty selected = null;
            foreach (var p in parties)
            {                
                QuestParty party = CreateParty(asset, p);
                // 直前に使われたものと同じ場合は、選択時に使用.
                // 保存されたデータには寿命の恐れあり。扱い注意
                if (selectedPid != 0 && selectedPid == p.pid)
                {
                    selected = party;
                    positionindex = i;
                }
                i++;
            }

            // selectは保持。i=0は直前に使われたパーティ.pidが取れてない時に使われる
            if ( selected != null )
            {
                centerOnChild.CenterOn(selected.gameObject.transform);
            }

            for(var idx=0; idx<partyToggles.Count; ++idx )
            {
                // Toggles beyond the number of created parties get their BoxCollider disabled, so
                // they cannot be clicked.
                if ( questParties.Count <= idx )
                {
                    partyToggles[idx].gameObject.GetComponent<BoxCollider>().enabled = false;
                }
            }

            initialized = true;
        }
    }

    QuestParty CreateParty(CharacterIconAsset asset, QuestData.Party data)
    {
        // 選択可能なパーティー
        GameObject partyObj = (GameObject)Object.Instantiate(partyPrefab);
        partyObj.transform.parent = centerOnChild.gameObject.transform;
        partyObj.transform.localScale = Vector3.one;
        QuestParty party = partyObj.GetComponent<QuestParty>();
        party.Init(asset, data);
        // The index equals the card's position in questParties, which the toggles and navigation
        // buttons rely on.
        party.index = questParties.Count;
        questParties.Add(party);
       
        partyObj.SetActive(true);

        return party;
    }

    //選択パーティー上部のナヴィゲートボタン
    public void OnClickNextButton()
    {
        if (currentParty != null)
        {
            // Steps forward and undoes the step past the end. With three parties and index 2, it
            // becomes 3, fails the bound check and returns to 2.
            positionindex++;
            if (positionindex < questParties.Count)
            {
                centerOnChild.CenterOn(questParties[positionindex].gameObject.transform);
            }
            else
            {
                positionindex--;
            }
        }
    }

    public void OnClickPrevButton()
    {
        if (currentParty != null)
        {
            positionindex--;
            if (0 <= positionindex)
            {
                centerOnChild.CenterOn(questParties[positionindex].gameObject.transform);
            }
            else
            {
                positionindex++;
            }
        }
    }

    public void OnClickPartyToggle(GameObject obj)
    {
        // The toggle object's name must be an integer index into the party list; int.Parse throws
        // on any other name.
        int pid = int.Parse(obj.name);
        if (0 <= pid && pid < questParties.Count)
            centerOnChild.CenterOn(questParties[pid].gameObject.transform);
    }
    
    public void OnCenter(GameObject obj)
    {
        if (obj != null)
        {
            var p = obj.GetComponent<QuestParty>();
            currentParty = p;
            // Until the first finished centering, positionindex is left alone, so OnFinished can
            // still center on the card Init chose.
            if (positionset)
                positionindex = currentParty.index;

            if (currentParty.data != null)
            {
                currentName.text = currentParty.GetName();
                currentBpt.text = currentParty.data.bpt.ToString();
                if (onChange != null)
                {
                    onChange(currentParty.data);
                }
            }
            partyToggles[currentParty.index].value = true;
        }
    }

    public void OnFinished()
    {
        if (onSelect != null && currentParty != null)
        {
            onSelect(currentParty.data);
        }
        // On the first finished centering, this moves to the card at positionindex and sets
        // positionset, so later centerings update the index instead.
        if (!positionset)
        {
            centerOnChild.CenterOn(questParties[positionindex].gameObject.transform);
            positionset = true;
        }
    }

    public QuestData.Party GetSelected()
    {
        QuestData.Party ret = null;
        // Uses Unity's object truth test, so a missing or destroyed party yields null.
        if (currentParty)
        {
            ret = currentParty.data;
        }
        return ret;
    }
}
