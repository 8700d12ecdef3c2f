/*
 * Holds simple data types for the book screens, each filled from a server dictionary except Char.
 * Every key is optional: a missing key leaves the field at its default, and numeric values go
 * through int.Parse. Skill also copies attribute, rarity and name from master data, while
 * SkillList and SkillTree build their child lists and counts from nested collections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BookData
{
	public class Char : CharacterIcon.Data
	{
		/// <summary>
		/// Only cid comes from the caller. Unity's integer Random range excludes its maximum, so
		/// attr is 1 to 4, rare is 10 to 70 in steps of 10, awake is 0 to 3, flock is 0 or 1 and
		/// price is 0 to 9999.
		/// </summary>
		public Char(string cid)
		{
			this.cid	= cid;
			this.mid	= MonoSingleton<DataManager>.instance.DebugRandomCharacterMId();
			this.attr	= UnityEngine.Random.RandomRange(1, 5);
			this.rare	= UnityEngine.Random.RandomRange(1, 8) * 10;
			this.awake	= UnityEngine.Random.RandomRange(0, 4);
			this.flock	= UnityEngine.Random.RandomRange(0, 2);
			this.price	= UnityEngine.Random.RandomRange(0, 10000);
		}
	}

	public class CharList
	{
		public int				maxChar;
		public List<Char>		charList = new List<Char>();
	}

	public class SkillBook
	{
		public bool disable;
		public int type;
		public int category;
		public int id;
		public int attr;
		public int rare;
		public int group;
		public string name;
		public SkillBook(string key, System.Collections.Generic.IDictionary<string, object> data)
		{
			object obj;
			if(data.TryGetValue("def_skillid", out obj)){
				this.id		= int.Parse(obj.ToString());
			}
			if(data.TryGetValue("attr", out obj)){
				this.attr	= int.Parse(obj.ToString());
			}
			if(data.TryGetValue("rarity", out obj)){
				this.rare	= int.Parse(obj.ToString());
			}
			if(data.TryGetValue("name", out obj)){
				this.name	= obj.ToString();
			}
			if(data.TryGetValue("type", out obj)){
				this.type	= int.Parse(obj.ToString());
			}
			if(data.TryGetValue("category", out obj)){
				this.category	= int.Parse(obj.ToString());
			}
			// The group comes from the dictionary key, not the value, so the key must be an
			// integer string.
			this.group	= int.Parse(key);
		}
	}
	public class Skill
	{
		public int id;
		public int attr;
		public int rare;
		public string name;
		public bool disable;
		public bool refer;

		public Skill(int id = 0)
		{
			this.id		= id;
		}
		public Skill(System.Collections.Generic.IDictionary<string, object> data)
		{
			object obj;
			if(data.TryGetValue("id", out obj)){
				this.id		= int.Parse(obj.ToString());
			}
			else{
				// A missing id falls back to skill 1, so the master lookup below always has an id.
				this.id		= 1;
			}
			// The master skill is dereferenced directly, so the lookup must return an entry for
			// this id.
			MasterData.Skill skill = MonoSingleton<DataManager>.instance.GetSkill(this.id);
			this.attr		= skill.attr;
			this.rare		= skill.rare;
			this.name		= skill.name;
			// refer becomes true only when refer_flg parses to exactly 1; any other value leaves
			// it false.
			if(data.TryGetValue("refer_flg", out obj) && int.Parse(obj.ToString()) == 1){
				this.refer		= true;
			}
		}
	}

	public class SkillList
	{
		public int					maxSkill;
		public int					numSkill;
		public List<SkillBook>		skillList = new List<SkillBook>();

		public SkillList()
		{
			
		}
		public SkillList(System.Collections.Generic.IDictionary<string, object> data)
		{
			this.maxSkill	= 0;
			this.numSkill	= 0;
			object obj;
			if(data.TryGetValue("skillbook", out obj))
			{
				// Each entry of the skillbook map becomes a SkillBook, with the entry's key passed
				// as the group.
				foreach(KeyValuePair<string, object> sb in obj as System.Collections.Generic.IDictionary<string, object>)
				{
					this.skillList.Add(new SkillBook(sb.Key,  sb.Value as System.Collections.Generic.IDictionary<string, object>));
					this.maxSkill++;
				}
				// numSkill starts equal to the number of entries read; it stays 0 when the
				// skillbook key is absent.
				this.numSkill = this.maxSkill;
			}
		}
	}

	public class SkillTree
	{
		public string		name;
		public Skill		resultSkill;
		public int			maxSkill;
		public int			numSkill;
		public List<Skill>	lSkills = new List<Skill>();
		public List<Skill>	rSkills = new List<Skill>();

		public SkillTree()
		{
			
		}
		public SkillTree(System.Collections.Generic.IDictionary<string, object> data)
		{
			this.maxSkill	= 0;
			this.numSkill	= 0;
			object obj;
			if(data.TryGetValue("skill_data", out obj))
			{
				System.Collections.Generic.IDictionary<string, object> skill_data = obj as System.Collections.Generic.IDictionary<string, object>;

				object dat;
				if(skill_data.TryGetValue("name", out dat)){
					this.name	= dat.ToString();
				}

				if(skill_data.TryGetValue("skill_list", out dat))
				{
					// Only lSkills is filled from skill_list; rSkills and resultSkill are not set
					// by this constructor.
					foreach(object skill in dat as object[])
					{
						this.lSkills.Add(new Skill(skill as System.Collections.Generic.IDictionary<string, object>));
						this.maxSkill++;
					}
					this.numSkill = this.maxSkill;
				}
			}
		}
	}

	/// <summary>
	/// エピソード表示エリア
	/// </summary>
	public class StoryCaption
	{
		public string	id;
		public string	name;
		public string	qcid;
		public string	qaid;
		public string	imgUrl;

		public StoryCaption(System.Collections.Generic.IDictionary<string, object> data)
		{
			object obj;
			if(data.TryGetValue("id", out obj)){
				this.id		= obj.ToString();
			}
			if(data.TryGetValue("name", out obj)){
				this.name	= obj.ToString();
			}
			if(data.TryGetValue("qcid", out obj)){
				this.qcid	= obj.ToString();
			}
			if(data.TryGetValue("qaid", out obj)){
				this.qaid	= obj.ToString();
			}
			if(data.TryGetValue("imgurl", out obj)){
				this.imgUrl	= obj.ToString();
			}
		}

		public string assetName
		{
			get
			{
				// A name is produced only when both ids are non-empty. For example, qcid "3" and
				// qaid "12" give "quest/evbanner/3_12"; otherwise the result is empty.
				if(!string.IsNullOrEmpty(this.qcid) && !string.IsNullOrEmpty(this.qaid))
				{
					return string.Format("quest/evbanner/{0}_{1}", this.qcid, this.qaid);
				}
				return string.Empty;
			}
		}
	}

	public class StoryArea
	{
		public int qaid;
		public string areaCaption;
		public string areaName;
		
		public StoryArea(System.Collections.Generic.IDictionary<string, object> data)
		{
			object obj;
			if(data.TryGetValue("qaid", out obj))
			{
				// Unlike StoryCaption, which keeps qaid as a string, this class and Story parse it
				// into an int.
				this.qaid = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("acapt", out obj))
			{
				this.areaCaption = obj.ToString();
			}
			if(data.TryGetValue("aname", out obj))
			{
				this.areaName = obj.ToString();
			}
		}
	}

	public class Story
	{
		public string	id;
		public string	name;
		public int	qaid;

		public Story(System.Collections.Generic.IDictionary<string, object> data)
		{
			object obj;
			if(data.TryGetValue("idname", out obj)){
				this.id   = obj.ToString();
			}
			if(data.TryGetValue("name", out obj)){
				this.name = obj.ToString();
			}
			if(data.TryGetValue("qaid", out obj)){
				this.qaid = int.Parse(obj.ToString());
			}
		}
	}

}
