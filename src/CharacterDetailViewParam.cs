/*
 * Shows a character's stat tables and experience progress. A master-type detail gets only the
 * max-stat table, filled from the character master, and the exp group is hidden. Any other detail
 * gets current and max stats from the detail itself plus the exp bar. parameterTable is
 * repositioned last because its child tables may have been shown or hidden.
 */
using UnityEngine;

public class CharacterDetailViewParam : MonoBehaviour
{
    #region EditorParams

    [SerializeField] GameObject expGroup;
    [SerializeField] UILabel nextExp;
    [SerializeField] UISlider expSlider;

    /// <summary>
    /// Groups one stat table with its four labels: Init writes the values and shows the table, Hide
    /// deactivates it.
    /// </summary>
    [System.Serializable]
    class UIParams
    {
        [SerializeField] UITable baseTable;
        [SerializeField] UILabel hpLabel;
        [SerializeField] UILabel atkLabel;
        [SerializeField] UILabel defLabel;
        [SerializeField] UILabel agiLabel;

        public void Init(int hp, int atk, int def, int agi)
        {
            hpLabel.text = hp.ToString();
            atkLabel.text = atk.ToString();
            defLabel.text = def.ToString();
            agiLabel.text = agi.ToString();
            Show();
        }
        public void Show()
        {
            baseTable.gameObject.SetActive(true);
            // Reposition runs after activation so the table lays out its now-visible rows.
            baseTable.Reposition();
        }
        public void Hide()
        {
            baseTable.gameObject.SetActive(false);
        }
    }

    [SerializeField] UIParams uiParams;
    [SerializeField] UIParams uiMaxParams;
    [SerializeField] UITable parameterTable;

    #endregion

    public void Init(AssetBundleLoader loader, CharacterDetailData.Detail data)
    {
        MasterData.Character master = DataManager.instance.GetCharacter(data.mid);

        if (data.isMaster)
        {
            uiParams.Hide();
            uiMaxParams.Init(master.hp, master.atk, master.def, master.agi);
            expGroup.SetActive(false);
        }
        else
        {
            uiParams.Init(data.b_hp, data.b_offense, data.b_defense, data.b_agility);
            uiMaxParams.Init(data.max_hp, data.max_offense, data.max_defense, data.max_agility);
            expGroup.gameObject.SetActive(true);
            // Below max level, nextexprate is treated as a percentage, so 45 gives a slider value
            // of 0.45. At max level the label shows "-" and the bar is full.
            if (data.level < data.maxlevel)
            {
                nextExp.text = data.nextexp.ToString();
                expSlider.value = data.nextexprate / 100f;
            }
            else
            {
                nextExp.text = "-";
                expSlider.value = 1f;
            }
        }
        parameterTable.Reposition();
    }
}
