/*
 * Holds the client's shared game data as a singleton: per-account login values kept in
 * PlayerPrefs, the current player and campaign data, and read-only master tables parsed from asset
 * bundles. InitDataManager runs CoInitialize, which queues uncached master, atlas, sound and
 * preload bundles for download with a progress display. It then reloads the master bundles, parses
 * them through LoadMaster into dictionaries keyed by id, loads atlases and preloads sound effects,
 * and sets isInitialized last. Most lookups return null for a missing id and, once initialization
 * has finished, raise the flag that callers read through isCatchedDataException.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Globalization;

using System.Linq;

public class DataManager : MonoSingleton<DataManager>
{
	/// <summary>
	/// CoInitialize clears, refills and unloads this single loader several times in turn, so it
	/// holds only the assets of the current step.
	/// </summary>
	public AssetBundleLoader	loader;								// アセットバンドルローダー
	private TimeSpan			_serverUtcOffset;

	public override void OnInitialize()
	{
		// ローカル通知設定
		PushNotification.UpdatePushConfig(PUSHTYPE.NOTICE);
    }

	// 初期化が終わっているか
	public bool					isInitialized;
	
	// login info
	private string				_acc;									// アカウント識別子
	private string				_password;								// パスワード
	private bool				m_bNewAccount = false;					// 新規アカウントかどうか
	private List<int>			_readCopSmellEvent;						// 運営コメント表示した済みイベントリスト

	private string				m_WasabiiID = string.Empty;
	private string				m_WasabiiKey = string.Empty;
	private string				m_BindType = string.Empty;
	private string				m_BindUID = string.Empty;

	// ダウンロード進捗
	private long				totalLength;
	private long				currentLength;

	/// <summary>
	/// Maps an integer key to its lines of text.
	/// </summary>
	private Dictionary<int, List<string>> _tutorialtext = new Dictionary<int, List<string>>();

	// アカウント名
	[HideInInspector]
	public string	userName;

	// プレイヤーデータ
	public string acc
	{
		// Reads lazily from PlayerPrefs under "acc_" plus the current id, so each id keeps its own
		// stored account; with no id set it returns empty and caches nothing.
		get
		{
			if ( string.Empty == m_WasabiiID ) return string.Empty;
			if ( this._acc == null) {
				this._acc  = PlayerPrefs.GetString("acc_"+m_WasabiiID, string.Empty);
			}
			return this._acc;
		}
		set
		{
			// With no id set there is no key to store under, so the assignment is dropped without
			// touching the cache.
			if ( string.Empty == m_WasabiiID ) return;
			this._acc = value;
			PlayerPrefs.SetString("acc_"+m_WasabiiID, this._acc);
		}
	}
	public string password
	{
		// Same lazy, per-id pattern as acc, stored under "password_" plus the id.
		get
		{
			if ( string.Empty == m_WasabiiID ) return string.Empty;
			if ( this._password == null ) {
				this._password  = PlayerPrefs.GetString("password_"+m_WasabiiID, string.Empty);
			}
			return this._password;
		}
		set
		{
			if ( string.Empty == m_WasabiiID ) return;
			this._password = value;
			PlayerPrefs.SetString("password_"+m_WasabiiID, this._password);
		}
	}
	public string zalvanorID
	{
		get
		{
			return m_WasabiiID;
		}
		// Changing to a different id drops the cached account and password, so their next reads
		// fetch that id's values from PlayerPrefs. Assigning the same id keeps the cache.
		set
		{
			if ( m_WasabiiID != value ) {
				this._acc = null;
				this._password = null;
			}
			m_WasabiiID = value;
		}
	}
	public string zalvanorKey
	{
		get
		{
			return m_WasabiiKey;
		}
		set
		{
			m_WasabiiKey = value;
		}
	}
	// Receiver of the platform sign-in's answer: "<id>,<key>".
	public void OnZalvanorLogin(string message)
	{
		// For "abc,def" the id becomes "abc" and the key "def"; a message with no comma sets the
		// id to the whole message and the key to empty.
		string[] values = message.Split(',');
		zalvanorID = values[0];
		zalvanorKey = values.Length > 1 ? values[1] : string.Empty;
	}
	public string bindtype {
		get {
			return this.m_BindType;
		}
		set {
			this.m_BindType = value;
		}
	}

	public string binduid {
		get {
			return this.m_BindUID;
		}
		set {
			this.m_BindUID = value;
		}
	}

	public bool isNewAccount
	{
		get
		{
			return this.m_bNewAccount;
		}
		set
		{
			this.m_bNewAccount = value;
		}
	}

	public List<int> readCopSmellEvent {
		get {
			// On first read the list is rebuilt from the JSON array stored under
			// "readCopSmellEvent", taking each element's numeric value as an int; later reads
			// return the same list object.
			if (this._readCopSmellEvent == null) {
				_readCopSmellEvent = new List<int>();
				JSONObject savedList = JSONObject.Create(PlayerPrefs.GetString("readCopSmellEvent", string.Empty));
				for (int i = 0; savedList.Count > i; i++) {
					_readCopSmellEvent.Add((int)savedList[i].n);
				}
			}
			return this._readCopSmellEvent;
		}
		set {
			if (this._readCopSmellEvent == null ) {
				_readCopSmellEvent = new List<int>();
			}
			// Serializes the given list as a JSON array by hand: [4, 7] becomes "[4,7]", and an
			// empty list becomes "[]".
			string ret = "[";
			if (value.Count == 0) {
				ret += "]";
			}
			for (int i = 0; value.Count > i; i++) {
				ret += value[i].ToString();
				if (value.Count - 1 == i) {
					ret += "]";
				}else{
					ret += ",";
				}
			}
			PlayerPrefs.SetString("readCopSmellEvent", ret);
		}
	}

	public void InitAccount()
	{
		// These setters write to PlayerPrefs and leave the cached fields empty, so after DeleteAll
		// wipes every key the getters still return empty without rereading.
		acc = string.Empty;
		password = string.Empty;
		PlayerPrefs.DeleteAll();
	}

	public string GetUserName()
	{
		// Falls back to the localized NONICKNAME text when no name is set or when the name equals
		// the cached account value.
		return ( null == userName || userName == _acc ) ? Localization.Get("NONICKNAME") : userName;
	}
	// プレイヤーデータ
	private PlayerData _playerData;
	public PlayerData playerData {
		get {
			return this._playerData;
		}
		// Assigning a non-null player also copies its name into userName, which GetUserName reads;
		// assigning null leaves the previous userName in place.
		set {
			this._playerData = value;
			if (this._playerData != null) {
				userName = this._playerData.name;
			}
		}
	}

	// キャンペーンデータ
	public CampaignData campaignData{
		get;
		set;
	}

	public Dictionary<string, object> navitext = new Dictionary<string, object>();

	public string GetRandomNaviComment(string id)
	{
		object value = null;
		string ret = null;
		// Each entry is expected to be an object array of comments. Range with int bounds excludes
		// the upper bound, so every index is valid. An unknown id, or an element that is not a
		// string, yields an empty string.
		if (this.navitext.TryGetValue(id, out value)){
			object[] comments = value as object[];
			int index = UnityEngine.Random.Range(0, comments.Length);
			ret = comments[index] as string;
		}
		return ret ?? string.Empty;
	}
	
	// データ取得で何か問題が発生!!
	private void SetDataException(string name, string id)
	{
		// Failed lookups only raise the flag after initialization completes, and never for id "0".
		if (this.isInitialized && id != "0") {
			this.isDataException = true;
		}
	}
	
	private bool isDataException;
	public bool enableCatchDataException = true;
	/// <summary>
	/// Returns false while enableCatchDataException is off, whatever the stored flag holds; the
	/// setter writes the flag directly, so callers clear it by assigning false.
	/// </summary>
	public bool isCatchedDataException {
		get {
			if (!this.enableCatchDataException) {
				return false;
			}
			return this.isDataException;
		}
		set {
			this.isDataException = value;
		}
	}

#region コロシアム
	public ColosseumData.ColosseumBootParam colosseumParam {
		set;
		get;
	}
#endregion

	// 時間経過倍率
	private float _timeScale = 1.0f;
	public float timeScale
	{
		get
		{
			return _timeScale;
		}
		set
		{
			_timeScale = value;
		}
	}

	private bool _enableSlot = true;
	public bool enableSlot
	{
		get
		{
			return _enableSlot;
		}
		set
		{
			_enableSlot = value;
		}
	}
	public TimeSpan serverUtcOffset
	{
		get {
			return _serverUtcOffset;
		}
		set {
			this._serverUtcOffset = value;
		}
	}

#region マスターデータ
	// 属性
	private Dictionary<int, string> attribute_master = new Dictionary<int, string>();

	// キャラ
	private Dictionary<long, MasterData.Character> chara_master = new Dictionary<long, MasterData.Character>();
	// Skill
	public MasterData.Skill GetSkill(string id)
	{
		// int.Parse throws on non-numeric text before any lookup, so that exception is not caught
		// here.
		return GetSkill(int.Parse(id));
	}

	private Dictionary<long, MasterData.Skill> skill_master = new Dictionary<long, MasterData.Skill>();
	public MasterData.Skill GetSkill(int id)
	{
		try {
			// The int id widens to the long key. A missing key throws from the indexer and is
			// turned into the flag plus null.
			return this.skill_master[id];
		} catch (Exception) {
			this.SetDataException("Skill", id.ToString());
			return null;
		}
	}
	/// <summary>
	/// Linear scan over all skills; the result is in dictionary enumeration order, not sorted.
	/// </summary>
	public List<MasterData.Skill> GetGroupSkillList(int group) {
		try{
			return skill_master.Values.Where(s => s.group == group).ToList();
		}catch{
			return new List<MasterData.Skill>();
		}
	}
	
	public List<MasterData.Skill> GetAccessorySkillList(long mid) {
		try{
			return skill_master.Values.Where(s => s.acceMid == mid).ToList();
		}catch{
			return new List<MasterData.Skill>();
		}
	}

	/// <summary>
	/// Type 0 means no filter; skills come back in ascending id order because the keys are sorted
	/// first.
	/// </summary>
	public List<MasterData.Skill> AllSkillList(int type=0) {
		List<MasterData.Skill> list = new List<MasterData.Skill>();
		List<long> key_list = new List<long> (skill_master.Keys);
		key_list.Sort ();
		foreach (long key in key_list) {
			MasterData.Skill skill = skill_master[key];
			if (type == 0 || skill.type == type) {
				list.Add(skill);
			}
		}
		return list;
	}

	//受け取ったskillと、タイプ、レア度、属性が一致するカードのキャラクターを返します
	private List<MasterData.SkillCard> skillcard_master = new List<MasterData.SkillCard>();
	public MasterData.Character ConvertFromSkillToCard(MasterData.Skill skill){
		try{
			// Takes the first skill card, in load order, whose type, rarity and attribute all
			// equal the skill's. A null skill throws inside the lambda and ends in the catch,
			// returning null.
			MasterData.SkillCard match = skillcard_master.FirstOrDefault(
				sc => sc.type==skill.type && sc.rare==skill.rare && sc.attr==skill.attr
			);
			if(null != match){
				return GetCharacter(match.cardMid);
			}else{
				Debug.LogError("Dont Match Any SkillCard");
				return null;
			}
		}catch{
			return null;
		}
	}

	public MasterData.Character GetCharacter(long id)
	{
		try {
			return this.chara_master[id];
		} catch (Exception) {
			this.SetDataException("Char", id.ToString());
			return null;
		}
	}
	public int CharacterTotalCount()
	{
		return chara_master.Count;
	}
	/// <summary>
	/// Sorted as strings, not numbers, so ids 9 and 10 come back as "10", "9".
	/// </summary>
	public List<string> AllCharacterMIds()
	{
		List<string> ids = new List<string>();
		foreach (long idL in chara_master.Keys) {
			ids.Add (idL.ToString());
		}
		ids.Sort();
		return ids;
	}
	/// <summary>
	/// Ascending id order, keeping only characters whose type is 0.
	/// </summary>
	public List<MasterData.Character> AllCharacterList()
	{
		List<MasterData.Character> list = new List<MasterData.Character>();
		List<long> key_list = new List<long> (chara_master.Keys);
		key_list.Sort ();
		foreach (long key in key_list) {
			MasterData.Character chara = chara_master[key];
			//デバッグ用。未公開のキャラクター以外表示
			if(chara.type==0){
				list.Add(chara);
			}
		}
		return list;
	}
	/// <summary>
	/// Picks a uniform index in [0, Count) and returns that entry's id; an empty table makes
	/// ElementAt throw.
	/// </summary>
	public long DebugRandomCharacterMId()
	{
		return chara_master.ElementAt (UnityEngine.Random.Range (0, chara_master.Count)).Value.id;
	}

	// モンスター
	private Dictionary<long, MasterData.Monster> monster_master = new Dictionary<long, MasterData.Monster>();
	public MasterData.Monster GetMonster(long id)
	{
		try {
			return this.monster_master[id];
		} catch (Exception) {
			this.SetDataException("Monster", id.ToString());
			return null;
		}
	}
	public List<string> AllMonsterMIds()
	{
		List<string> ids = new List<string>();
		foreach (long idL in monster_master.Keys) {
			ids.Add (idL.ToString());
		}
		ids.Sort();
		return ids;
	}

	// タイトル
	private Dictionary<long, MasterData.Title> title_master = new Dictionary<long, MasterData.Title>();
	/// <summary>
	/// Resolves through TitleData, not through title_master.
	/// </summary>
	public string GetTitleName(int id1, int id2)
	{
		return TitleData.GetTitle(id1, id2).name;
	}
	public MasterData.Title GetTitleMaster(int id)
	{
		try {
			return this.title_master[id];
		} catch (Exception) {
			this.SetDataException("Title", id.ToString());
			return null;
		}
	}
	/// <summary>
	/// Returns the live dictionary, so changes made by a caller affect every later GetTitleMaster
	/// lookup.
	/// </summary>
	public Dictionary<long, MasterData.Title> GetTitleMaster()
	{
		return this.title_master;
	}

	/// <summary>
	/// Unlike the other lookups, a missing attribute id returns an empty string and leaves the flag
	/// untouched. Ids 0 to 6 are filled in LoadMasterData.
	/// </summary>
	public string GetAttrName(int id)
	{
		try {
			return this.attribute_master[id];
		} catch (Exception) {
		}
		return string.Empty;
	}

	// Items
	private Dictionary<long, MasterData.Item> item_master = new Dictionary<long, MasterData.Item>();
	public MasterData.Item getItemData(long id){
		try {
			return this.item_master[id];
		} catch (Exception) {
			this.SetDataException("Item", id.ToString());
			return null;
		}
	}
	public List<MasterData.Item> GetItems(MasterData.Item.Type type=0)
	{
		if (item_master != null) {
			// Type 0 returns every item; otherwise items whose int type equals the enum value, in
			// dictionary enumeration order.
			return item_master.Where (e => type == 0 || (int)type == e.Value.type).Select (e => e.Value).ToList ();
		}
		return null;
	}
	
	// Equips
	private Dictionary<long, MasterData.Equipment> equipment_master = new Dictionary<long, MasterData.Equipment>();
	public MasterData.Equipment GetEquipment(long id)
	{
		try {
			return this.equipment_master[id];
		} catch (Exception) {
			this.SetDataException("Equip", id.ToString());
			return null;
		}
	}
	
	public List<MasterData.Equipment> AllEquipmentList() {
		List<MasterData.Equipment> list = new List<MasterData.Equipment>();
		List<long> key_list = new List<long> (equipment_master.Keys);
		key_list.Sort ();
		foreach (long key in key_list) {
			MasterData.Equipment equip = equipment_master[key];
			list.Add(equip);
		}
		return list;
	}

	// Level
	private Dictionary<long, MasterData.CharaLevel>	charalevel_master	= new Dictionary<long, MasterData.CharaLevel>();
	private List<long>								charalevel_master_keys = new List<long>();
	/// <summary>
	/// Matches only an exact experience key and leaves the flag unchanged when there is none.
	/// </summary>
	public MasterData.CharaLevel GetCharaLevel(long exp)
	{
		try {
			return this.charalevel_master[exp];
		} catch (Exception) {
		}
		return null;
	}
	public MasterData.CharaLevel GetNearestCharaLevel(long exp)
	{
		try {
			// Keeps the level thresholds at or below exp; the nearest of these is the largest.
			// With keys 0, 100, 250 and exp 180 the candidates are 0 and 100, and 100 is chosen.
			long[] proximity_length = charalevel_master_keys.Where(c => exp >= c).ToArray();
			// When exp is below every key the candidate array is empty, Min throws, and the catch
			// returns null.
			long minimun_length = proximity_length.Min(c => Math.Abs(c - exp));
			long key = proximity_length.First(c => Math.Abs(c - exp) == minimun_length);
			return charalevel_master[key];
		} catch {
		}
		return null;
	}
	/// <summary>
	/// Uses charalevel_master_keys, which LoadMasterData sorts ascending, as an index by level.
	/// With keys 0, 100, 250, level 1 and exp 60 it returns 100 - 60 = 40. A level whose next index
	/// runs past the list returns 0.
	/// </summary>
	public long GetNextExp(int level, long exp) {
		if (level + 1 > charalevel_master_keys.Count) {
			return 0;
		}
		//Dictionaryなのでキーと添字の番号が一致しないため、キーの配列から値の取得を行う
		long key = charalevel_master_keys[level];
		return key - exp;
	}

	// ミコ
	private Dictionary<long, MasterData.MikoProfile> miko_master = new Dictionary<long, MasterData.MikoProfile>();
	public MasterData.MikoProfile GetMikoMaster(int id)
	{
		try {
			return this.miko_master[id];
		} catch (Exception) {
			this.SetDataException("Miko", id.ToString());
			return null;
		}
	}

	private Dictionary<long, MasterData.MultiSkill> multi_master = new Dictionary<long, MasterData.MultiSkill>();
	/// <summary>
	/// A missing id sets the flag and falls through to the null return after the catch.
	/// </summary>
	public MasterData.MultiSkill GetMultiMaster(long msid)
	{
		try {
			return this.multi_master[msid];
		} catch (Exception) {
			this.SetDataException("Multi", msid.ToString());
		}
		return null;
	}

	/// <summary>
	/// Bundle names used twice in CoInitialize: first to queue uncached downloads, then to load
	/// them for parsing.
	/// </summary>
	private List<string> MasterDataAssetName()
	{
		return new List<string>() {
			"data/master/characters",
			"data/master/monsters",
			"data/master/skills",
			"data/master/skillcards",
			"data/master/titles",
			"data/master/items",
			"data/master/equipments",
			"data/master/purchase",
			"data/master/charalevel",
			"data/master/mikoprofile",
			"data/master/ngword",
			"data/master/chatstamp",
			"data/master/multiskills",
		};
	}

	private void LoadMasterData()
	{
		this.chara_master			= LoadMaster<MasterData.Character>(this.loader, "data/master/characters");				// キャラ
		this.monster_master			= LoadMaster<MasterData.Monster>(this.loader, "data/master/monsters");					// モンスター
		this.skill_master			= LoadMaster<MasterData.Skill>(this.loader, "data/master/skills");						// スキル
		this.title_master			= LoadMaster<MasterData.Title>(this.loader, "data/master/titles");
		this.item_master			= LoadMaster<MasterData.Item>(this.loader, "data/master/items");						// アイテム
		this.equipment_master		= LoadMaster<MasterData.Equipment>(this.loader, "data/master/equipments");				// 装備
		this.charalevel_master		= LoadMaster<MasterData.CharaLevel>(this.loader, "data/master/charalevel");				// キャラレベル
		this.miko_master			= LoadMaster<MasterData.MikoProfile>(this.loader, "data/master/mikoprofile");			// ミコ
		this.multi_master			= LoadMaster<MasterData.MultiSkill>(this.loader, "data/master/multiskills");		// マルチ
		
		// The key list is rebuilt and sorted after the level table loads, because GetNextExp and
		// GetNearestCharaLevel rely on ascending order.
		this.charalevel_master_keys.Clear();
		foreach (KeyValuePair<long, MasterData.CharaLevel> pair in this.charalevel_master)
		{
			this.charalevel_master_keys.Add(pair.Key);
		}
		this.charalevel_master_keys.Sort();

		// The word, skill card and chat stamp lists are cleared before refilling, so a repeated
		// load replaces the previous contents instead of adding to them.
		this.ng_words.Clear();
		Dictionary<long, MasterData.NGWord>	ngwords = LoadMaster<MasterData.NGWord>(this.loader, "data/master/ngword");
		foreach (KeyValuePair<long, MasterData.NGWord> pair in ngwords) {
			this.ng_words.Add(pair.Value.ngword);
		}

		this.skillcard_master.Clear();
		Dictionary<long, MasterData.SkillCard>	skillcards = LoadMaster<MasterData.SkillCard>(this.loader, "data/master/skillcards");
		foreach (KeyValuePair<long, MasterData.SkillCard> pair in skillcards) {
			this.skillcard_master.Add(pair.Value);
		}

		this.chatstamp_master.Clear();
		Dictionary<long, MasterData.ChatStamp>	chatstamps = LoadMaster<MasterData.ChatStamp>(this.loader, "data/master/chatstamp");
		foreach (KeyValuePair<long, MasterData.ChatStamp> pair in chatstamps) {
			this.chatstamp_master.Add(pair.Value);
		}

		// 属性名
		for (int i = 0; 7 > i; i++) {
			// Attribute names come from the localization keys ATTR0 to ATTR6, not from a bundle.
			this.attribute_master[i] = Localization.Get("ATTR" + i);
		}
	}
	private Dictionary<long, T> LoadMaster<T>(AssetBundleLoader loader, string assetname) where T : MasterData.Base, new()
	{
		Dictionary<long, T> ret = new Dictionary<long, T>();
		try {
			// Each bundle carries its table as a text asset named data.json.
			TextAsset textAsset = loader.LoadObject(assetname, "data.json") as TextAsset;
			// The JSON is expected to be an object whose property names are ids and whose values
			// are records passed to Init.
			Dictionary<string, object> json = Spine.Json.Deserialize(new StringReader(textAsset.text)) as Dictionary<string, object>;
			foreach (KeyValuePair<string, object> pair in json) {
				T value = new T();
				value.Init(pair.Value as IDictionary<string, object>);
				// Keys must parse as long; a later duplicate key overwrites an earlier one.
				ret[long.Parse(pair.Key)] = value;
			}
			return ret;
		} catch (Exception) {
			// Any failure, whether a missing asset, bad JSON or a non-numeric key, drops the rows
			// read so far and yields an empty table rather than an exception.
			ret.Clear();
		}
		return ret;
	}
	
	IEnumerator CoInitialize()
	{
		// A second run after success does nothing; Reset clears the flag so the load can run
		// again.
		if(isInitialized)yield break;
		yield return 0;

		AssetBundleManager manager = AssetBundleManager.instance;
		// The manifest is loaded first because IsVersionCached and the atlas and preload name
		// lists are read right after.
		if(!manager.isInitAtlas) {
			yield return manager.LoadManifest();
		}

		
		//ダウンロードするアセットを登録
		this.loader.Clear();
		this.loader.Progress = this.OnProgress;
		// The frame budget is one frame at the target rate, or 0.02 s when none is set; at 30 fps
		// it is about 0.033 s. The queueing loops yield whenever that much real time has passed.
		float limit = (Application.targetFrameRate > 0) ? 1f/Application.targetFrameRate : 0.02f;
		float prev = Time.realtimeSinceStartup;
		foreach (string name in MasterDataAssetName()) {
			// 毎フレーム処理が重過ぎ
			if (! AssetBundleManager.instance.IsVersionCached( name ) )
			{
				this.loader.Add(name);
			}
			if (Time.realtimeSinceStartup - prev > limit) {
				yield return 0;
				prev = Time.realtimeSinceStartup;
			}
		}
		foreach (string name in AssetBundleManager.instance.GetAtlasNames()) {
			if (! AssetBundleManager.instance.IsVersionCached( name ) )
			{
				this.loader.Add(name);
			}
			if (Time.realtimeSinceStartup - prev > limit) {
				yield return 0;
				prev = Time.realtimeSinceStartup;
			}
		}

		// Sound effect names are collected whether or not they are cached, because the preload
		// step below loads all of them.
		List<string> preLoadSeNames = new List<string>();
		foreach (int id in SoundManager.instance.preLoadSeList) {
			string name = "se/" + id;
			preLoadSeNames.Add(name);
			if (! AssetBundleManager.instance.IsVersionCached( name ) )
			{
				this.loader.Add( "se/" + id );
			}
			if (Time.realtimeSinceStartup - prev > limit) {
				yield return 0;
				prev = Time.realtimeSinceStartup;
			}
		}
		
		foreach (string name in AssetBundleManager.instance.GetPreloadAssetBundles()) {
			if (! AssetBundleManager.instance.IsVersionCached( name ) )
			{
				this.loader.Add( name );
			}
			if (Time.realtimeSinceStartup - prev > limit) {
				yield return 0;
				prev = Time.realtimeSinceStartup;
			}
		}

		// ダウンロードが１つでも有る場合
		if (0 < this.loader.assetNames.Count) {
			// Reset before each download so OnProgress counts from zero.
			this.totalLength   = 0L;
			this.currentLength = 0L;
			
			//アセットロード
			SceneManager.instance.ShowLoading(false,Loading.TYPE.REVOLVER, 0.4f);
			SceneManager.instance.loadBgColor = new Color(0.0f, 0.0f, 0.0f, 0.9f);		// ローダー反対側のグラフィック色
			SceneManager.instance.loadValue = 0.0f;											// ローダーの初期位置
			SceneManager.instance.loadLabel = string.Empty;									// 吹き出しを消す時
			
			// The first load only brings uncached bundles into the cache; they are unloaded at
			// once and loaded again later by the steps that need them.
			yield return this.loader.Load(true);
			this.loader.Unload();
			
			SceneManager.instance.HideLoading(0.4f, false);
			// Waits for the 0.4 s hide animation before switching to the connect-style loader.
			yield return new WaitForSeconds(0.4f);
			
			// 二回目以降表示
			SceneManager.instance.ShowLoading (true, Loading.TYPE.CONNECT, 0f);
		}

		//メモリ節約のため全ロード解除、必要なアセットを再度ロード
		this.loader.Clear();
		// The progress callback is removed so the master loads that follow do not move the
		// download gauge.
		this.loader.Progress = null;

		this.loader.Add(MasterDataAssetName());
		// Master data must be loaded before LoadMasterData, which reads the bundles through this
		// loader.
		yield return this.loader.Load(true);
		
		//マスターデータを生成
		this.LoadMasterData();

		//マスターデータは実体を持っているのでアンロード
		this.loader.Unload();

		// Master tables now hold their own objects, so the loader is emptied before the atlases
		// reuse it.
		this.loader.Clear();
		this.loader.Progress = null;

		yield return AssetBundleManager.instance.LoadAtlas( this.loader );
		
		//SE事前ロード
		this.loader.Clear();
		this.loader.Add(preLoadSeNames);
		// Loaded with false so the clips stay resident; SoundManager then takes the sounds from
		// this loader.
		yield return this.loader.Load(false);	// SEはLocalizeAudioClip固定参照なので破棄しない
		SoundManager.instance.PreLoadSE(this.loader);
		
		// Set only after every step, so SetDataException and the early return see true only when
		// all data is ready.
		this.isInitialized = true;
	}
	
	#region ダウンロードの進捗監視
	/// <summary>
	/// Pairs a current value with a total length.
	/// </summary>
	private class DOWNLOADINFO
	{
		public long cur;
		public long len;
		public DOWNLOADINFO(long _cur, long _len)
		{
			this.cur = _cur;
			this.len = _len;
		}
	}
	private void OnProgress(string name, float progress)
	{
		// Counts an asset only when its reported progress is exactly 1.0; partial progress does
		// not move the gauge.
		if(progress==1.0f){
			this.currentLength++;
		}
		
		// For 3 finished out of 12 queued the gauge reads 0.25 and the label "3/12".
		SceneManager.instance.loadValue = this.currentLength / (float)(this.loader.assetNames.Count);
		SceneManager.instance.loadLabel = string.Format("{0}/{1}", this.currentLength, this.loader.assetNames.Count);
	}
	#endregion

	
	/// <summary>
	/// Callers can yield on the returned coroutine to wait until the full load and parse has
	/// finished.
	/// </summary>
	public YieldInstruction InitDataManager()
	{
		return StartCoroutine(CoInitialize());
	}

	// 単体の企画中における初期設定
	public void Reset() {
		// Clears both flags so the next InitDataManager runs the whole load again and lookups stop
		// raising the flag until it completes.
		this.isDataException = false;
		this.isInitialized = false;
	}

#region 起動状態を保持する
	private Boot toInitialLaunched;	// 追加された時単体で起動した時の復帰先
	public void SetBootWhenInitialLaunch(Boot toInitialLaunched) {
		this.toInitialLaunched = toInitialLaunched;
	}
#endregion

#region NGワードチェック
	public bool FindNGWord(string userInput) {
		// Null or empty input never counts as containing an NG word.
		if (string.IsNullOrEmpty(userInput)) {
			return false;
		}
		
		CompareInfo comparer = CultureInfo.CurrentCulture.CompareInfo;
		
		string result = this.ng_words.Find((string cmp) => {
			// Plain substring search with the default culture-sensitive IndexOf, so "abc" is found
			// in "xabcx". The first matching word is logged and stops the search.
			if (userInput.IndexOf(cmp) > -1) {
				Debug.LogError("NG: "+cmp);
				return true;
			}

			return false;
		});

		return (!string.IsNullOrEmpty(result));
	}
	/// <summary>
	/// Filled from the ngword table in LoadMasterData.
	/// </summary>
	List<string>						ng_words			= new List<string>();
#endregion

#region チャットスタンプ
	private List<MasterData.ChatStamp>					chatstamp_master	= new List<MasterData.ChatStamp>();

	/// <summary>
	/// Returns the live list in load order.
	/// </summary>
	internal List<MasterData.ChatStamp> GetAllChatStamp() {
		return chatstamp_master;
	}

	internal MasterData.ChatStamp GetChatStamp(long mid) {
		try {
			// Linear search by mid; no match returns null without raising the flag.
			return chatstamp_master.FirstOrDefault(csm => csm.mid == mid);
		} catch {
			this.SetDataException("ChatStamp", mid.ToString());
			return null;
		}
	}
	
#endregion

#endregion

	// リモートコンフィグが更新された時
	public void OnUpdateRemoteConfig()
	{
	}

#region 启动因素
	public string invitaterHoid = null;
#endregion
}
