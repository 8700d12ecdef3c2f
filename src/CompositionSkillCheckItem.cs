/*
 * Drives one row of a skill or ability checklist, built from Data that copies fields from a
 * Skill_and_New. Init applies header styling for the two head types, fills the attribute, rarity
 * and name, and syncs the checkbox look through OnChangeValue. In confirm mode the checkbox is
 * hidden and the attribute icon is moved 20 units left to take its space. Otherwise the new mark
 * is hidden. getData and getCheckBox let callers read back the row and its current check.
 */
using UnityEngine;

public class CompositionSkillCheckItem : MonoBehaviour
{
	public enum TYPE
	{
		NONE	= 0,
		ABILITY_HEAD,
		SKILL_HEAD,
	};

	public class Data {
		public int		id;
		public int 		attr;
		public int 		rare;
		public string 	name;		
		public bool		check;
		public TYPE		type;
		
		/// <summary>
		/// Parameterless constructor leaves every field at its default, so type is NONE and check
		/// is false.
		/// </summary>
		public Data()
		{
		}
		
		public Data( CompositionData.CompositionExecute.Skill_and_New skill_data, TYPE type )
		{
			this.id     = skill_data.master.id;
			this.attr   = skill_data.master.attr;
			this.rare   = skill_data.master.rare;
			this.name   = skill_data.master.name;
			this.check	= skill_data.check;
			this.type	= type;
		}
	};
	
	[SerializeField]
	UISprite grayBack;

	[SerializeField]
	UISprite borderBold;
	[SerializeField]
	UISprite borderNormal;
	[SerializeField]
	UISprite borderBottom;

	[SerializeField]
	UIToggle checkBox;
	
	[SerializeField]
	UISprite attrSprite;
	
	[SerializeField]
	UILabel rareLabel;
	
	[SerializeField]
	UILabel nameLabel;
	

	[SerializeField]
	GameObject	headerObject;
	[SerializeField]
	UILabel		headerLabel;

	[SerializeField]
	UILabel		newMark;

	private Data				_data;
	private static Color		enableTextColor	= new Color(0.36f,0.20f,0.02f,1.0f);
	private static Color		disableTextColor= new Color(0.16f,0.16f,0.16f,1.0f);

	public void Init( Data data, bool confirm = false )
	{
		_data = data;

		// NONE rows leave the borders and header as they are in the prefab. Only the two head
		// types change them.
		if( _data.type == TYPE.ABILITY_HEAD )
		{
			borderNormal.gameObject.SetActive( false );
			borderBold.gameObject.SetActive( true );
			headerObject.gameObject.SetActive(true);
			headerLabel.text			  = Localization.Get( "CMN_ABILITY" );
		}
		else if( _data.type == TYPE.SKILL_HEAD )
		{
			borderNormal.gameObject.SetActive( false );
			borderBold.gameObject.SetActive( true );
			headerObject.gameObject.SetActive(true);
			headerLabel.text			  = Localization.Get( "CMN_SKILL" );
		}
		
		attrSprite.spriteName = CommonAtlasSprite.SkillAttrSpriteName(_data.attr);
		rareLabel.text = MasterData.Skill.RareString(_data.rare);
		nameLabel.text = _data.name;
		checkBox.value = _data.check;
		// Called here so the colours and grey background match the initial check state.
		OnChangeValue();
		
		if( confirm )
		{
			checkBox.gameObject.SetActive(false);
			Vector3 posAttrSprite = attrSprite.gameObject.transform.localPosition;
			posAttrSprite.x -= 20;
			attrSprite.gameObject.transform.localPosition = posAttrSprite;
		}
		else
		{
			newMark.gameObject.SetActive(false);
		}
	}
	
	public void OnChangeValue()
	{
		// Checked rows get the darker disabled text colour and the grey background. Unchecked rows
		// use the brown enabled colour.
		Color	cl	= checkBox.value ? disableTextColor : enableTextColor;
		rareLabel.color = cl;
		nameLabel.color = cl;
		grayBack.gameObject.SetActive(checkBox.value);
	}

	public void SetBottomLine()
	{
		borderBottom.gameObject.SetActive(true);
	}
	
	public Data getData()
	{
		return _data;
	}
	
	public bool getCheckBox()
	{
		return checkBox.value;
	}
}
