using UnityEngine;
using System;
using System.Collections.Generic;

namespace Commons
{
	/// <summary>
	/// One page of the PartySelector: a party's members as plates (character plate, level, stats or
	/// abilities and skills, accessory plate) and its battle power. Empty slots show only their
	/// accessory; a page without data shows nothing.
	/// </summary>
	public class PartySelectorParty : MonoBehaviour
	{
		public delegate void OnTapCharSkillsCallback(bool isDown, PartySelector.Data.Char data);
		public delegate void OnTapAccessaryCallback(int mid, string eid, int pid, int pos);
		public delegate void OnTapCharacterCallback(int mid, string cid);

		public OnTapCharSkillsCallback onTapCharSkills;
		public OnTapCharSkillsCallback onTapCharAbilities;
		public OnTapAccessaryCallback onTapAccessary;
		public OnTapCharacterCallback onTapCharacter;

		[Serializable]
		public class CharacterUI
		{
			public GameObject obj;
			public UISprite plate;
			public UISprite attr;
			public UISprite rarity;
			public UISprite awake;
			public UILabel name;
			public UILabel level;
			// Status view
			public GameObject statusFrame;
			public UILabel hp;
			public UILabel atk;
			public UILabel def;
			public UILabel agi;
			// Skill view
			public GameObject skillFrame;
			public List<UILabel> abilis = new List<UILabel>();
			public List<UILabel> skills = new List<UILabel>();
			// Shown while the skill panel of this member is open
			public GameObject selected;
			// Press shows the skill panel (long tap) and hides it (release); its LongTap's tap opens the character
			public PartySelectorCharSkills charSkills;
			public AccessaryPlate accePlate;
		}

		[SerializeField]
		List<CharacterUI> uiChars = new List<CharacterUI>();

		[SerializeField]
		UILabel bpt;

		PartySelector.AtlasCache atlasCache;

		/// <summary>The party shown; null for a page without one.</summary>
		public PartySelector.Data.Party Data { get; private set; }

		/// <summary>The page's place in the selector.</summary>
		public int Index { get; private set; }

		public void Init(AssetBundleLoader loader, PartySelector.Data.Party data, int index, bool skillView, PartySelector.AtlasCache atlasCache)
		{
			this.Data = data;
			this.Index = index;
			this.atlasCache = atlasCache;

			for (int i = 0; i < uiChars.Count; i++)
			{
				// Each member keeps its slot, so a tap on it can tell which plate to mark.
				if (data != null && i < data.chars.Count)
				{
					data.chars[i].index = i;
				}
				UpdateCharacter(loader, i);
			}
			this.bpt.text = data != null ? data.bpt.ToString() : "0";
			SwitchFrame(skillView);
			SetCharSkillsSelected(false, 0);
		}

		/// <summary>
		/// Redraws member idx from Data (after its accessory or stats changed).
		/// </summary>
		public void UpdateCharacter(AssetBundleLoader loader, int idx)
		{
			if (idx < 0 || uiChars.Count <= idx)
			{
				return;
			}
			var ui = uiChars[idx];
			PartySelector.Data.Char c = (Data != null && idx < Data.chars.Count) ? Data.chars[idx] : null;

			// A slot with no character still shows the accessory it holds.
			ui.accePlate.gameObject.SetActive(c != null);
			if (c != null)
			{
				ui.accePlate.Init(c.acce, c.acceEId, c.acceAwake, loader, atlasCache.accePlate);
				ui.accePlate.SetPositionInfo(Data.pid, idx + 1);
				ui.accePlate.onTap = OnTapAccessary;
			}

			if (c == null || c.mid == 0)
			{
				ui.obj.SetActive(false);
				ui.charSkills.SetTapHandler(null, null, null);
				ui.charSkills.GetComponent<LongTap>().onTap.Clear();
				return;
			}
			ui.obj.SetActive(true);

			UIAtlas atlas = CharacterPlateAsset.LoadAtlas(loader, c.mid, atlasCache.charPlate);
			if (atlas != null)
			{
				ui.plate.atlas = atlas;
			}
			ui.plate.spriteName = CharacterPlateAsset.GetSpriteName(c.mid);
			ui.attr.spriteName = CommonAtlasSprite.AttrSpriteName(c.attr);
			ui.rarity.spriteName = CommonAtlasSprite.RareSpriteName(c.rarity);
			ui.awake.spriteName = CommonAtlasSprite.AwakeSpriteName(c.awake);
			ui.name.text = c.name;
			ui.level.text = string.Format("Lv.{0}", c.level);
			ui.hp.text = c.hp.ToString();
			ui.atk.text = c.atk.ToString();
			ui.def.text = c.def.ToString();
			ui.agi.text = c.agi.ToString();
			SetSkillNames(ui, c);

			ui.charSkills.SetTapHandler(OnTapCharSkills, OnTapCharAbilities, c);
			EventDelegate.Set(ui.charSkills.GetComponent<LongTap>().onTap, delegate() { OnTapCharacter(c); });
		}

		/// <summary>
		/// Redraws the ability names of every member (after an ability was changed).
		/// </summary>
		public void UpdateAbilities()
		{
			for (int i = 0; i < uiChars.Count; i++)
			{
				if (Data != null && i < Data.chars.Count && Data.chars[i].mid != 0)
				{
					SetSkillNames(uiChars[i], Data.chars[i]);
				}
			}
		}

		/// <summary>
		/// Takes the abilities set in the character detail over to the member with that card.
		/// </summary>
		public void ChangeCharacterAbility(CharacterDetailData.Detail detailData)
		{
			if (Data == null)
			{
				return;
			}
			bool changed = false;
			foreach (var c in Data.chars)
			{
				if (c.cid == detailData.cid)
				{
					c.abilis = new List<MasterData.Skill>();
					foreach (var i in detailData.abilities)
					{
						// Only the abilities set on the card are kept.
						if (i.used)
						{
							c.abilis.Add(MonoSingleton<DataManager>.instance.GetSkill(i.id));
						}
					}
					changed = true;
				}
			}
			if (changed)
			{
				UpdateAbilities();
			}
		}

		/// <summary>
		/// Shows the abilities and skills (true) or the stats (false) of the members.
		/// </summary>
		public void SwitchFrame(bool skillView)
		{
			foreach (var ui in uiChars)
			{
				ui.statusFrame.SetActive(!skillView);
				ui.skillFrame.SetActive(skillView);
			}
		}

		/// <summary>
		/// Marks member index while its skill panel is open; false clears every mark.
		/// </summary>
		public void SetCharSkillsSelected(bool isDown, int index)
		{
			for (int i = 0; i < uiChars.Count; i++)
			{
				uiChars[i].selected.SetActive(isDown && i == index);
			}
		}

		public AccessaryPlate GetAccePlate(int cidx)
		{
			if (0 <= cidx && cidx < uiChars.Count)
			{
				return uiChars[cidx].accePlate;
			}
			return null;
		}

		void SetSkillNames(CharacterUI ui, PartySelector.Data.Char c)
		{
			for (int i = 0; i < ui.abilis.Count; i++)
			{
				MasterData.Skill s = i < c.abilis.Count ? c.abilis[i] : null;
				ui.abilis[i].text = s != null ? s.name : string.Empty;
			}
			for (int i = 0; i < ui.skills.Count; i++)
			{
				MasterData.Skill s = i < c.skills.Count ? c.skills[i] : null;
				ui.skills[i].text = s != null ? s.name : string.Empty;
			}
		}

		void OnTapCharSkills(bool isDown, PartySelector.Data.Char data)
		{
			if (onTapCharSkills != null)
			{
				onTapCharSkills(isDown, data);
			}
		}

		void OnTapCharAbilities(bool isDown, PartySelector.Data.Char data)
		{
			if (onTapCharAbilities != null)
			{
				onTapCharAbilities(isDown, data);
			}
		}

		void OnTapCharacter(PartySelector.Data.Char data)
		{
			if (onTapCharacter != null)
			{
				onTapCharacter(data.mid, data.cid);
			}
		}

		void OnTapAccessary(int mid, string eid, int pid, int pos)
		{
			if (onTapAccessary != null)
			{
				onTapAccessary(mid, eid, pid, pos);
			}
		}
	}
}
