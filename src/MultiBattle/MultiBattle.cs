/*
 * Controls the multi-battle scene. OnStartScene stores the boot parameter and requests
 * "multibattle/", sending the content id if one was given. The response becomes MultiBattleData,
 * and the background, navigator and voice assets are queued and loaded. After loading, either the
 * story panel or the boot or home content is shown. Every panel switch goes through SetContent,
 * which raises an input-blocking mask. OnAnimationFinished then drops the mask and applies that
 * panel's footer, background, navigator, quote and ticket settings, and keeps the stamp chat only
 * on the ready and wait panels.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MultiBattle
{
	//起動時にコンテンツを指定できるようにしておく
	public class BootParam
	{
		/// <summary>
		/// The content to open at startup, with an optional argument handed to that panel's Show.
		/// </summary>
		public MultiBattlePanel.CONTENT content;
		public object param;

		public BootParam(){}
		public BootParam(MultiBattlePanel.CONTENT content){
			this.content = content;
		}

		public BootParam(MultiBattlePanel.CONTENT content,object param){
			this.content = content;
			this.param = param;
		}
	}
	public class MultiBattle : MonoBehaviour
	{
		/** ルーム作成用情報 */
		[HideInInspector]
		public ROOMTYPE 	roomType	 = ROOMTYPE.PRIVATE;
		[HideInInspector]
		public OWNERSHIP	roomOwner	 = OWNERSHIP.MEMBER;
		[HideInInspector]
		public int			battleLevel  = 1;			//バトルの種類
		[HideInInspector]
		public string		roomName     = string.Empty;
		[HideInInspector]
		public Texture2D	closedTexture;

		[SerializeField] private AssetBundleLoader	loader;
		[SerializeField] private GameObject			mainPanel;

		[SerializeField] private MultiBattlePlay	battlePlay;

		//演出中にボタンが押せないように透明なパネルをアタッチしておく
		[SerializeField] private GameObject			maskPanel;
		[SerializeField] private UITexture			bgTextures;
		[SerializeField] private GameObject			bgPanel;
		
		[SerializeField] public ColosseumNavi		naviChar;
		[SerializeField] public UILabel				quoteLabel;
		[SerializeField] public UILabel				ticketLabel;

		[SerializeField] private List<MultiBattlePanel> panels = new List<MultiBattlePanel>();
		[SerializeField] private GameObject			stampChatParent;
		[SerializeField] private GameObject			stampChatPrefab;

		[HideInInspector]
		public bool			battalionTournament;		//大戦時の行軍かどうか

		[HideInInspector]
		public BATTLEMODE	battleMode;					//バトルモードの種類（通常、イベント（AC戦）、チャレンジ
		
		[HideInInspector]
		public MultiResultData	resultData;
		
		[HideInInspector]
		public int			battleTicket;			//所持チケット数
		private BootParam	bootParam;
		private EventDelegate.Callback	onReload;
		private EventDelegate.Callback	onBattleFinishe;
		
		private MultiBattlePanel		currentPanel;

        public MultiBattleData	battleData;
        public RoomListData		roomData;
        public AreaData			areaData;

		//現在入室中のルームの状況
		public RoomStatus		roomStatus;

		[HideInInspector]
		internal MultiBattleChatStamp chat;
		
		private void Awake()
		{
			// Every panel gets a reference back to this controller before any of them is shown.
			foreach (MultiBattlePanel p in this.panels)
				p.Init(this);

			this.mainPanel.gameObject.SetActive(false);
			this.maskPanel.gameObject.SetActive(false);
		}
		
		public void OnStartScene(object param)
		{
            currentPanel = null;
			// Any parameter that is not a BootParam becomes null, which leads to the home panel.
			this.bootParam = param as BootParam;
			
			MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton(Footer.TYPE.BATTLE);
			
			RequestMultiBattle();
		}
		
		public void RequestMultiBattle()
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "multibattle/";
				
			service.onRecieveResponse += this.OnRecieveMultiBattle;
			
			if(this.bootParam != null)
	            service.request.param.Add("cont",((int)bootParam.content).ToString());
		
            service.isLoading = false;
			ProtocolManager.Request(service);

            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT,0);
		}
		
		private void OnRecieveMultiBattle(ProtocolService.ProtocolServiceBase service)
		{
			this.battleData = new MultiBattleData( service.responseObject.param );
			this.roomName = battleData.defaultname;

			// Clears earlier entries so that a repeated request does not queue the same assets
			// again.
			this.loader.Clear();
			this.loader.Add("common_bg/common_bg_7");
			
            // ナビゲータキャラのアセット追加
            this.naviChar.AddAssets(this.loader, this.battleData.naviid, null);

			// Voice assets for every pattern are queued up front, so later panel switches need no
			// further loading.
			foreach(KeyValuePair<int,NaviData> pat in this.battleData.pattern)
				this.naviChar.AddVoiceAssets(this.loader, pat.Value.actions);

            EventDelegate.Set(this.loader.onLoad, OnLoadAsset);
            this.loader.Load(true);
		}
		
		public void OnLoadAsset()
		{
			this.bgTextures.mainTexture = this.loader.LoadObject("common_bg/common_bg_7","bg") as Texture2D;
			
			this.mainPanel.gameObject.SetActive(true);

			// A non-empty scenario name sends the scene to the story panel instead of the boot or
			// home content.
			if (!string.IsNullOrEmpty (this.battleData.scenarioName)) {
				this.SetContent (currentPanel, MultiBattlePanel.CONTENT.STORY, new MultiBattleStory.BootParam(this.battleData.scenarioName,this.battleData.scenarioTitle));
			} else {
				this.StartMultiBattle(currentPanel);
			}
		}

		public void StartMultiBattle(MultiBattlePanel curr)
		{
			if(this.bootParam != null)
			{
				MultiBattlePanel.CONTENT cont = this.bootParam.content;
				object param = this.bootParam.param;
				// The boot parameter is used once. Any later call to StartMultiBattle falls
				// through to HOME.
				this.bootParam = null;
				
				this.SetContent(curr, cont , param);
			}
			else
			{
				this.SetContent(curr, MultiBattlePanel.CONTENT.HOME , string.Empty);
			}
		}
		
		public void PlayBattle(BattleData.BattleDirection direct,EventDelegate.Callback callback)
		{
			this.onBattleFinishe = callback;
			this.battlePlay.Play(direct,this.OnBattleFinished);
		}
		
		private void OnBattleFinished()
		{
			if(this.onBattleFinishe != null)
				this.onBattleFinishe();
		}

		/// <summary>
		/// Returns the first panel whose content matches, or null; SetContent then shows nothing
		/// and leaves the mask down.
		/// </summary>
		private MultiBattlePanel GetPanel(MultiBattlePanel.CONTENT cont)
		{
			foreach(MultiBattlePanel p in this.panels)
			{
				if(p.content == cont)
					return p;
			}
			
			return null;
		}

		public void SetContent(MultiBattlePanel curr,MultiBattlePanel.CONTENT next,object param)
		{
			this.SetContent(curr,this.GetPanel(next),param);
		}

		public void SetContent(MultiBattlePanel curr,MultiBattlePanel next,object param)
		{
			// currentPanel is updated even when there is no next panel to show.
			currentPanel = curr;

			if(next != null)
			{
				// The mask stays up until the panel reports through OnAnimationFinished that its
				// show animation has finished.
				this.maskPanel.gameObject.SetActive (true);
				next.Show(curr,this.OnAnimationFinished,param);
			}
		}

		private void OnAnimationFinished(MultiBattlePanel panel)
		{
		    this.maskPanel.gameObject.SetActive(false);

			if(panel.IsFooter())
				MonoSingleton<SceneManager>.instance.ShowFooter(true);
			else
				MonoSingleton<SceneManager>.instance.HideFooter(true);

			this.bgPanel.SetActive(panel.isUseBG);
            
            NaviData navi = null;
            int patternId = panel.GetPatternID();

            // A pattern id of 0 or one not in the table leaves navi null, which gives an empty
            // quote and no actions.
            if (patternId == 0 || !battleData.pattern.TryGetValue(patternId, out navi))
                navi = null;

			if(panel.isUseChara)
			{
				this.naviChar.gameObject.SetActive(true);

				if(!string.IsNullOrEmpty(this.battleData.navi_pos))
					this.naviChar.transform.localPosition = new Vector3(-140f,int.Parse(this.battleData.navi_pos),0.0f);

                this.naviChar.LoadAssets(this.loader, "001");

				foreach(KeyValuePair<int,NaviData> pat in this.battleData.pattern)
					this.naviChar.AddVoiceClips(this.loader, pat.Value.actions);

				this.naviChar.SetActions((navi != null) ? navi.actions : null);
				this.naviChar.PlayRandomAction();
			}
			else
			{
				this.naviChar.gameObject.SetActive(false);
			}

			if(panel.isUseQuote)
			{
				this.quoteLabel.gameObject.SetActive(true);
				this.quoteLabel.text = (navi != null) ? navi.comment : string.Empty;
			}
			else
			{
				this.quoteLabel.gameObject.SetActive(false);
			}

			if(panel.isUseTicket)
			{
				this.ticketLabel.gameObject.SetActive(true);
				this.ticketLabel.text = (this.battleData != null) ? this.battleData.ticket.ToString() : string.Empty;
			}
			else
			{
				this.ticketLabel.gameObject.SetActive(false);
			}

			// The chat survives only the BATTLEREADY and BATTLEWAIT panels and is destroyed when
			// any other panel finishes showing.
			switch(panel.content)
			{
			case MultiBattlePanel.CONTENT.BATTLEREADY:
			case MultiBattlePanel.CONTENT.BATTLEWAIT:
				break;

			default:
				if(this.chat != null)
                {
                    Destroy(chat.gameObject);
                    this.chat = null;
				}
				break;
			}
		}

		public void OnPressReturn()
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleTop,null);
		}

		internal void InstantiateChatInterface(RoomStatus roomStatus)
		{
			// Creates the chat under stampChatParent and keeps it in chat, so OnAnimationFinished
			// can destroy it later.
			this.chat = NGUITools.AddChild(this.stampChatParent, this.stampChatPrefab).GetComponent<MultiBattleChatStamp>();
			this.chat.Init(roomStatus);
		}
	}
}
