/*
 * Plays the multi-battle presentation, from fetching the room's result to handing off to the
 * result screen. IsReady posts the room id to the server, and OnReceiveResult and
 * LoadAnimationAsset then load the opening assets through the shared loader. OnActive plays the
 * opening animation while a second load runs. OnBattleStartReady waits for both to finish before
 * each active panel gets its cut-in in turn, then its battle and its end animation. The
 * battleCount counter and the fadeCallback field are reused across these timed phases. Result
 * frees the cut-in sprites and bundles and switches the content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace MultiBattle
{
	/// <summary>
	/// バトル演出シーン
	/// </summary>
	public class MultiBattleBattlePlay : MultiBattlePanel
	{
		[SerializeField]
		private AssetBundleLoader loader = null;			//全バトル演出用データ

		[SerializeField]
		private List<BattlePanel> panels = new List<BattlePanel>();			//オートで戦うパネル

		private List<BattlePanel> activePanel = new List<BattlePanel>();	//オートで戦うパネルのうちアクティブなもの

		[SerializeField]
		private UITexture bgTexture;

		[SerializeField]
		private SpineUtility spine;

		[SerializeField]
		private TweenAlpha tween = null;

		/// <summary>
		/// Keys are leader id and voice number in the form "{leader}_{voice:000}". Values stay null
		/// until OnBattleStartReady loads the clips.
		/// </summary>
		private Dictionary<string,AudioClip> voiceList = new Dictionary<string, AudioClip>();					//勝利セリフ,敗北セリフ

		/// <summary>
		/// Clips played in order, one per event of the opening animation.
		/// </summary>
		private List<AudioClip> start_se = new List<AudioClip>();				//表演出用se
		[SerializeField]
		private GameObject skipMask;

		[SerializeField]
		private GameObject upperMask;

		/// <summary>
		/// 試合終了時の演出用データ格納用
		/// </summary>
		private string animName = string.Empty;

		/// <summary>
		/// Counter reused by three phases: the cut-in loop, the OnReady completions and the OnDead
		/// completions. Each phase resets it to zero before counting.
		/// </summary>
		private int battleCount = 0;

		/// <summary>
		/// Position in start_se, advanced by OnSpineEvent and reset to zero in OnBattleStartReady.
		/// </summary>
		private int seIndex = 0;

		/// <summary>
		/// Run when the current fade tween finishes; FadeOut and FadeIn overwrite it on each call.
		/// </summary>
		private EventDelegate.Callback fadeCallback = null;

		[SerializeField]
		private UILabel nameLabel;

		[SerializeField]
		private UILabel skillLabel;

		[SerializeField]
		private UILabel infoLabel;

		public	MultiBattleBattlePlay()
		{
		}

		//バトル演出用cutinのスパインオブジェクト
		static SpineUtility.SpineAsset cutinAsset = null;

		/// <summary>
		/// Clips for the current cut-in, rebuilt in OnAbility for each panel and played in order by
		/// "se" events.
		/// </summary>
		List<AudioClip> skill_se = new List<AudioClip>();										//演出用se
		int skillSeIndex = 0;

		/// <summary>
		/// Set when the second asset load finishes; OnBattleStartReady needs this and animDone both
		/// true before it runs.
		/// </summary>
		bool loadDone;
		/// <summary>
		/// Set when the opening animation completes, or at once if it has no track.
		/// </summary>
		bool animDone;

		static Dictionary<string,int> aat;

		/// <summary>
		/// Keyed by leader id. A null value means the portrait has not been built yet, or that its
		/// texture failed to load.
		/// </summary>
		static Dictionary<long,Sprite> cutinSprites = new Dictionary<long,Sprite>();

		public override bool	IsFooter()
		{
			return false;
		}

		public override bool	IsReady()
		{
			// Hides every overlay and clears the per-battle state before the server round trip, so
			// nothing from a previous battle stays visible.
			spine.gameObject.SetActive(false);
			tween.gameObject.SetActive(false);
			skipMask.SetActive(false);
			upperMask.SetActive(false);
			nameLabel.gameObject.SetActive(false);
			skillLabel.gameObject.SetActive(false);
			infoLabel.gameObject.SetActive(false);
			skill_se.Clear();

			loadDone = false;
			animDone = false;

			bgTexture.mainTexture = null;

			//個別ステートをサーバーに送って結果を取得
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "multibattle/result/";
			service.onRecieveResponse += OnReceiveResult;
			service.request.param.Add("roomid",roomStatus.roomid.ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true,Loading.TYPE.CONNECT);

			// Always returns false; the flow continues in OnReceiveResult once the server answers.
			return false;
		}

		///////////////////////////////////////////////////
		//通信関連

		//バトル情報受け取りレスポンス
		public void OnReceiveResult(ProtocolService.ProtocolServiceBase service)
		{
			// The parsed result drives every later step, including assets, panels, voices and win
			// or lose.
			resultData = new MultiResultData(service.responseObject.param);
			battleData.ticket = resultData.ticket;
			LoadAnimationAsset();
		}

		//バトル演出用Assetの読み込み
		void LoadAnimationAsset()
		{
			upperMask.SetActive(true);

			loader.Clear();

			//バトル開始演出用SE
			start_se.Clear();

			// This asset group holds only what the opening animation needs; the per-panel assets
			// are queued later in OnActive.
			loader.Add("multibattle/effect/start");								//開始演出用画像データ

			foreach(int se in battleData.start_se)									//バトル演出用SE
			{
				loader.Add("se/"+se);
			}

			if(resultData.bgm != 0)												//バトル演出用BGM
			{
				loader.Add(SoundManager.BgmAssetName(resultData.bgm.ToString()));
			}

			if(resultData.s_voice != 0)
			{
				// Voice keys pad the voice number to three digits, e.g. naviid 12 with s_voice 5
				// gives "12_005".
				string key = string.Format("{0}_{1:000}",resultData.naviid,resultData.s_voice);					//味方のセリフ
				loader.Add("voice/"+key);
			}

			// Set replaces any earlier onLoad handler, so OnActive can reuse the same loader with
			// OnLoadMainAsset.
			EventDelegate.Set(loader.onLoad,OnLoadAnimationAsset);

			MonoSingleton<SceneManager>.instance.ShowLoading(true,Loading.TYPE.CONNECT);

			loader.Load(true);
		}

		//バトル演出用Assetが読み込み終了した
		void OnLoadAnimationAsset()
		{
			// Defers OnShowReady by one frame instead of calling it from inside the loader's
			// callback.
			Observable.NextFrame()
			.Subscribe(_=>
			{
				OnShowReady();
			});
		}

		//演出表示
		public override void OnActive()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			MonoSingleton<SceneManager>.instance.HideHeader(false);

			//開始用SE
			foreach(int se in battleData.start_se)
			{
				// The opening SEs are read from the already loaded bundles. The index in the list
				// matches battleData.start_se order.
				start_se.Add(loader.LoadObject("se/"+se,se.ToString()) as AudioClip);
			}

			//バトルBGM
			if(resultData.bgm != 0)
			{
				MonoSingleton<SoundManager>.instance.RegistLoadedBGM(loader,resultData.bgm.ToString());
				MonoSingleton<SoundManager>.instance.PlayBGM(resultData.bgm.ToString());
			}

			//開始用Cutinの表示
			spine.gameObject.SetActive(true);
			// The opening animation starts now while the battle assets queued below load in
			// parallel.
			spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("multibattle/effect/start","motion"),loader));
			spine.sortingOrder = 1;

			Spine.TrackEntry track = spine.SetAnimation("multi_battlestart",false);
			if(track != null)
			{
				track.Event		+= OnSpineEvent;
				track.Complete	+= OnSpineFinished;

				if(resultData.s_voice != 0)
				{
					string key = string.Format("{0}_{1:000}",resultData.naviid,resultData.s_voice);					//味方のセリフ
					AudioClip clip = loader.LoadObject("voice/"+key,key) as AudioClip;
					if(clip != null)
					{
						MonoSingleton<SoundManager>.instance.PlayMultiVoice(clip);
					}
				}
			}
			else
			{
				// Without a track, the finish handler runs directly so animDone is still set and
				// the start is not stalled.
				OnSpineFinished(null,0,0);
			}

			//味方敵のアバター表示
			loader.Add("battle_bg/battle_bg_"+resultData.background);
			loader.Add(resultData.win ? "battle/result/win_2" : "battle/result/lose_2");

			loader.Add("cutin_motion/2");

			activePanel.Clear();

			voiceList.Clear();

			cutinSprites.Clear();

			// Panels beyond the result count are only hidden. A result fills a panel only when
			// both sides have a leader.
			for(int i = 0;i < panels.Count;i++)
			{
				panels[i].gameObject.SetActive(false);

				if(i < resultData.results.Count)
				{
					//味方敵データ
					ResultData data = resultData.results[i];	//リザルトデータ.

					//味方
					if(data.user.master != null)
					{
						// Registers the leader with a null sprite so OnBattleStartReady knows
						// which portraits to build. A duplicate leader maps to one entry.
						cutinSprites[data.user.leader] = null;
						loader.Add(string.Format("cutin_char/{0}",data.user.leader));
					}

					foreach(int se in data.user.skill_se)
					{
						loader.Add("se/"+se);
					}

					//自分 or 対戦相手がいる
					if(data.user.leader != 0 && data.npc.leader != 0)
					{
						panels[i].SetAsset(loader,data.user,data.npc);
						activePanel.Add(panels[i]);

						if(data.user.voice != 0)
						{
							string key = string.Format("{0}_{1:000}",data.user.leader,data.user.voice);					//味方のセリフ
							// A null placeholder marks the clip to fetch later. Repeated keys
							// collapse into one load.
							voiceList[key] = null;
							loader.Add("voice/"+key);
						}

						if(data.npc.voice != 0)
						{
							string key = string.Format("{0}_{1:000}",data.npc.leader,data.npc.voice);						//敵のセリフ
							voiceList[key] = null;
							loader.Add("voice/"+key);
						}
					}
				}
			}

			// Replaces the earlier OnLoadAnimationAsset handler for this second load.
			EventDelegate.Set(loader.onLoad,OnLoadMainAsset);

			loader.Load(true);
		}

		//Assetが読み込み終了した
		void OnLoadMainAsset()
		{
			loadDone = true;

			OnBattleStartReady();
		}

		//開始演出イベント
		void OnSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
		{
			// Events beyond the number of loaded clips play nothing.
			if(seIndex < start_se.Count)
			{
				MonoSingleton<SoundManager>.instance.PlaySE(start_se[seIndex]);
				seIndex++;
			}
		}

		//アニメーションが終了した
		void OnSpineFinished(Spine.AnimationState state, int trackIndex, int loopCount)
		{
			// Switches to the looping variant so the screen stays animated until loading also
			// finishes.
			spine.SetAnimation("multi_battlestart_loop",true);

			animDone = true;

			OnBattleStartReady();
		}

		void OnBattleStartReady()
		{
			// Called from both the load and animation completion paths; only the second arrival
			// proceeds.
			if(!loadDone || !animDone)
			{
				return;
			}

			// Iterates a copy of the keys because the loop assigns dictionary values.
			foreach(string key in voiceList.Keys.ToArray())
			{
				voiceList[key] = loader.LoadObject("voice/"+key,key) as AudioClip;
			}

			//バトル演出(アニメーション)データ読み込み
			cutinAsset = new SpineUtility.SpineAssetDirect("cutin_motion/2","motion");
			cutinAsset = SpineUtility.Load(cutinAsset,loader);

			//味方敵の立ち絵データ作成
			foreach(long user_leader in new List<long>(cutinSprites.Keys))
			{
				Texture2D texture = loader.LoadObject("cutin_char/"+user_leader,"char.png") as Texture2D;
				if(texture != null)
				{
					// Full-texture sprite with a centred pivot and 1 pixel per unit.
					cutinSprites[user_leader] = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1.0f, 0u, SpriteMeshType.FullRect);
				}
			}

			spine.gameObject.SetActive(false);

			battleCount = 0;
			seIndex = 0;

			upperMask.SetActive(false);

			SetBackground(resultData.background.ToString());

			//キャラ画像用UI表示
			int depth = 10;
			// Each initialised panel gets depths 10 higher than the last, e.g. 10/100, then
			// 20/110, then 30/120.
			int depth2 = 100;

			// activePanel only holds panels whose result had both leaders set, so each panel's
			// result is found through its index in panels, which lines up with results.
			for(int i = 0;i < activePanel.Count;i++)
			{
				ResultData data = null;

				if(i < resultData.results.Count)
				{
					data = resultData.results[panels.IndexOf(activePanel[i])];

					if(data.user.leader == 0 || data.npc.leader == 0)	//自分 or 対戦相手がいない
					{
						data = null;
					}
				}

				if(data != null)
				{
					activePanel[i].gameObject.SetActive(true);
					activePanel[i].Init(loader,depth,depth2);

					depth += 10;
					depth2 += 10;
				}
			}

			//アバターを出現させつつカットインさせる
			if(activePanel.Count > 0)
			{
				// With no panel able to fight, the flow skips straight to the win or lose
				// animation.
				Invoke("StartCutin",1.0f);
			}
			else
			{
				Invoke("BattleEnd",1.0f);
			}
		}

		void StartCutin()
		{
			// Cut-ins run one panel at a time: OnCompleteCutin increments battleCount and calls
			// back here until all panels are done.
			if(battleCount < activePanel.Count)
			{
				activePanel[battleCount].StartAbility(1,OnAbility);
			}
			else
			{
				Invoke("StartBattle",1f);
			}
		}

		void OnAbility()
		{
			// battleCount still points at the panel whose ability just started.
			MemberData data = activePanel[battleCount].p_data;

			if(data.master != null)
			{
				skill_se.Clear();
				skillSeIndex = 0;

				foreach(int se in data.skill_se)
				{
					skill_se.Add(loader.LoadObject("se/"+se,se.ToString()) as AudioClip);
				}

				spine.gameObject.SetActive(true);
				spine.Create(cutinAsset);
				spine.sortingOrder = 1;

				Sprite sprite = null;
				// If no portrait was built, the skeleton keeps its own attachments in the illust
				// slots.
				cutinSprites.TryGetValue(data.leader,out sprite);
				if(sprite != null)
				{
					SpriteAttachmentLoader attachmentLoader = new SpriteAttachmentLoader(sprite, Shader.Find("Spine/SkeletonGhost"));
					Spine.RegionAttachment attachment = attachmentLoader.NewRegionAttachment(null, sprite.name, string.Empty);
					// The same portrait attachment is placed in both illust slots.
					spine.skeletonAnimation.skeleton.FindSlot("illust").Attachment     = attachment;
					spine.skeletonAnimation.skeleton.FindSlot("illust_add").Attachment = attachment;
				}

				Spine.TrackEntry track = spine.SetAnimation(data.anime,false);
				if(track != null)
				{
					track.Event += OnEventCutin;
					track.Complete += OnCompleteCutin;
				}
				else
				{
					// A missing animation or missing master data both go straight to completion,
					// so the cut-in loop keeps advancing.
					OnCompleteCutin(null, 0, 0);
				}
			}
			else
			{
				OnCompleteCutin(null, 0, 0);
			}
		}

		void OnEventCutin(Spine.AnimationState state, int trackIndex, Spine.Event e)
		{
			MemberData data = activePanel[battleCount].p_data;

			// Animation events are matched by their string form. Unknown events are ignored.
			if(e.ToString() == "se")
			{
				//スキルSE
				if(skillSeIndex < skill_se.Count)
				{
					MonoSingleton<SoundManager>.instance.PlaySE(skill_se[skillSeIndex]);
					skillSeIndex++;
				}
			}
			else if(e.ToString() == "IN_txt_username")
			{
				//エスパー名称
				nameLabel.gameObject.SetActive(true);
				nameLabel.text = data.uname;
			}
			else if(e.ToString() == "OUT_txt_username")
			{
				//エスパー名称
				nameLabel.gameObject.SetActive(false);
			}
			else if(e.ToString() == "IN_txt_ability")
			{
				//スキル名称
				skillLabel.gameObject.SetActive(true);
				infoLabel.gameObject.SetActive(true);

				if(data.master != null)
				{
					skillLabel.text = data.master.name;
					infoLabel.text  = data.master.info;
				}
				else
				{
					skillLabel.text = string.Empty;
					infoLabel.text = string.Empty;
				}
			}
			else if(e.ToString() == "OUT_txt_ability")
			{
				//スキル名称
				skillLabel.gameObject.SetActive(false);
				infoLabel.gameObject.SetActive(false);
			}
		}

		void OnCompleteCutin(Spine.AnimationState state, int trackIndex, int loopCount)
		{
			spine.gameObject.SetActive(false);
			nameLabel.gameObject.SetActive(false);
			skillLabel.gameObject.SetActive(false);
			infoLabel.gameObject.SetActive(false);

			// Clears this panel's cursor before battleCount moves on to the next panel.
			activePanel[battleCount].HideCursor();

			battleCount++;

			StartCutin();
		}

		//バトル演出
		void StartBattle()
		{
			// Now counts OnReady completions rather than cut-ins.
			battleCount = 0;

			for(int i = 0;i < activePanel.Count;i++)
			{
				// Reads the result matching the panel's index in panels.
				ResultData data = resultData.results[panels.IndexOf(activePanel[i])];

				AudioClip voiceUser = null;
				AudioClip voiceNpc = null;

				if(data.user.voice != 0)
				{
					// Uses the same key format as OnActive, so the clip loaded there is found. It
					// stays null if loading failed.
					voiceList.TryGetValue(string.Format("{0}_{1:000}",data.user.leader,data.user.voice),out voiceUser);
				}

				if(data.npc.voice != 0)
				{
					voiceList.TryGetValue(string.Format("{0}_{1:000}",data.npc.leader,data.npc.voice),out voiceNpc);
				}

				activePanel[i].StartBattle(data.win,voiceUser,voiceNpc,OnReady);
			}
		}

		void OnReady()
		{
			battleCount++;

			// The fade-out starts only after every active panel has reported ready.
			if(battleCount >= activePanel.Count)
			{
				FadeOut(1.0f,1.0f,OnFadeOut);
			}
		}

		void OnFadeOut()
		{
			foreach(BattlePanel panel in activePanel)
			{
				panel.IdleBattle();
			}

			//操作方向
			BattleData.BattleDirection direction = null;
			// The local player's result row is found by uid; only its direct value is used.
			string myuid = MonoSingleton<DataManager>.instance.playerData.uid;
			foreach(ResultData result in resultData.results)
			{
				if(result.user.uid == myuid)
				{
					direction = result.direct;
					break;
				}
			}
			
			if(direction != null)
			{
				ExecuteBattle(direction);
			}
			else
			{
				// Without a matching row there is no direction to execute, so the battle finishes
				// after a one-second wait.
				this.Invoke("OnBattleFinished",1.0f);
			}
		}

		public override void OnBattleFinished()
		{
			FadeIn(1.0f,1.0f,OnFadeIn);
		}
		
		void OnFadeIn()
		{
			battleCount = 0;

			float wait = 0.0f;
			foreach(BattlePanel panel in activePanel)
			{
				// End animations are staggered by 0.2 s per panel, e.g. three panels start at 0,
				// 0.2 and 0.4 s.
				panel.EndBattle(wait,OnDead);
				wait += 0.2f;
			}
		}

		void OnDead()
		{
			battleCount++;

			// Once every panel has reported through OnDead, the result animation starts 0.4 s
			// later.
			if(battleCount >= activePanel.Count)
			{
				Invoke("BattleEnd",0.4f);
			}
		}

		//試合終了演出開始
		void BattleEnd()
		{
			skipMask.SetActive(true);

			string asset;

			//リザルトデータから取得するように変更
			if(resultData.win)
			{
				asset = "battle/result/win_2";
				// Gives "win04", so the animations played are "win04_in" and then "win04_loop".
				animName = string.Format("win{0:00}",4);
			}
			else
			{
				asset = "battle/result/lose_2";
				animName = "lose01";
			}

			//表示
			spine.gameObject.SetActive(true);
			spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect(asset,"skeleton"),loader));
			spine.sortingOrder = 1;

			// If the "_in" animation is missing, the loop and result timer start immediately.
			Spine.TrackEntry track = spine.SetAnimation(animName+"_in",false);
			if(track != null)
			{
				track.Complete	+= OnResultSpineFinished;
			}
			else
			{
				OnResultSpineFinished(null,0,0);
			}
		}

		//結果画面スパイン終了
		void OnResultSpineFinished(Spine.AnimationState state, int trackIndex, int loopCount)
		{
			spine.SetAnimation(animName+"_loop",true);

			Invoke("Result",2.0f);
		}

		public void OnPressSkip()
		{
			// Cancels the pending timed call so Result runs only once when skipped.
			CancelInvoke("Result");
			Result();
		}

		//結果画面に進む
		void Result()
		{
			foreach(Sprite sprite in cutinSprites.Values)
			{
				if(sprite != null)
				{
					if(sprite.texture != null)
					{
						// The textures were built by Sprite.Create in this class, so they are
						// destroyed with asset destruction allowed.
						UnityEngine.Object.DestroyImmediate(sprite.texture,true);
					}

					UnityEngine.Object.DestroyImmediate(sprite);
				}
			}

			// Each cut-in portrait came from its own "cutin_char/{leader}" bundle, which is
			// unloaded here.
			foreach(long user_leader in cutinSprites.Keys)
			{
				loader.Unload("cutin_char/"+user_leader);
			}

			cutinSprites.Clear();

			skipMask.SetActive(false);

			if(resultData.bgm != 0)
			{
				MonoSingleton<SoundManager>.instance.UnRegistBGM(resultData.bgm.ToString());
			}

			MonoSingleton<SceneManager>.instance.ShowHeader();

			base.SetContent(CONTENT.BATTLERESULT);
		}

		//背景を変える
		public void SetBackground(string id)
		{
			// Both the texture and the optional scale file come from the same background bundle.
			bgTexture.mainTexture = loader.LoadObject("battle_bg/battle_bg_"+id,"bg.png") as Texture2D;

			if(bgTexture.mainTexture != null)
			{
				bgTexture.width  = bgTexture.mainTexture.width;
				bgTexture.height = bgTexture.mainTexture.height;
			}

			TextAsset basescale = loader.LoadObject("battle_bg/battle_bg_"+id,"basescale.txt") as TextAsset;
			if(basescale != null)
			{
				// The scale text is parsed culture-independently and clamped to 0.5–4.0, e.g. "6"
				// gives 4.0 and "0.2" gives 0.5.
				float zoom = Mathf.Clamp(float.Parse(basescale.text,System.Globalization.CultureInfo.InvariantCulture),0.5f,4.0f);

				bgTexture.transform.localScale = new Vector3(zoom,zoom,1.0f);
			}
		}

		//フェードアウト開始
		void FadeOut(float fade,float alpha = 1.0f,EventDelegate.Callback callback = null)
		{
			// If the fade overlay is already active, this returns without storing or running the
			// callback.
			if(tween.gameObject.activeSelf)
				return;
			
			fadeCallback = callback;
			
			tween.gameObject.SetActive(true);
			
			if(fade > 0.0f)
			{
				tween.duration = fade;
				tween.from = 0.0f;
				tween.to   = alpha;
				EventDelegate.Set(tween.onFinished,OnFadeOutFinished);
				tween.ResetToBeginning();
				tween.PlayForward();
			}
			else
			{
				// A zero duration jumps straight to the target alpha and runs the finish handler
				// at once.
				tween.value = alpha;
				OnFadeOutFinished();
			}
		}
		
		//フェードアウト終了
		void OnFadeOutFinished()
		{
			if(fadeCallback != null)
			{
				fadeCallback();
			}
		}

		//フェードイン開始
		void FadeIn(float fade,float alpha = 1.0f,EventDelegate.Callback callback = null)
		{
			// Runs only when the overlay is active, i.e. after a FadeOut.
			if(!tween.gameObject.activeSelf)
				return;
			
			fadeCallback = callback;
			
			if(fade > 0.0f)
			{
				tween.duration = fade;
				tween.from = alpha;
				tween.to   = 0.0f;
				EventDelegate.Set(tween.onFinished,OnFadeInFinished);
				tween.ResetToBeginning();
				tween.PlayForward();
			}
			else
			{
				tween.value = 0.0f;
				OnFadeInFinished();
			}
		}
		
		//フェードイン終了
		void OnFadeInFinished()
		{
			// Deactivating the overlay here is what lets a later FadeOut run again.
			tween.gameObject.SetActive(false);
			
			if(fadeCallback != null)
			{
				fadeCallback();
			}
		}

		public override void OnInActive()
		{
			voiceList.Clear();
			start_se.Clear();
			skill_se.Clear();
			// cutinAsset and cutinSprites are static, so they are cleared here rather than left
			// for the next instance.
			cutinAsset = null;

			foreach(Sprite sprite in cutinSprites.Values)
			{
				// Destroys the textures of any portraits still held when leaving the panel without
				// passing through Result.
				if(sprite != null && sprite.texture != null)
				{
					UnityEngine.Object.DestroyImmediate(sprite.texture,true);
				}
			}
			cutinSprites.Clear();

			if(spine.created)
			{
				spine.Reset();
			}

			foreach(BattlePanel panel in activePanel)
			{
				// Only the panels used in this battle are reset, after which the active list is
				// emptied.
				panel.Reset();
			}
			activePanel.Clear();
		}
	}
}
