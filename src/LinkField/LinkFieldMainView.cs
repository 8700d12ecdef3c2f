/*
 * Drives the main link-field screen. Init requests party data and queues field, battle-confirm,
 * effect and chat assets on the shared AssetBundleLoader. Only when that load finishes does it
 * build the field, mark the view initialized, and hide the first view and the loading overlay.
 * After that, Update polls status on a timer and counts down ticket recovery, and OnReload fetches
 * fresh status and passes it to the effect manager, whose onReloadMainView callback redraws the
 * screen. A grid tap opens the battle confirm view, whose execute callback posts the battle and
 * routes the response to an alert, a reload, or a battle start.
 */
using UnityEngine;

namespace LinkField
{
	public class LinkFieldMainView : MonoBehaviour
	{
		internal delegate void OnTapDelegate();

		// TapDL
		internal OnTapDelegate onTapReturnButton;

	#region SerializeField
		[SerializeField] private LinkFieldFirstView					firstView;
		
		[SerializeField] internal BattleLoader						battleLoader;
		
		[SerializeField] private LinkFieldBattleConfirm				battleConfirmView;
		
		[SerializeField] private LinkFieldBattleResult				battleResultView;
		
		[SerializeField] private LinkFieldBgSprites					bgSprites;

		[SerializeField] private LinkFieldHeader					header;

		[SerializeField] private LinkFieldHistoryListView			historyListView;

		[SerializeField] private LinkFieldChatView					chatView;

		[SerializeField] private GameObject							ticketExistGroup;
		
		[SerializeField] private GameObject							ticketNoneGroup;

		[SerializeField] private UILabel							ticketNumLabel;
		
		[SerializeField] private UILabel							ticketRecoveryTimeLabel;

		[SerializeField] private Commons.LongTap					reloadButton;

		[SerializeField] private UIWidget							reloadButtonChildA;

		[SerializeField] private UIWidget							reloadButtonChildB;

		[SerializeField] private LinkFieldGridParent				mainField;

		[SerializeField] private LinkFieldEffectSpineManager		effectSpineManager;		
	#endregion

		/// <summary>
		/// Shared by every request here; each handler added to onLoad clears the list itself, so a
		/// later Load does not re-run earlier callbacks.
		/// </summary>
		private AssetBundleLoader loader;

		private LinkFieldData data;

		/// <summary>
		/// Set only inside the first load callback in Init, so Update does nothing until the field
		/// assets are loaded and first drawn.
		/// </summary>
		internal bool isInited { get { return _isInited; } }
		private bool _isInited;

		/// <summary>
		/// Blocks a second status request while one is pending; set after the request is sent and
		/// cleared in its response handler.
		/// </summary>
		private bool isReloadingNow;

		/// <summary>
		/// Manual-reload cooldown in seconds, seeded from data.update and counted down in Update;
		/// the reload button is disabled while it is positive.
		/// </summary>
		private float clickInterval;

		/// <summary>
		/// Seconds since the last status request, response or load; compared against data.interval
		/// to trigger automatic reloads.
		/// </summary>
		private float timeElapsed;

		/// <summary>
		/// Local ticket-recovery countdown; 0 means no countdown is running and the next
		/// zero-ticket frame seeds it from the status.
		/// </summary>
		private double ticketRecoverySecond;

		/// <summary>
		/// Remembered on every grid tap so OnExecuteBattle can send the grid number.
		/// </summary>
		private LinkFieldGridChildPrefab selectGrid;

		internal void Init(AssetBundleLoader loader, LinkFieldData data)
		{
			this.loader = loader;
			this.data = data;

			// Redraws only the grid named by the effect, with no tap handler; OnExecuteBattle also
			// calls this directly after a boss kill.
			effectSpineManager.onFinishSparkFall = (effect) =>
			{
				mainField.HideBonusSparkObject();
				mainField.UpdateSingleGrid(effect, data, null);
			};

			// When the field is FINISHED, the grids get a null tap handler and cannot start
			// battles. The history list gets the previous field, e.g. nowField 3 reloads history
			// for field 2.
			effectSpineManager.onReloadMainView = () =>
			{
				if (data.rCode == LinkFieldData.RESPONSE_CODE.FINISHED)
				{
					mainField.Reload(data.status.nowField, data.status, null);
				}
				else
				{
					mainField.Reload(data.status.nowField, data.status, OnTapLinkFieldPrefab);
				}
				bgSprites.Reload(loader, data);
				header.Reload(data);
				ticketNumLabel.text = data.status.ticketNum.ToString();
				historyListView.Reload(data.status.nowField - 1);
			};

			// The overlay stays up until the load callback below hides it.
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);

			var service = new ProtocolService.DefaultService { url = "linkfield/party/" };
			service.onRecieveResponse += (response) => {
				// Status must be loaded first, because each AddAsset call below reads it to decide
				// what to queue.
				data.ReloadStatus(response.responseObject.param);

				mainField.AddAsset(loader, data);

				battleConfirmView.Init(loader, response.responseObject.param);
				battleConfirmView.onExecuteBattle = OnExecuteBattle;

				effectSpineManager.AddAsset(loader, data);

				chatView.AddAsset(loader, data);

				loader.onLoad.Add(new EventDelegate(() => {
					chatView.OnLoadAsset();

					loader.onLoad.Clear();

					mainField.OnLoadAsset();
					// This first draw passes no tap handler; only onReloadMainView attaches
					// OnTapLinkFieldPrefab.
					mainField.Reload(data.status.nowField, data.status, null);

					effectSpineManager.OnLoadAsset();

					Reload(data);

					// The history view's reload callback hides its own reload group and then
					// refreshes through the effect manager.
					historyListView.Init(data.status.nowField - 1, () =>
					{
						historyListView.HideReloadButtonGroup();
						Reload(data);
					});

					_isInited = true;

					firstView.Hide();

					MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
				}));
				loader.Load(true);
			};
			ProtocolManager.Request(service);
		}

		/// <summary>
		/// Only hands data to the effect manager; the widgets are redrawn by the onReloadMainView
		/// callback registered in Init, not here.
		/// </summary>
		internal void Reload(LinkFieldData data)
		{
			effectSpineManager.Reload(data);
		}

		public void OnTapReturnButton()
		{
			if (onTapReturnButton != null)
			{
				onTapReturnButton();
			}
		}

		/// <summary>
		/// With no overlay open, a tap is throttled by clickInterval. For example, with data.update
		/// = 5, further taps are ignored for about 5 seconds. Otherwise, a tap while an old field
		/// is shown is forwarded to the history view.
		/// </summary>
		public void OnTapReloadButton()
		{
			if (isEnableReload)
			{
				if (clickInterval > 0)
				{
					return;
				}

				clickInterval = data.update;

				OnReload();
			}
			else if (historyListView.isShownOldField)
			{
				historyListView.OnTapReloadButton();
			}
		}

		internal void OnReload()
		{
			if (isReloadingNow)
			{
				return;
			}

			// The auto-reload timer is reset at request, response and load, so it counts from the
			// last activity rather than from the tap.
			timeElapsed = 0;
			var service = new ProtocolService.DefaultService { url = "linkfield/status/" };
			service.onRecieveResponse += (response) => {
				timeElapsed = 0;
				
				data.ReloadStatus(response.responseObject.param);

				loader.onLoad.Add(new EventDelegate(() => {
					timeElapsed = 0;

					loader.onLoad.Clear();

					Reload(data);
				}));
				loader.Load(true);

				isReloadingNow = false;
			};
			ProtocolManager.Request(service);
			isReloadingNow = true;
		}
		
		/// <summary>
		/// True only when the chat log popup, history list, old-field view, battle confirm, battle
		/// result and first view are all closed.
		/// </summary>
		private bool isEnableReload { get { return (!chatView.isActivatedLogPopup && !historyListView.isOpened && !historyListView.isShownOldField && !battleConfirmView.gameObject.activeSelf && !battleResultView.gameObject.activeSelf && !firstView.gameObject.activeSelf); } }

		private void Update()
		{
			if (!isInited)
				return;

			// An interval of 0 or less disables auto reload. Time keeps accumulating while an
			// overlay blocks reloading, so a reload fires on the first frame after it closes.
			if (isInited && data.interval > 0)
			{
				timeElapsed += Time.deltaTime;

				if (isEnableReload && timeElapsed >= data.interval)
				{
					OnReload();
				}
			}


			if (clickInterval > 0)
				clickInterval -= Time.deltaTime;

			// The button and both child widgets share the state: full alpha when enabled, half
			// alpha during the cooldown.
			reloadButton.isEnabled = clickInterval <= 0;
			
			var alpha = (reloadButton.isEnabled ? 1.0f : 0.5f);
			reloadButtonChildB.alpha = alpha;
			reloadButtonChildA.alpha = alpha;

			if (data.status.ticketNum == 0)
			{
				if (ticketExistGroup.activeSelf)
				{
					ticketExistGroup.SetActive(false);
				}

				if (!ticketNoneGroup.activeSelf)
				{
					ticketNoneGroup.SetActive(true);
				}

				// The first zero-ticket frame only seeds the countdown and returns; later frames
				// subtract deltaTime.
				if (ticketRecoverySecond == 0)
				{
					ticketRecoverySecond = (double)data.status.ticketRecoverySecond;
					return;
				}

				ticketRecoverySecond -= Time.deltaTime;
				
				// When the countdown runs out, the label is forced to 1 and the status is updated
				// locally without a request. Resetting to 0 lets the next zero-ticket period seed
				// again.
				if (ticketRecoverySecond <= 0)
				{
					ticketNumLabel.text = "1";

					data.status.SetDummyTicketNum();

					ticketRecoverySecond = 0;
				}
				else
				{
					// The value passed is clamped at 0, so the label never formats a negative
					// time.
					ticketRecoveryTimeLabel.text = Utility.ConvertToTextFromSecond(ticketRecoverySecond > 0 ? ticketRecoverySecond : 0);
				}
			}
			else
			{
				ticketRecoverySecond = 0;

				if (!ticketExistGroup.activeSelf)
				{
					ticketExistGroup.SetActive(true);
				}

				if (ticketNoneGroup.activeSelf)
				{
					ticketNoneGroup.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Posts the chosen party, the current field and the selected grid. The caller's
		/// playBossEffectCallback receives the continuation that starts the battle.
		/// </summary>
		private void OnExecuteBattle(int selectPartyId, System.Action<System.Action> playBossEffectCallback)
		{
			var service = new ProtocolService.DefaultService { url = "linkfield/battle/" };
			service.requestObject.param.Add("pid", selectPartyId);
			service.requestObject.param.Add("field", data.status.nowField);
			service.requestObject.param.Add("grid", selectGrid.no);

			service.onRecieveResponse += (response) => {
				var resultParam = response.responseObject.param;

				// The spark is hidden and the status reloaded before branching, so every outcome
				// below sees the new rCode.
				mainField.HideBonusSparkObject();

				data.ReloadStatus(resultParam);

				// Any code other than OK stops the battle: field update and already-defeated
				// codes show an alert that reloads when closed, FINISHED reloads at once, and
				// other codes only return.
				if (data.rCode != LinkFieldData.RESPONSE_CODE.OK)
				{
					var tips = string.Empty;

					switch (data.rCode)
					{
						case LinkFieldData.RESPONSE_CODE.FIELD_RELOAD:
							tips = Localization.Get("LF_UPDATED_FIELD");
							break;
						case LinkFieldData.RESPONSE_CODE.DISMATCH_DEFEATED:
							tips = Localization.Get("LF_SMASHED_ALREADY");
							break;
						case LinkFieldData.RESPONSE_CODE.FINISHED:
							battleConfirmView.Hide();
							OnReload();
							return;
					}

					if (!string.IsNullOrEmpty(tips))
					{
						Alert.cautionDesc = tips;
						Alert.onCloseCaution = () => {
							battleConfirmView.Hide();
							OnReload();
						};
						MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
					}
					return;
				}		

				LinkFieldButtleResultData resultData = null;
				if (resultParam.ContainsKey("result"))
				{
					resultData = new LinkFieldButtleResultData(selectGrid.no, resultParam["result"] as System.Collections.Generic.IDictionary<string, object>);
					
					// NPC, spark and stun results skip the battle scene and just refresh; stun
					// also sets isJustStun on the effect manager before the reload.
					if (resultData.isNpc || resultData.isSpark || resultData.isStun)
					{
						battleConfirmView.Hide();

						if (resultData.isStun)
						{
							effectSpineManager.isJustStun = true;
						}

						OnReload();
						return;
					}

					if (resultData.isBoss)
					{
						//ボス撃破時に、グリッドだけ新しくし、スパーク移動をストップしておく + エフェクト表示
						var param = new System.Collections.Generic.Dictionary<string, object>();
						param.Add("grid", selectGrid.no.ToString());
						param.Add("sts", 0.ToString());
						param.Add("newsts", 2.ToString());
						param.Add("opt", MonoSingleton<DataManager>.instance.playerData.uid);

						effectSpineManager.onFinishSparkFall(new Spark.Effect(param));
					}					
				}

				BattleData.BattleDirection battleData = null;
				// Queues the enemy leader's icon and a win or lose result asset, chosen by whether
				// battleData.result is non-zero.
				if (resultParam.ContainsKey("battle"))
				{
					battleData = new BattleData.BattleDirection(resultParam["battle"] as System.Collections.Generic.IDictionary<string, object>);
					new CharacterIconAsset(loader).AddLoadMasterId(battleData.enemyInfo.leader_data.mid);

					loader.Add((battleData.result != 0) ? "battle/result/win_2" : "battle/result/lose_2");
				}

				loader.onLoad.Add(new EventDelegate(() => {
					loader.onLoad.Clear();

					// For a boss, the battle starts only when the caller invokes the continuation
					// after its effect. In both branches the result view is initialized right
					// after BattleStart.
					if (resultData.isBoss)
					{
						playBossEffectCallback(() => {
							battleLoader.BattleStart(battleData, 0f, 0f, false, false, false);
							battleResultView.Init(loader, resultData, battleData);
						});
					}
					else
					{
						battleLoader.BattleStart(battleData, 0f, 0f, false, false, false);
						battleResultView.Init(loader, resultData, battleData);
					}
				}));
				loader.Load(true);
			};
			ProtocolManager.Request(service);
		}

		private void OnTapLinkFieldPrefab(LinkFieldGridChildPrefab gridItem)
		{
			// The grid is stored before the ticket check, so a later battle uses the grid the
			// player last tapped.
			selectGrid = gridItem;

			if (data.status.ticketNum > 0)
			{
				battleConfirmView.Show(data, gridItem);
			}
			else
			{
				Alert.cautionDesc = Localization.Get("LF_CANT_ATTACK_NO_COUNT");
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, null);
			}
		}

		/// <summary>
		/// Hides the confirm view and shows the result view that OnExecuteBattle initialized.
		/// </summary>
		public void OnBattleFinished()
		{
			battleConfirmView.Hide();
			battleResultView.Show();
		}		
	}
}
