/*
 * Builds a skill's detail record from a server dictionary. Skill ids are resolved through
 * DataManager, and character and material entries become icon data. Each icon's master id is
 * queued on the supplied icon asset so the caller can load them all together. Every key is
 * optional, and a missing key leaves its list empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SkillDetailData
{
	// detailing data of skill.
	public class Detail
	{
		public int id;
		public MasterData.Skill master;
		// base skills
		public List<MasterData.Skill> baseSkills=new List<MasterData.Skill>();
		// skill owned by characters
		public List<CharacterIconBase.Data> chars=new List<CharacterIconBase.Data>();
		// skill owned by ultimate characters
		public List<CharacterIconBase.Data> uchars=new List<CharacterIconBase.Data>();
		// skill evolution informations
		public List<EvoInfo> evos=new List<EvoInfo>();
		// abilities from skill evo
		public List<MasterData.Skill> abilities=new List<MasterData.Skill>();
		// evo materials
		public List<CharacterIconBase.Data> evo_materials=new List<CharacterIconBase.Data>();
		// limit materials
		public List<CharacterIconBase.Data> limit_materials=new List<CharacterIconBase.Data>();
		//release materials
		public List<LatentSkillItem.Material> rel_materials = new List<LatentSkillItem.Material>();


		/// <summary>
		/// iconAsset is needed whenever any character or material key is present. itemAsset may be
		/// null; release materials are then still collected, but no item icons are queued.
		/// </summary>
		public Detail(IDictionary<string,object> data, CharacterIconAsset iconAsset, ItemIconAsset itemAsset=null) {
			object val;

			if( data.TryGetValue("id",out val) ) {
				id=int.Parse( val.ToString() );
				master=MonoSingleton<DataManager>.instance.GetSkill(id);
			}

			if( data.TryGetValue("base",out val) ) {
				// Ids for which GetSkill gives null are skipped, so baseSkills can be shorter than
				// the server list. SkillDetailSkillView needs at least two entries to enable its
				// base button.
				foreach( object obj in val as object[] ) {
					MasterData.Skill skill=MonoSingleton<DataManager>.instance.GetSkill( int.Parse( obj.ToString() ) );
					if( skill!=null ) {
						baseSkills.Add(skill);
					}
				}
			}
			if( data.TryGetValue("charmids",out val) ) {
				// Each entry is parsed as a long and wrapped in icon data whose mid is queued for
				// loading. AddRange enumerates the Select at once, so the queueing happens during
				// construction.
				chars.AddRange(
					(val as object[]).Select( p => {
						CharacterIconBase.Data d=new CharacterIconBase.Data( long.Parse(p.ToString()) );
						iconAsset.AddLoadMasterId(d.mid);
						return d;
					} )
				);
			}
			if( data.TryGetValue("ucharmids",out val) ) {
				uchars.AddRange(
					(val as object[]).Select( p => {
						CharacterIconBase.Data d=new CharacterIconBase.Data( long.Parse(p.ToString()) );
						iconAsset.AddLoadMasterId(d.mid);
						return d;
					} )
				);
			}
			if( data.TryGetValue("evos",out val) ) {
				foreach( object obj in val as object[] ) {
					// Evolution entries keep server order, and SkillDetailSkillView creates one
					// row per entry.
					evos.Add( new EvoInfo( obj as IDictionary<string,object> ) );
				}
			}
			if( data.TryGetValue("abilis",out val) ) {
				foreach( object obj in val as object[] ) {
					MasterData.Skill skill=MonoSingleton<DataManager>.instance.GetSkill( int.Parse( obj.ToString() ) );
					if( skill!=null ) {
						abilities.Add(skill);
					}
				}
			}
			if( data.TryGetValue("evo_materials",out val) ) {
				evo_materials.AddRange(
					(val as object[]).Select( o => {
						// Material entries are full dictionaries rather than bare ids, unlike
						// charmids and ucharmids.
						CharacterIconBase.Data d=new CharacterIconBase.Data(o as Dictionary<string,object>);
						iconAsset.AddLoadMasterId(d.mid);
						return d;
					} )
				);
			}
			if( data.TryGetValue("limit_materials",out val) ) {
				limit_materials.AddRange(
					(val as object[]).Select( o => {
						CharacterIconBase.Data d=new CharacterIconBase.Data(o as Dictionary<string,object>);
						iconAsset.AddLoadMasterId(d.mid);
						return d;
					} )
				);
			}
			if(data.TryGetValue("release_materials",out val)){
				foreach( object mat in val as object[]){
					LatentSkillItem.Material mtrl = new LatentSkillItem.Material(mat as Dictionary<string,object>);
					if(itemAsset != null){
						itemAsset.AddLoadMasterId(mtrl.category,mtrl.type,mtrl.mid);
					}
					rel_materials.Add(mtrl);
				}
			}
		}
	}
}
