/*
 * Fills the base skill panel from the character master: three skill plates, a default ability
 * plate and a latent ability plate. The detail's hideType can blank skill 3 or hide the latent
 * plate. Every plate's click goes to the shared skillInfo popup, and the latent plate uses its
 * book variant.
 */
using UnityEngine;

public class CharacterDetailViewBase : MonoBehaviour
{
    #region EditorParams
    [SerializeField] CharacterDetailBaseSkillPlate skill1;
    [SerializeField] CharacterDetailBaseSkillPlate skill2;
    [SerializeField] CharacterDetailBaseSkillPlate skill3;
    [SerializeField] CharacterDetailBaseSkillPlate defaultAbility;
    [SerializeField] CharacterDetailBaseSkillPlate potentialAbility;
    #endregion

    public CharacterDetailSkillInfo skillInfo;

    CharacterDetailData.Detail detailData;

    public void Init(AssetBundleLoader loader, CharacterDetailData.Detail data)
    {
        detailData = data;

        // The skill ids on the character master decide which skill each plate shows.
        MasterData.Character master = DataManager.instance.GetCharacter(data.mid);
        skill1.Init(DataManager.instance.GetSkill(master.sk1));
        skill1.onClickSkillDetail = OnClickSkillDetail;
        skill2.Init(DataManager.instance.GetSkill(master.sk2));
        skill2.onClickSkillDetail = OnClickSkillDetail;
        // IndexOf returns -1 when hideType is in neither list, so skill 3 shows unless hideType is
        // ALL or SKILL_3; a hideType of LATENT_ABILITY still shows it.
        if (System.Array.IndexOf(new CharacterDetailData.Detail.HideType[]
        {
            CharacterDetailData.Detail.HideType.ALL,
            CharacterDetailData.Detail.HideType.SKILL_3,
            }, data.hideType) == -1)
        {
            skill3.Init(DataManager.instance.GetSkill(master.sk3));
        }
        else
        {
            skill3.Init(null);
        }
        // The click callback is set even when the plate was initialised with null.
        skill3.onClickSkillDetail = OnClickSkillDetail;
        defaultAbility.Init(DataManager.instance.GetSkill(master.psk1));
        defaultAbility.onClickSkillDetail = OnClickSkillDetail;
        
        // The latent plate is visible only when hideType is neither ALL nor LATENT_ABILITY and the
        // master's usk1 resolves to a skill.
        if (System.Array.IndexOf(new CharacterDetailData.Detail.HideType[]
        {
            CharacterDetailData.Detail.HideType.ALL,
            CharacterDetailData.Detail.HideType.LATENT_ABILITY,
            }, data.hideType) == -1)
        {
            var master_usk1 = DataManager.instance.GetSkill(master.usk1);
            potentialAbility.gameObject.SetActive(master_usk1 != null);
            potentialAbility.Init(master_usk1);
        }
        else
        {
            potentialAbility.gameObject.SetActive(false);
            potentialAbility.Init(null);
        }
        // Latent taps open ShowBookLatentSkill instead of the plain Show used by the other plates.
        potentialAbility.onClickSkillDetail = OnClickLatentSkill;
    }

    public void OnSkillClick(CharacterDetailSkill skill)
    {
        skillInfo.Show(skill.data.master);
    }

    public void OnClickSkillDetail(MasterData.Skill data)
    {
        skillInfo.Show(data);
    }

    public void OnClickLatentSkill(MasterData.Skill data)
    {
        skillInfo.ShowBookLatentSkill(data);
    }

    /// <summary>
    /// Closes the skill info popup that the plate taps opened.
    /// </summary>
    public void ReleaseLatentSkill()
    {
        skillInfo.OnClickClose();
    }
}
