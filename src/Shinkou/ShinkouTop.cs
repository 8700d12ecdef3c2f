/*
 * Drives the main character screen. IsReady sends a request and returns false. The response
 * replaces shinkouData and queues the background, each character's navi asset and voices, and the
 * opening voice. After loading, it hides the indicator, calls OnShowReady, starts the first guide
 * and runs any pending onComplete. Picking a different character in the list popup unloads the old
 * assets and repeats the same request with that mid, with onComplete set to refresh the display
 * and close the popup. The select button instead asks the server to change the navigator.
 */
using UnityEngine;
using System.Collections.Generic;
using Commons;

namespace Shinkou
{
public class ShinkouTop : ShinkouPanel
{
	private delegate void OnCompleteCallback ();

	[SerializeField] private	AssetBundleLoader	loader;
	[SerializeField] private	UITexture			bgTexture;
	[SerializeField] private	SelectChara			selectChara;
	[SerializeField] private	SelectBtn			selectBtn;
	[SerializeField] private	ProfileBtn			profileBtn;
	[SerializeField] private	ZoomBtn				zoomBtn;
	[SerializeField]
	private	List<ShinkouHeart>	hearts = new List<ShinkouHeart>();

	[SerializeField] private	ShinkouSelectPopup		selectPopup;
	[SerializeField] private	ShinkouPresentDescPopup	descPopup;
	[SerializeField] private	ShinkouPresentDetailPopup	detailPopup;
	[SerializeField] private	ShinkouConditionPopup	conditionPopup;
	[SerializeField] private	ShinkouProfilePopup		profilePopup;
	[SerializeField] private	ShinkouConfirmPopup		confirmPopup;

	[SerializeField] private	UILabel					nameLabel;
	[SerializeField] private	UILabel					bywordLabel;
	[SerializeField] private	GameObject				presentButtonFilter;

	[SerializeField] private	ShinkouMissionPopup		missionPopup;
	[SerializeField] private	ShinkouPresentPopup		presentPopup;

	[SerializeField] private	GameObject				openingMask;
	[SerializeField] private	TutorialGuide			tutorialGuide;

	private	ShinkouData		shinkouData;
	private	OnCompleteCallback	onComplete;

	/// <summary>
	/// Buttons and the list and description popups get their callbacks once here; the other popups
	/// receive theirs with each Show call.
	/// </summary>
	private void
	Awake ()
	{
		selectBtn.onTap  = OnTapSelect;
		profileBtn.onTap = OnTapProfile;
		zoomBtn.onTap    = OnTapZoom;
		foreach (var heart in hearts)
			heart.onTap = this.OnPressHeart;

		selectPopup.onSelect = OnChangeSelect;

		descPopup.onTapDetail = OnOpenPresentDetail;
	}

	public override bool
	IsReady ()
	{
		//情報取得で開始
		var	service = new ProtocolService.DefaultService();
		service.url = "shinkou/";
		service.onRecieveResponse += this.OnReceiveProtocol;
		// The initial request sends mid 0, while OnChangeSelect sends the chosen character's mid
		// to the same endpoint.
		service.request.param.Add("mid", 0);
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

		// Returning false keeps the panel waiting; OnLoadAsset reports readiness through
		// OnShowReady once the assets arrive.
		return false;
	}

	public void
	OnReceiveProtocol (ProtocolService.ProtocolServiceBase service)
	{
		shinkouData = new ShinkouData(service.responseObject.param);

		// The filter shows when present_num is zero or less, and OnPressPresent reads it to choose
		// the description popup over the present list.
		presentButtonFilter.SetActive(shinkouData.present_num <= 0);

		// Clearing rebuilds the asset list from scratch on every response.
		loader.Clear();
		loader.Add("shinkou/bg/1");
		foreach (var item in shinkouData.miko_list)
		{
			loader.Add("quest/navi/navi_char_" + item.mid);
			foreach (var naviAction in item.naviActions)
				loader.Add("voice/" + naviAction.voice);
			if (item.selAction != null)
				loader.Add("voice/" + item.selAction.voice);
			if (item.profAction != null)
				loader.Add("voice/" + item.profAction.voice);
			if (item.heartAction != null)
				loader.Add("voice/" + item.heartAction.voice);
		}
		if (shinkouData.openingAction != null)
			loader.Add("voice/" + shinkouData.openingAction.voice);

		// 初回ガイドを読み込みます
		tutorialGuide.ParseFirstGuide(loader, service.responseObject.param);

		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	/// <summary>
	/// Rebuilds exactly the keys OnReceiveProtocol added, from the current shinkouData, so it must
	/// run before a new response replaces that data. Any key added there needs a matching Unload
	/// here.
	/// </summary>
	private void
	UnloadNaviAsset ()
	{
		foreach (var item in shinkouData.miko_list)
		{
			loader.Unload("quest/navi/navi_char_" + item.mid);
			foreach (var naviAction in item.naviActions)
				loader.Unload("voice/" + naviAction.voice);
			if (item.selAction != null)
				loader.Unload("voice/" + item.selAction.voice);
			if (item.profAction != null)
				loader.Unload("voice/" + item.profAction.voice);
			if (item.heartAction != null)
				loader.Unload("voice/" + item.heartAction.voice);
		}
		if (shinkouData.openingAction != null)
			loader.Unload("voice/" + shinkouData.openingAction.voice);
	}

	public void
	OnLoadAsset ()
	{
		// 初回ガイドを再生します。
		tutorialGuide.OnLoadFirstGuide(loader);

		MonoSingleton<SceneManager>.instance.HideLoading();

		OnShowReady();

		// 初回ガイドが呼ばれていたら最後に実行します。
		if (tutorialGuide.isFirstGuide) tutorialGuide.StartFirstGuide();

		// 遅延で伝えたいイベント
		if (onComplete != null) onComplete();
	}

	public override void
	OnActive ()
	{
		// Reads the background queued in OnReceiveProtocol, so OnActive relies on that load having
		// finished.
		bgTexture.mainTexture = loader.LoadObject("shinkou/bg/1", "tex") as Texture2D;

		SetCharacter();

		if (shinkouData.openingAction != null)
		{
			openingMask.SetActive(true);
			// The mask stays up until the opening voice action finishes. Invoke finds
			// OpeningAnimation by name after 0.3 seconds.
			Invoke("OpeningAnimation", 0.3f);
		}
	}

	private void
	SetCharacter ()
	{
		foreach (var item in shinkouData.miko_list)
		{
			item.selected = item.mid == shinkouData.mid;
		}

		selectChara.loader = loader;
		// Always displays miko_list[0], so the list must hold at least one entry.
		selectChara.Init(shinkouData.miko_list[0], "Back");
		selectChara.data.isHeartAction = selectChara.data.heartAction != null;
		UpdateControl();
		selectChara.active = true;
		if (selectChara.isEnable)
			selectChara.PopupAnimation();
	}

	private void
	OpeningAnimation ()
	{
		string fileName = shinkouData.openingAction.voice;
		// The clip is loaded from its own voice bundle with the file name as the asset name, and
		// is registered with the navi character before the action plays it.
		AudioClip clip = loader.LoadObject("voice/" + fileName, fileName) as AudioClip;
		selectChara.naviChara.AddVoiceClip(fileName , clip);

		selectChara.naviChara.PlaySingleAction(shinkouData.openingAction, OnFinishedOpeningAnimation);
	}

	private void
	OnFinishedOpeningAnimation ()
	{
		openingMask.SetActive(false);
	}

	private void
	ChangeNavi ()
	{
		var service = new ProtocolService.DefaultService();
		service.url = "shinkou/navi/change/";
		service.onRecieveResponse += this.OnReceiveChangeProtocol;
		service.request.param.Add("mid", selectChara.data.mid.ToString());
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void
	OnReceiveChangeProtocol (ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		var	data = new ShinkouNaviChangeData(service.responseObject.param);
		// Only mid is taken from the change response; selection flags are rederived from it before
		// the controls refresh and the select voice plays.
		shinkouData.mid = data.mid;
		foreach (var item in shinkouData.miko_list)
		{
			item.selected = item.mid == shinkouData.mid;
		}
		UpdateControl();
		selectChara.PlaySelectAction();
	}

	private void
	UpdateControl ()
	{
		// Heart i shows mission i of the displayed character. With 5 hearts and 3 missions, hearts
		// 0 to 2 get info and hearts 3 and 4 are disabled.
		for (var i = 0;  i < hearts.Count;  i++)
		{
			var	heart = hearts[i];

			if (i < selectChara.data.mission_list.Count)
			{
				heart.enabled = true;
				heart.info = selectChara.data.mission_list[i];
			}
			else
			{
				heart.enabled = false;
			}
		}

		// A character that is not enabled disables the select button. Otherwise the button
		// reflects whether this character is the current selection.
		if (selectChara.isEnable)
		{
			if (selectChara.data.selected)
				selectBtn.status = SelectBtn.STATUS.SELECTED;
			else
				selectBtn.status = SelectBtn.STATUS.SELECTABLE;
		}
		else
		{
			selectBtn.status = SelectBtn.STATUS.DISABLED;
		}
		profileBtn.enabled = selectChara.isEnable;

		nameLabel.text    = selectChara.data.name;
		bywordLabel.text  = selectChara.data.byword;
	}

	public void
	OnPressHeart (ShinkouHeart heart)
	{
		heart.selected = true;
		heart.glow     = false;

		// The heart's mission number picks the mission shown in the popup, while the character
		// plays its heart action.
		missionPopup.Show(selectChara.data,heart.info.no,OnMissionCallback);
		selectChara.PlayHeartAction();
	}

	public void
	OnMissionCallback (object obj)
	{
		foreach (var heart in hearts)
			heart.selected = false;

		// Heart highlights are always cleared. Only a MikoInfo result replaces the displayed
		// character and refreshes the controls.
		var	data = obj as MikoInfo;
		if (data != null)
		{
			selectChara.data = data;
			UpdateControl();
		}
	}

	public void
	OnPressPresent ()
	{
		if (presentButtonFilter.activeSelf)
			descPopup.Show();
		else
			presentPopup.Show(OnPresentCallback);
	}

	private void
	OnOpenPresentDetail ()
	{
		MonoSingleton<SoundManager>.instance.StopVoice();

		descPopup.Hide();
		detailPopup.Show();
	}

	public void
	OnPresentCallback (object obj)
	{
		var	data = obj as ShinkouPresentData;
		if (data != null)
		{
			// The panel is reshown only when the returned present count differs from the count
			// loaded with shinkouData.
			if (shinkouData.present_num != data.presents.Count)
			{
				Show(null, onOpen);
			}
		}
	}

	public void
	OnPressRanking ()
	{
		SetFavorite ();
	}

	private void
	OnTapZoom (bool zoom)
	{
		selectChara.zoom = zoom;
	}

	private void
	OnTapSelect (SelectBtn.STATUS status)
	{
		// A tap on SELECTED falls to the default case and does nothing.
		switch (status)
		{
			case SelectBtn.STATUS.DISABLED:
				conditionPopup.Show(selectChara.data, null);
				break;

			case SelectBtn.STATUS.SELECTABLE:
				ChangeNavi();
				break;

			default:
				break;
		}
	}

	public void
	OnTapProfile ()
	{
		selectChara.PlayProfileAction();
		// The profile voice starts with the popup and is stopped by OnCloseProfile when the popup
		// closes.
		profilePopup.Show(selectChara.data, OnCloseProfile);
	}

	private void
	OnCloseProfile ()
	{
		selectChara.StopAction();
	}

	public void
	OnStartPopupAnimation ()
	{
	}

	public void
	OnPressReturn ()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
	}

	public void
	OnTapListButton ()
	{
		MonoSingleton<SoundManager>.instance.StopVoice();

		selectPopup.Show(null);
	}

	private void
	OnChangeSelect (MikoInfo data)
	{
		// Picking the character already displayed just closes the list without a request.
		if (data.mid == selectChara.data.mid)
		{
			selectPopup.OnPressClose();
			return;
		}

		MonoSingleton<SoundManager>.instance.StopVoice();

		UnloadNaviAsset();
		// Set before the request so the shared load path ends in OnCompleteReload instead of a
		// plain first load.
		onComplete = OnCompleteReload;

		var	service = new ProtocolService.DefaultService();
		service.url = "shinkou/";
		service.onRecieveResponse += this.OnReceiveProtocol;
		service.request.param.Add("mid", data.mid);
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	private void
	OnCompleteReload ()
	{
		// Cleared first so later loads, such as another change, do not rerun it unless it is set
		// again.
		onComplete = null;
		SetCharacter();

		selectPopup.OnPressClose();
	}
}

}
