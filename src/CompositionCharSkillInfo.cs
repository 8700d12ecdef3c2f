/*
 * Draws one skill row. A null skill gives a blank attribute mark, "--", and a hidden evolution
 * sprite, and the row is deactivated. A skill gives its attribute mark and its rarity text in
 * front of its name, and the row is shown.
 */
using UnityEngine;
using CompositionRecipe = CompositionData.CompositionRecipes.Recipe;

public class CompositionCharSkillInfo : MonoBehaviour
{
	public	UISprite	_mark	= null;
	public	UILabel		_name	= null;
	public	UISprite	_evo	= null;

	public void Init(MasterData.Skill master)
	{
		if (master == null)
		{
			_mark.spriteName	= CommonAtlasSprite.SkillAttrBlankSpriteName();
			_name.text			= "--";
			_evo.enabled		= false;
			this.gameObject.SetActive(false);
		}
		else
		{
			_mark.spriteName	= CommonAtlasSprite.SkillAttrSpriteName(master.attr);
			_name.text			= master.get_rare_str(master.rare) + master.name;
			_evo.enabled		= true;
			this.gameObject.SetActive(true);
		}
	}

}
