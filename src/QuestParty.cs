/*
 * Holds one party's data and fills each character slot from it by position. GetName falls back to
 * a localized label plus the pid, so an unnamed party with pid 3 reads as that label followed by
 * 3.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestParty : MonoBehaviour
{
    [HideInInspector]
    public int index;
    [HideInInspector]
    public QuestData.Party data;

    public List<QuestPartyChar> chars = new List<QuestPartyChar>();

    public void Init(CharacterIconAsset asset, QuestData.Party data)
    {
        this.data = data;
        for(int i=0; i<chars.Count; i++)
        {
            chars[i].Init(asset, data.GetChar(i));
        }
    }

    public string GetName()
    {
        if(!string.IsNullOrEmpty(data.name))
        {
            return data.name;
        }

        return Localization.Get("NONAMEPARTY") + data.pid.ToString();
    }
}
