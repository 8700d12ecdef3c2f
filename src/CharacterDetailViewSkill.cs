/*
 * Runs the skill tab: ability plates, skill plates and the latent ability section. Init fills the
 * abilities, then the skills, then the latent section through UpdateEnableButton, which runs again
 * after a latent-skill toggle or release. Choices made in abilitySelect come back through
 * OnUpdateAbilities, which refills the ability plates and broadcasts the change. Tapping the
 * enable button either routes a locked latent skill to the parent's release event or sends the cid
 * to the uskillset endpoint and applies the returned selection.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterDetailViewSkill : MonoBehaviour
{
    #region EditorParams
    [SerializeField] CharacterDetailSkillInfo skillDetailInfo;
    [SerializeField] UITable uiTable;
    [SerializeField] List<CharacterDetailSkillPlate> abilis = new List<CharacterDetailSkillPlate>();
    [SerializeField] List<CharacterDetailSkillPlate> skills = new List<CharacterDetailSkillPlate>();


    [SerializeField] GameObject latentAbilityGroup;
    [SerializeField] CharacterDetailBaseSkillPlate latentAbility;
    [SerializeField] CharacterDetailAbilitySelect abilitySelect;
    [SerializeField] GameObject abilityChangeButton;
    [SerializeField] CharacterDetailMultiBooklize multiBooklizePopup;

    [SerializeField] Commons.LongTap enableButton;
    [SerializeField] GameObject enableMark;
    [SerializeField] GameObject releasebleMark;
    [SerializeField] GameObject booklizeButton;
    [SerializeField] GameObject latentAbilityLockMask;

    #endregion

    #region Member

	CharacterDetailData.Detail detailData;
    CharacterDetailData.BooklizeData booklizeData;
    CharacterDetail parent;

	/// <summary>
	/// Init and UpdateAbilities append to these lists: the masters of used abilities and of the
	/// skills shown.
	/// </summary>
	List<MasterData.Skill> masterAbilis = new List<MasterData.Skill>();
	List<MasterData.Skill> masterSkills = new List<MasterData.Skill>();

    #endregion

    #region Initialize
    public void Init(AssetBundleLoader loader, CharacterDetailData.Detail data, CharacterDetail p)
    {
		parent = p;
		detailData = data;

        UpdateAbilities(data);

        // A skill slot with no skill gets Init(null, null, -1), which clears the plate.
        for (int i = 0; i < skills.Count; ++i)
		{
		    CharacterDetailData.Skill skill = data.GetSkill(i);
		    if (skill != null)
		    {
                skills[i].Init(skill.master, data, i);
                skills[i].onClickSkillDetail = skillDetailInfo.Show;
                masterSkills.Add(skill.master);
		    }
            else
            {
                skills[i].Init(null, null, -1);
            }

		}
        // The ability change button appears only when the detail is flagged isSelf.
        abilityChangeButton.SetActive(data.isSelf);

        UpdateEnableButton();
        // The latent group is visible only when the latent skill and its master both exist.
        latentAbilityGroup.SetActive(detailData.latentSkill != null && detailData.latentSkill.master != null);

        uiTable.Reposition();
    }

    void UpdateEnableButton()
    {
        // True only when the detail is not master-type and its uid equals the player's uid.
        bool isOther =
            !detailData.isMaster &&
            detailData.uid == DataManager.instance.playerData.uid;
        booklizeButton.SetActive(isOther);
        if (detailData.latentSkill != null && detailData.latentSkill.master != null)
        {
            latentAbility.Init(detailData.latentSkill.master);
            if (isOther)
			{
                enableButton.isEnabled = true;
                // A locked skill shows the releasable mark. An unlocked one shows the enable mark
                // only when use_flg is set, so is_lock false with use_flg true turns the enable
                // mark on.
                releasebleMark.SetActive(detailData.latentSkill.is_lock == true);
                enableMark.SetActive(
                    detailData.latentSkill.is_lock == false &&
                    detailData.latentSkill.use_flg == true
                );
            }
            else
            {
                enableButton.isEnabled = false;
                releasebleMark.SetActive(false);
                enableMark.SetActive(false);
            }
        }
        else
        {
            // This branch leaves releasebleMark as it was, so the lock mask below keeps its
            // previous state.
            latentAbility.Init(null);
            enableButton.isEnabled = false;
            enableMark.SetActive(false);
        }
        // The lock mask simply mirrors the releasable mark.
        latentAbilityLockMask.SetActive(releasebleMark.activeSelf);
    }

    public void OnTapBooklizeButton()
    {

        multiBooklizePopup.Show(detailData, parent.bootParam.enableCreateSkillbook);
    }

	public void OnEnableLatentSkill()
    {
        // A locked latent skill is not toggled; the tap is passed to the parent as a RELEASE event
        // carrying its skid.
        if (detailData.latentSkill.is_lock)
        {
            parent.OnSkillDetailEvent(CharacterDetailSkillInfo.EVENT.RELEASE, detailData.latentSkill.skid);
            return;
        }

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "card/uskillset/";
		service.onRecieveResponse += OnReceiveSaveResponse;
		service.request.param.Add("cid", detailData.cid);
		service.isLoading = false;
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		ProtocolManager.Request(service);
    }
    #endregion

    #region Latent Skill Event
    public void OnReceiveSaveResponse(ProtocolService.ProtocolServiceBase service)
	{
		SceneManager.instance.HideLoading();

		object obj;
		// Only a "0" status with an isselect value changes anything. "1" sets use_flg and any
		// other value clears it, after which the markers are refreshed.
		if (service.responseObject.param.TryGetValue("status", out obj) && obj.ToString() == "0")
		{
			if (service.responseObject.param.TryGetValue("isselect", out obj))
			{
				detailData.latentSkill.use_flg = obj.ToString() == "1";
                UpdateEnableButton();
			}
		}
	}

    public void OnTapPotentialAbilityPlate()
    {
        if (detailData.latentSkill != null && detailData.latentSkill.master != null)
        {
            // The same test as isOther in UpdateEnableButton; it decides whether the detail popup
            // offers the player's own actions.
            bool isSelf =
                !detailData.isMaster &&
                detailData.uid == DataManager.instance.playerData.uid;
            skillDetailInfo.ShowLatentSkill(detailData.latentSkill, isSelf);
        }
    }

    public void ReleaseLatentSkill()
    {
        skillDetailInfo.OnClickClose();
        UpdateEnableButton();
    }
    #endregion

    #region Ability Change
    public void OnTapAbilitySelect()
    {
        // The callback is set before Show so that the selection made in the popup comes back here.
        abilitySelect.onUpdate = OnUpdateAbilities;
        abilitySelect.Show(detailData);
    }
    void OnUpdateAbilities(List<CharacterDetailData.Skill> abilities)
    {
        detailData.abilities = abilities;
        UpdateAbilities(detailData);
        SceneManager.instance.SendMessageAll("OnChangeCharacterAbility", detailData); // 能力を変更したので各カードも再取得
    }
    void UpdateAbilities(CharacterDetailData.Detail data)
    {
        for (int i = 0; i < abilis.Count; ++i)
        {
            CharacterDetailData.Skill skill = data.GetAbility(i);
            if (skill != null)
            {
                abilis[i].Init(skill.master, data, i);
                abilis[i].onClickSkillDetail = skillDetailInfo.Show;
                // The select mark shows whether the ability is in use, and only used abilities are
                // added to masterAbilis.
                abilis[i].SelectMark(skill.used);
                if (skill.used)
                {
                    masterAbilis.Add(skill.master);
                }
            }
            else
            {
                abilis[i].Init(null, null, -1);
            }
        }
    }
    #endregion
}
