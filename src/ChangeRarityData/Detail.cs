/*
 * Turns the dictionaries of a rarity-change response into plain objects. Detail and AccsDetail
 * hold a card or accessory before and after the change, plus a message. Result and AccsResult hold
 * the outcome status, the changed item and a message. GodUpInfo, with its Material list, says
 * whether the change is available and which items it needs. Each constructor reads only the keys
 * present and leaves absent fields at their defaults. It parses numbers with int.Parse or
 * long.Parse on the value's string form, so a non-numeric value throws. Card and AccsIcon also
 * look up master data through DataManager.instance once their mid is known.
 */
using UnityEngine;
using System.Collections.Generic;

/*
	フォーマット
	
機能		C#カード錬成
処理		カードのレアリティを変化させる
*/

namespace ChangeRarityData
{
	/// <summary>
	/// Adds nothing to the base skill type. One constructor takes a skill id and the other a
	/// dictionary, matching the two list formats that Card reads.
	/// </summary>
	public class Skill : CharacterDetailData.Skill
	{
		public Skill (int skid) : base (skid)
		{ 
		}
		
		public Skill (System.Collections.Generic.IDictionary<string, object> data) : base (data)
		{
		}
	}
	
	/// <summary>
	/// One item a rarity change requires, with the count needed and the count held;
	/// ChangeRarityMaterial compares the two to colour its label.
	/// </summary>
	public class Material
	{
		public int category;		// アイテムの種類
		public int type;			// アイテムのタイプ
		public int mid;				// アイテムのmid
		public int need;			// 必要個数
		public int num;				// 所持個数
		
		/// <summary>
		/// A missing "need_num" leaves need at 0, so the item shows as met for any non-negative
		/// held count.
		/// </summary>
		public Material (System.Collections.Generic.IDictionary<string, object> data)
		{
			object val;
			if( data.TryGetValue( "category", out val ) ){	// アイテムの種類
				this.category = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "type", out val ) ){	// アイテムのタイプ
				this.type = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "mid", out val ) ){	// アイテムのmid
				this.mid = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "need_num", out val ) ){	// 必要数
				this.need = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "have_num", out val ) ){	// 所持数
				this.num = int.Parse( val.ToString() );
			}			
		}
	}
	
	/// <summary>
	/// Whether a card or accessory can change rarity, the rarity and maximum level it would then
	/// have, and the items required.
	/// </summary>
	public class GodUpInfo
	{
		public bool available;				// 利用可能フラグ(0;利用不可　or　1;利用可能)
		public int rarity; 					// 作成された後のレアリティ
		public int maxlevel;				// 新レアリティでの最大レベル
		public List< Material > materials = new List< Material >();	// 必要素材リスト
		
		public GodUpInfo( IDictionary<string, object> data ){
			object val;
			if( data.TryGetValue( "flg", out val ) ){
				// Only the value 1 sets available. 0, 2 or any other number leaves it false, and
				// so does a missing "flg".
				this.available = int.Parse( val.ToString() ) == 1 ? true : false;
			}
			// カードのレアリティ&最大レベル
			if( data.TryGetValue( "rare", out val ) ){
				this.rarity = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "maxlevel", out val ) ){
				this.maxlevel = int.Parse( val.ToString() );
			}
			// 必要な素材アイテム
			if( data.TryGetValue( "material_list", out val ) ){
				// "material_list" is expected to hold an array of dictionaries, each becoming one
				// Material in list order.
				object[] objs = val as object[];
				foreach( object v in objs ){
					this.materials.Add( new Material( v as IDictionary<string, object> ) );
				}
			}
		}
	}
	
	// カード	
	public class Card : CharacterIcon.Data
	{
		public int type;			// 武器or防具
		public int level;			// レベル	
		public int maxlevel;		// 最大レベル			
		public int offense;			// ATK
		public int defense;			// DEF
		public int hp;				// HP
		public int agility;			// スピード
		public int b_offense;		// 攻撃とくせい	
		public int b_defense;		// 防御とくせい
		public int b_hp;			// HPとくせい	
		public int b_agility;		// すばやさとくせい		
		public int nextexp;			// あと必要な経験値
		public int nextexprate;		// レベル％（初期レベルの場合は０％）
		public int skslot;			// スキルスロット最大値
		public int pskslot;			// 奥義発現するスロット
		public int created;			// 所持から何秒たったか	
		public long id;				// ユーザカードID（６桁）
		public long otherarms;		// 他の武器防具	
		public List<Skill> abilities = new List<Skill>();	// 特性		
		public List<Skill> skills = new List<Skill>();		// スキル
		public GODUPSTATUS godUpStatus;
		public GodUpInfo godUpInfo;
		
		public int max_hp;
		public int max_offense;
		public int max_defense;
		public int max_agility;
		
		public MasterData.Character master;
		
		/// <summary>
		/// Fills the inherited fields (cid, mid, rare, attr, awake, flock, party) together with the
		/// card's own; the key "awake_cnt" feeds awake.
		/// </summary>
		public Card (IDictionary<string, object> data)
		{
			object val;
			if( data.TryGetValue( "cid", out val ) ){		// ユーザのカードのID
				cid = val.ToString();	
			}
			if( data.TryGetValue( "mid", out val ) ){		// カードのmID
				mid = long.Parse( val.ToString() );
			}
			if( data.TryGetValue( "type", out val ) ){
				type = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "rare", out val ) ){
				rare = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "attr", out val ) ){
				attr = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "awake_cnt", out val ) ){
				awake = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "flock", out val ) ){
				flock = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "party", out val ) ){
				party = int.Parse( val.ToString() );	
			}
			if( data.TryGetValue( "level", out val ) ){
				level = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "maxlevel", out val ) ){
				maxlevel = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "offense", out val ) ){
				this.offense = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "defense", out val ) ){
				defense = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "hp", out val ) ){
				hp = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "agility", out val ) ){		// すばやさ
				agility = int.Parse( val.ToString() );
			}			
			if( data.TryGetValue( "b_offense", out val ) ){
				b_offense = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "b_defense", out val ) ){
				b_defense = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "b_hp", out val ) ){
				b_hp = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "b_agility", out val ) ){
				b_agility = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "nextexp", out val ) ){
				nextexp = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "nextexprate", out val ) ){
				nextexprate = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "skslot", out val ) ){
				skslot = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "pskslot", out val ) ){
				pskslot = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "created", out val ) ){		// 何秒たったか
				created = int.Parse( val.ToString() );
			}		
			if( data.TryGetValue( "id", out val ) ){		// ユーザカードID（６桁）
				id = long.Parse( val.ToString() );
			}
			if( data.TryGetValue( "otherarms", out val ) ){
				otherarms = long.Parse( val.ToString() );
			}
			if( data.TryGetValue ( "god_up_status", out val ) ){
				// The parsed integer is cast straight to GODUPSTATUS, and an enum cast in C# does
				// not check that the value names a member.
				this.godUpStatus = (GODUPSTATUS)int.Parse( val.ToString() );
			}
			if( data.TryGetValue ( "max_hp", out val ) ){
				this.max_hp = int.Parse( val.ToString() );
			}
			if( data.TryGetValue ( "max_offense", out val ) ){
				this.max_offense = int.Parse( val.ToString() );
			}
			if( data.TryGetValue ( "max_defense", out val ) ){
				this.max_defense = int.Parse( val.ToString() );
			}
			if( data.TryGetValue ( "max_agility", out val ) ){
				this.max_agility = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "god_up_info", out val ) ){
				this.godUpInfo = new GodUpInfo( val as IDictionary<string, object> );
			}
			// アビリティなのかスキルなのか不明			
			if( data.TryGetValue( "pskills", out val ) ){
				object[] objs = val as object[];
				foreach( object v in objs ) {
					this.abilities.Add( new Skill( v as IDictionary<string, object> ) );
				}
			}
			if( data.TryGetValue( "skills", out val ) ){
				object[] objs = val as object[];
				foreach( object v in objs ) {
					this.skills.Add( new Skill( int.Parse( v.ToString() ) ) );
				}
			}
			// Runs last so the lookup uses the mid parsed above; ChangeRarityResult shows "--" for
			// name and byword when this gives null.
			master = DataManager.instance.GetCharacter( this.mid );
		}
	}
	
	public class AccsIcon : AccessoryIcon.Data
	{
		public long id;				// ユーザアクセサリID（６桁）
		public int level;			// level
		public int maxlevel;		// 最大レベル		
		public int nextexp;			// あと必要な経験値
		public int hp;				// hp
		public int offense;			// ATK
		public int defense;			// DEF
		public int agility;			// スピード
		public int created;			// 所持から何秒たったか		
		public string name = string.Empty;				// アクセサリの文字列
		public MasterData.Skill skill;	// アクセサリのスキル
		// アイテムになったときだけ有効	
		public int exp;				// 武器作成時に持たせる、現段階では覚えていれば合成理由に記載
		public int matrexp;			// その武器に持たせているアイテムチップの強化ポイント	
		public MasterData.Equipment master;	// アクセサリのmaster　
		public GodUpInfo godUpInfo;
		
		/// <summary>
		/// Fills the inherited fields (eid, mid, rare, awake, flock, party) together with the
		/// accessory's own.
		/// </summary>
		public AccsIcon (IDictionary<string, object> data)
		{
			object val;
			if( data.TryGetValue( "eid", out val ) ){
				eid = val.ToString();	
			}
			if( data.TryGetValue( "mid", out val ) ){		// 武器のmid
				mid = long.Parse( val.ToString() );
			}
			if( data.TryGetValue( "level", out val ) ){
				level = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "maxlevel", out val ) ){
				maxlevel = int.Parse( val.ToString() );
			}			
			if( data.TryGetValue( "hp", out val ) ){	// HP
				hp = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "offense", out val ) ){
				offense = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "defense", out val ) ){
				this.defense = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "agility", out val ) ){
				agility = int.Parse( val.ToString() );
			}
			
			if( data.TryGetValue( "rare", out val ) ){
				rare = int.Parse( val.ToString() );
			}
			// Read after "rare", so when both keys arrive "rarity" wins; in the same way, "awake"
			// overrides "awake_cnt".
			if( data.TryGetValue( "rarity", out val ) ){
				rare = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "awake_cnt", out val ) ){
				awake = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "awake", out val ) ){
				awake = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "created", out val ) ){		// 何秒たったか
				created = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "flock", out val ) ){		// 施錠or非施錠
				flock = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "party", out val ) ){		// パーティ投入
				party = int.Parse( val.ToString() );	
			}			
			if( data.TryGetValue( "exp", out val ) ){		// 他武器素材とした場合に得られる経験値
				exp = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "matrexp", out val ) ){	// 他武器素材とした場合に得られる経験値
				matrexp = int.Parse( val.ToString() );
			}
			if( data.TryGetValue( "id", out val ) ){		// ユーザアクセサリID（６桁）
				id = long.Parse( val.ToString() );
			}
			if( data.TryGetValue( "skillid", out val ) ){		// スキルのID
				// The skill is resolved from master data while parsing and is stored in place of
				// the raw id.
				skill = DataManager.instance.GetSkill( int.Parse( val.ToString() ) );	
			}
			if( data.TryGetValue( "god_up_info", out val ) ){
				this.godUpInfo = new GodUpInfo( val as IDictionary<string, object> );
			}
			master = DataManager.instance.GetEquipment( this.mid );
			// name takes the master's name only when the lookup succeeds; otherwise it stays the
			// empty string it started as.
			if( master != null ){
				name = master.name;
			}
		}
	}
	
	/// <summary>
	/// A card before ("base") and after ("aftr") the rarity change, with the text to show; either
	/// card stays null if its key is absent.
	/// </summary>
	public class Detail
	{
		public Card baseCard;
		public Card aftrCard;
		public string message = string.Empty;
		
		public Detail( IDictionary<string, object> data ){
			object val;
			if( data.TryGetValue( "base", out val ) ){
				baseCard = new Card( val as IDictionary<string, object> );
			}
			if( data.TryGetValue( "aftr", out val ) ){
				aftrCard = new Card( val as IDictionary<string, object> );
			}
			// メッセージ
			if( data.TryGetValue( "rmsg", out val ) ){
				this.message = val.ToString();
			}
			if( data.TryGetValue( "lmsg", out val ) ){
				// Joins the two messages: rmsg "A" and lmsg "B" give "A\nB", while an absent or
				// empty rmsg leaves just "B".
				if( string.IsNullOrEmpty( this.message ) ){
					this.message = val.ToString();
				}else{
					this.message += "\n" + val.ToString();
				}
			}
		}
	}
	
	/// <summary>
	/// The accessory form of Detail; it reads only "lmsg", so its message is never a joined pair.
	/// </summary>
	public class AccsDetail
	{
		public AccsIcon baseAccs;
		public AccsIcon aftrAccs;
		public string message = string.Empty;
		
		public AccsDetail( IDictionary<string, object> data ){
			object val;
			if( data.TryGetValue( "base", out val ) ){
				baseAccs = new AccsIcon( val as IDictionary<string, object> );
			}
			if( data.TryGetValue( "aftr", out val ) ){
				aftrAccs = new AccsIcon( val as IDictionary<string, object> );
			}
			// メッセージ
			if( data.TryGetValue( "lmsg", out val ) ){
				this.message = val.ToString();
			}
		}
	}
	
	/// <summary>
	/// title and text stay null when their keys are missing, and ChangeRarityMessagePopup then
	/// keeps its labels' earlier text.
	/// </summary>
	public class Message
	{
		public string title;
		public string text;
		
		public Message( IDictionary<string, object> data ){
			object val;
			if( data.TryGetValue( "title", out val ) ){
				this.title = val.ToString();
			}
			if( data.TryGetValue( "text", out val ) ){
				this.text = val.ToString();
			}
		}
	}
	
	public class Result : CharacterIcon.Data
	{
		public Card card;
		public Message message;
		/// <summary>
		/// Starts at -1, so a response without "status" takes the error path in ChangeRarityResult,
		/// which accepts only 0; card and message stay null when their keys are missing.
		/// </summary>
		public int status = -1;
		
		public Result( IDictionary<string, object> data ){
			object val;
			if( data.TryGetValue( "status", out val ) ){
				this.status = int.Parse( val.ToString() );
			}
			if( data.TryGetValue ( "result", out val ) ){
				this.card = new Card( val as IDictionary<string, object> );
			}
			if( data.TryGetValue( "message", out val ) ){
				this.message = new Message( val as IDictionary<string, object> );
			}
		}
	}
	
	public class AccsResult
	{
		public AccsIcon accs;
		public Message message;
		/// <summary>
		/// Same -1 default as Result, so a missing status counts as non-zero.
		/// </summary>
		public int status = -1;
		
		public AccsResult( IDictionary<string, object> data ){
			object val;
			if( data.TryGetValue( "status", out val ) ){
				this.status = int.Parse( val.ToString() );
			}
			if( data.TryGetValue ( "result", out val ) ){
				this.accs = new AccsIcon( val as IDictionary<string, object> );
			}
			if( data.TryGetValue( "message", out val ) ){
				this.message = new Message( val as IDictionary<string, object> );
			}
		}
	}
}
