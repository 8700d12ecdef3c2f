using System.Collections.Generic;
using UnityEngine;

namespace CharacterDetailData
{
	/// <summary>
	/// What the character detail screen shows of one character: a card from "card/carddetail/"
	/// (with its owner when it is another player's), or a master entry built from its mid, which
	/// the caller completes from "card/howtoget/". Fields keep their defaults for missing keys.
	/// </summary>
	public class Detail : CharacterIconBase.Data
	{
		/// <summary>Which parts of the base skills are kept hidden ("hidetype").</summary>
		public enum HideType
		{
			NONE = 0,
			ALL,
			SKILL_3,
			LATENT_ABILITY,
		}

		public MasterData.Character.TYPE type;
		public int level;
		public int maxlevel;
		public int nextexp;
		public int nextexprate;

		public int b_hp;
		public int b_offense;
		public int b_defense;
		public int b_agility;
		public int max_hp;
		public int max_offense;
		public int max_defense;
		public int max_agility;

		public List<Skill> skills = new List<Skill>();
		public List<Skill> abilities = new List<Skill>();
		public LatentSkill latentSkill;
		// Blank skill and ability books the player holds, for making skill books.
		public BonusData.Item sblank;
		public BonusData.Item ablank;

		public bool isMaster;
		public bool isOwned;
		public bool isSelf;
		public bool isCompositionBase;
		public bool isEnableComposition;
		public bool isEnableAwake;
		public bool is_trans;
		public bool noSpine;
		public HideType hideType;

		public List<string> voiceIds = new List<string>();
		public List<string> randVoiceIds = new List<string>();
		public List<AudioClip> voiceClips = new List<AudioClip>();
		public List<AudioClip> randVoiceClips = new List<AudioClip>();
		public bool enableVoice;
		public bool enableRandomVoice;

		// Owner of the card.
		public string uid;
		public string uname;
		public int ulevel;
		public string gname;
		public int friend;
		public int title1;
		public int title2;
		public CharacterIconBase.Data favorite;

		/// <summary>A master entry: the level shown is the master's cap.</summary>
		public Detail(long mid) : base(mid)
		{
			this.isMaster = true;
			MasterData.Character master = DataManager.instance.GetCharacter(mid);
			this.type = master.type;
			this.maxlevel = master.maxlv;
		}

		public Detail(IDictionary<string, object> data) : base(data)
		{
			object val;
			if (data.TryGetValue("level", out val)) {
				this.level = int.Parse(val.ToString());
			}
			if (data.TryGetValue("maxlevel", out val)) {
				this.maxlevel = int.Parse(val.ToString());
			}
			if (data.TryGetValue("nextexp", out val)) {
				this.nextexp = int.Parse(val.ToString());
			}
			if (data.TryGetValue("nextexprate", out val)) {
				this.nextexprate = int.Parse(val.ToString());
			}
			if (data.TryGetValue("b_hp", out val)) {
				this.b_hp = int.Parse(val.ToString());
			}
			if (data.TryGetValue("b_offense", out val)) {
				this.b_offense = int.Parse(val.ToString());
			}
			if (data.TryGetValue("b_defense", out val)) {
				this.b_defense = int.Parse(val.ToString());
			}
			if (data.TryGetValue("b_agility", out val)) {
				this.b_agility = int.Parse(val.ToString());
			}
			if (data.TryGetValue("max_hp", out val)) {
				this.max_hp = int.Parse(val.ToString());
			}
			if (data.TryGetValue("max_offense", out val)) {
				this.max_offense = int.Parse(val.ToString());
			}
			if (data.TryGetValue("max_defense", out val)) {
				this.max_defense = int.Parse(val.ToString());
			}
			if (data.TryGetValue("max_agility", out val)) {
				this.max_agility = int.Parse(val.ToString());
			}
			// Skills come as bare ids, abilities (pskills) as maps with their slot and use.
			if (data.TryGetValue("skills", out val)) {
				foreach (object v in val as object[]) {
					this.skills.Add(new Skill(int.Parse(v.ToString())));
				}
			}
			if (data.TryGetValue("pskills", out val)) {
				foreach (object v in val as object[]) {
					this.abilities.Add(new Skill(v as IDictionary<string, object>));
				}
			}
			if (data.TryGetValue("uskill", out val)) {
				this.latentSkill = new LatentSkill(val as IDictionary<string, object>);
			}
			if (data.TryGetValue("sblank", out val)) {
				this.sblank = new BonusData.Item(null, val as IDictionary<string, object>);
			}
			if (data.TryGetValue("ablank", out val)) {
				this.ablank = new BonusData.Item(null, val as IDictionary<string, object>);
			}
			if (data.TryGetValue("is_trans", out val)) {
				this.is_trans = int.Parse(val.ToString()) == 1;
			}
			if (data.TryGetValue("is_composition_base", out val)) {
				this.isCompositionBase = int.Parse(val.ToString()) == 1;
			}
			if (data.TryGetValue("is_enable_composition", out val)) {
				this.isEnableComposition = int.Parse(val.ToString()) == 1;
			}
			if (data.TryGetValue("is_enable_awake", out val)) {
				this.isEnableAwake = int.Parse(val.ToString()) == 1;
			}
			// Voices, spine and hiding as "card/howtoget/" sends them.
			if (data.TryGetValue("isowned", out val)) {
				this.isOwned = int.Parse(val.ToString()) == 1;
			}
			if (data.TryGetValue("svoice", out val)) {
				foreach (object v in val as object[]) {
					this.voiceIds.Add(v.ToString());
				}
			}
			if (data.TryGetValue("rvoice", out val)) {
				foreach (object v in val as object[]) {
					this.randVoiceIds.Add(v.ToString());
				}
			}
			// Provisional; the screen recomputes it from the clips that load.
			this.enableVoice = 0 < this.voiceIds.Count;
			if (data.TryGetValue("nospine", out val)) {
				this.noSpine = int.Parse(val.ToString()) == 1;
			}
			if (data.TryGetValue("hidetype", out val)) {
				this.hideType = (HideType)int.Parse(val.ToString());
			}
			if (data.TryGetValue("uid", out val)) {
				this.uid = val.ToString();
			}
			if (data.TryGetValue("uname", out val)) {
				this.uname = val.ToString();
			}
			if (data.TryGetValue("ulevel", out val)) {
				this.ulevel = int.Parse(val.ToString());
			}
			if (data.TryGetValue("gname", out val)) {
				this.gname = val.ToString();
			}
			if (data.TryGetValue("friend", out val)) {
				this.friend = int.Parse(val.ToString());
			}
			if (data.TryGetValue("title1", out val)) {
				this.title1 = int.Parse(val.ToString());
			}
			if (data.TryGetValue("title2", out val)) {
				this.title2 = int.Parse(val.ToString());
			}
			// Present only for another player's card.
			if (data.TryGetValue("favorite", out val)) {
				this.favorite = new CharacterIconBase.Data(val as IDictionary<string, object>);
			}
			this.isSelf = this.uid == DataManager.instance.playerData.uid;

			MasterData.Character master = DataManager.instance.GetCharacter(this.mid);
			if (master != null) {
				this.type = master.type;
			}
		}

		/// <summary>The skill in slot index, or null.</summary>
		public Skill GetSkill(int index)
		{
			return index < this.skills.Count ? this.skills[index] : null;
		}

		/// <summary>The ability in slot index, or null.</summary>
		public Skill GetAbility(int index)
		{
			return index < this.abilities.Count ? this.abilities[index] : null;
		}
	}
}
