/*
 * Skill entry that reports taps: OnClick passes this component to onSkillClick when that field is
 * non-null, and data returns the stored skillData.
 */
using UnityEngine;

public class CharacterDetailSkill : MonoBehaviour
{
    public delegate void SkillClickCallback(CharacterDetailSkill skill);

    public UISprite attr;
    public UILabel rare;
    public UILabel name;

	private SkillClickCallback onSkillClick;
	private CharacterDetailData.Skill skillData;

	public CharacterDetailData.Skill data { get { return this.skillData; } }

	public void Init(CharacterDetailData.Skill data, SkillClickCallback callback, bool setBlank = false)
    {
    }

	public void OnClick()
	{
		if (onSkillClick != null) {
			onSkillClick(this);
		}
	}
}
