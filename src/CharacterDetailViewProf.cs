/*
 * Fills the profile labels from the character master. The voice button and the random-voice mark
 * appear only for owned characters that have the matching flag. If no master is found, every label
 * is cleared and both are hidden.
 */
using UnityEngine;

public class CharacterDetailViewProf : MonoBehaviour
{
    #region EditorParams
    public UILabel voiceActor;
    public UILabel illustrator;
    public UILabel comment;
    public UILabel profile;
    public GameObject voiceBtn;
    public GameObject voiceMark;
    #endregion

    public void Init(AssetBundleLoader loader, CharacterDetailData.Detail data)
    {
        MasterData.Character master = DataManager.instance.GetCharacter(data.mid);
        if (master != null)
        {
            voiceActor.text = master.vact;
            illustrator.text = master.iltr;
            comment.text = master.words;
            profile.text = master.info;
            voiceBtn.SetActive(data.enableVoice && data.isOwned);
            voiceMark.SetActive(data.enableRandomVoice && data.isOwned);
        }
        else
        {
            voiceActor.text = string.Empty;
            illustrator.text = string.Empty;
            comment.text = string.Empty;
            profile.text = string.Empty;
            voiceBtn.SetActive(false);
            voiceMark.SetActive(false);
        }
    }
}
