using UnityEngine;

/// <summary>
/// One skill row of a character's list (abilities first, then skills): the attribute mark and the
/// name, with a separator line below. Tapping the row reports its skill.
/// </summary>
public class CompositionSkills : MonoBehaviour
{
	public delegate void OnClickSkillCallback(MasterData.Skill skill);

	public OnClickSkillCallback onClickSkillCallback;

	[SerializeField]
	private UISprite markSprite;
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UISprite lineSprite;

	private MasterData.Skill _data;

	/// <summary>
	/// A null skill shows a blank mark and "--".
	/// </summary>
	public MasterData.Skill data
	{
		get { return _data; }
		set
		{
			_data = value;
			if (_data == null)
			{
				markSprite.spriteName = CommonAtlasSprite.SkillAttrBlankSpriteName();
				nameLabel.text = "--";
			}
			else
			{
				markSprite.spriteName = CommonAtlasSprite.SkillAttrSpriteName(_data.attr);
				nameLabel.text = _data.get_rare_str(_data.rare) + _data.name;
			}
		}
	}

	public bool enableLine
	{
		get { return lineSprite.gameObject.activeSelf; }
		set { lineSprite.gameObject.SetActive(value); }
	}

	private void OnClick()
	{
		if (_data != null && onClickSkillCallback != null)
		{
			onClickSkillCallback(_data);
		}
	}
}
