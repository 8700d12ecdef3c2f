/*
 * Shows details for one skill id. OnStartScene requests book/skill/detail/, OnReceiveResponse
 * builds SkillDetailData.Detail from the response and loads its icons, and OnLoadAsset shows
 * either the skill view or the ability view depending on the master's type. Taps on related
 * skills, characters or books open further scenes, and choosing another skill swaps this scene for
 * a new one that keeps the same parent. EvoInfo reads one evolution entry from a response
 * dictionary: two base skills, a result skill and a rate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SkillDetailData
{
	public class EvoInfo
	{
		public MasterData.Skill base1;
		public MasterData.Skill base2;
		public MasterData.Skill result;
		public int rate;

		/// <summary>
		/// Missing keys leave the field null or 0; present values are parsed from their string
		/// form, so a non-numeric value throws.
		/// </summary>
		public EvoInfo(IDictionary<string, object> data)
		{
			object work;
			if(data.TryGetValue("sk1", out work)) {
				this.base1 = MonoSingleton<DataManager>.instance.GetSkill(int.Parse(work.ToString()));
			}
			if(data.TryGetValue("sk2", out work)) {
				this.base2 = MonoSingleton<DataManager>.instance.GetSkill(int.Parse(work.ToString()));
			}
			if(data.TryGetValue("rsk", out work)) {
				this.result = MonoSingleton<DataManager>.instance.GetSkill(int.Parse(work.ToString()));
			}
			if(data.TryGetValue("rate", out work)) {
				this.rate = int.Parse(work.ToString());
			}
		}
	}
}

public class SkillDetail : PopupParentInterface
{
	public class BootParam
	{
		public int skillId;
		public PopupParentInterface parent;
	}

	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private GameObject main;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private SkillInfo skillInfo;
	[SerializeField] private UILabel descLabel;
	[SerializeField] private SkillDetailSkillView skillView;
	[SerializeField] private SkillDetailAbilityView abilityView;

	private BootParam bootParam;

	private SkillDetailData.Detail detailData;
	/// <summary>
	/// Both icon helpers are built on this scene's loader in Awake and handed to the views.
	/// </summary>
	private CharacterIconAsset iconAsset;
	private ItemIconAsset itemAsset;

	void Awake()
	{
		this.main.gameObject.SetActive(false);
		this.iconAsset = new CharacterIconAsset(this.loader);
		this.itemAsset = new ItemIconAsset(this.loader);
	}

	public void	OnStartScene(object param)
	{
		this.bootParam = param as SkillDetail.BootParam;
		// Without a valid param, a fixed skill id is requested and no parent is notified.
		if(this.bootParam == null) {
			this.bootParam = new SkillDetail.BootParam();
			this.bootParam.skillId = 4594;
		}
		ProtocolService.DefaultService service = new ProtocolService.DefaultService() ;
		service.url = "book/skill/detail/" ;
		service.request.param.Add("id", this.bootParam.skillId);
		service.onRecieveResponse += this.OnReceiveResponse ;
		service.isLoading = false ;
		ProtocolManager.Request(service) ;
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0 ) ;
	}

	private void	OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		// The loader is cleared before Detail is built with the icon helpers that use it; Load
		// then runs once, with OnLoadAsset as its completion handler.
		loader.Clear();

		IDictionary<string, object> data = service.responseObject.param;
		this.detailData = new SkillDetailData.Detail(data, this.iconAsset, this.itemAsset);

		EventDelegate.Set(loader.onLoad, this.OnLoadAsset);
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		this.main.gameObject.SetActive(true);
		// Type 1 is the value SkillBook.TYPE.SKILL uses; any other type gets the ability view,
		// which also receives the book tap handler.
		if(this.detailData.master.type == 1) {
			this.titleLabel.text = Localization.Get("BOOK_EVO_INFO_SKILL");
			this.abilityView.gameObject.SetActive(false);
			this.skillView.gameObject.SetActive(true);
			this.skillView.onSelect = this.OnSelect;
			this.skillView.Init(this.detailData, this.iconAsset, this.OnTapCharacter);
		}
		else {
			this.titleLabel.text = Localization.Get("BOOK_EVO_INFO_ABILITY");
			this.skillView.gameObject.SetActive(false);
			this.abilityView.gameObject.SetActive(true);
			this.abilityView.Init(this.detailData, this.iconAsset, this.itemAsset, this.OnTapCharacter, this.OnTapBook);
		}
		this.skillInfo.Init(this.detailData.master);
		this.descLabel.text = this.detailData.master.info;

		MonoSingleton<SceneManager>.instance.HideLoading(0, false);
		if(this.bootParam.parent != null) {
			this.bootParam.parent.OnOpenPopup();
		}
	}

	/// <summary>
	/// Replaces this scene instead of stacking a new one and passes on the original parent, so
	/// return and cancel still reach it.
	/// </summary>
	public void OnSelect(SkillInfo skill)
	{
		var param = new SkillDetail.BootParam();
		param.skillId = skill.data.id;
		param.parent = this.bootParam.parent;
		MonoSingleton<SceneManager>.instance.SwapCurrentScene(SceneId.SkillDetail, param);
	}

	private void OnTapCharacter(CharacterIconBase icon)
	{
		var cparam = new CharacterDetailData.BootParam();
		cparam.mid = icon.data.mid;
		cparam.isMaster = true;
		cparam.onTapSkillDetail = this.OnTapSkillDetail;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, cparam);
	}

	private void OnTapBook(CharacterIconBase icon)
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(icon.data.skillid, this, true, true));
	}

	/// <summary>
	/// Handed to the character detail scene; swaps out both CharacterDetail and this SkillDetail
	/// for a new SkillDetail on skid with the same parent.
	/// </summary>
	private void OnTapSkillDetail(int skid)
	{
		var param = new SkillDetail.BootParam();
		param.skillId = skid;
		param.parent = this.bootParam.parent;
		List<SceneId> list = new List<SceneId>() { SceneId.CharacterDetail, SceneId.SkillDetail };
		MonoSingleton<SceneManager>.instance.SwapScene(list, SceneId.SkillDetail, param);
	}

	#region PopupParentInterface
	/// <summary>
	/// Hides the content while a child popup reports itself open; OnClosePopup shows it again.
	/// </summary>
	public override void OnOpenPopup()
	{
		this.main.gameObject.SetActive(false);
	}

	public override void OnClosePopup()
	{
		this.main.gameObject.SetActive(true);
	}
	#endregion

	public void OnClickCancel()
	{
		if(this.bootParam.parent != null) {
			this.bootParam.parent.OnCancelPopup();
		}
		SceneId sceneid = this.GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(sceneid);
	}

	public void OnClickReturn()
	{
		if(this.bootParam.parent != null) {
			this.bootParam.parent.OnClosePopup();
		}
		SceneId sceneid = this.GetComponent<SceneRoot>().sceneId;
		MonoSingleton<SceneManager>.instance.RemoveScene(sceneid);
	}
}
