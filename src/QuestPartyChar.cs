/*
 * Shows one character's icon and stats in a party slot.
 */
using UnityEngine;

public class QuestPartyChar : MonoBehaviour
{
    public CharacterIcon icon;
    public UILabel level;
    public UILabel hp;
    public UILabel atk;
    public UILabel def;
    public UILabel agi;

    public void Init(CharacterIconAsset asset, QuestData.Char data)
    {
        // A null character returns before any change, so the slot keeps whatever active state and
        // text it already had.
        if(data == null)
        {
            return;
        }

        gameObject.SetActive(true);
        icon.Init(data, asset);
        level.text = data.level.ToString();
        hp.text = data.hp.ToString();
        atk.text = data.atk.ToString();
        def.text = data.def.ToString();
        agi.text = data.agi.ToString();
    }
}
