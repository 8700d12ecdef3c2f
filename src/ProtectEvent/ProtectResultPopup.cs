/*
 * Shows the event result popup. OnStartScene keeps the finish callback from its BootParam,
 * requests the result from the server, and parses the response into Data. Parsing adds the texture
 * asset to the shared loader, so the UI is filled only in a one-time onLoad handler that runs
 * after loader.Load. That handler sets the title, the optional texture, the bonus block and the
 * optional announcement, then repositions the table. Closing calls the finish callback and then
 * removes the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ProtectEvent
{
	public class ProtectResultPopup : MonoBehaviour
	{
		#region Serialize field
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private GameObject main;
		[SerializeField]
		private UILabel titleLabel;
		[SerializeField]
		private UITable adjuster;
		[SerializeField]
		private UITexture texture;
		[SerializeField]
		private BonusViewer bonusViewer;
		[SerializeField]
		private UILabel announceLabel;
		#endregion

		private Action onFinishCallback;
		private Data data;
		private BonusData.Loaders loaders;
		private Dictionary<string, AudioClip> seDict = new Dictionary<string, AudioClip>();

		void Awake()
		{
			this.main.SetActive(false);
		}

		public void OnStartScene(object param)
		{
			// The param must be a BootParam; otherwise the cast gives null and reading
			// onFinishCallback throws.
			this.onFinishCallback = (param as BootParam).onFinishCallback;
			// Data parsing adds asset names to these loaders, so they must exist before the
			// response is handled.
			this.loaders = new BonusData.Loaders(this.loader);

			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "home/event/result/";
			service.onRecieveResponse += (response) =>
			{
				this.data = new Data(this.loaders, response.responseObject.param);
				// The handler is registered before Load so it runs once the queued assets are
				// ready.
				this.loader.onLoad.Add(new EventDelegate(() =>
				{
					// The handler removes itself so that later loads on this loader do not run it
					// again.
					this.loader.onLoad.Clear();

					this.main.SetActive(true);
					this.titleLabel.text = this.data.title;
					if (!string.IsNullOrEmpty(this.data.textureAssetName))
					{
						this.texture.mainTexture = this.loader.LoadObject(this.data.textureAssetName, "img.png") as Texture2D;
						this.texture.MakePixelPerfect();
					}
					this.bonusViewer.Init(this.loaders, this.data);
					if (string.IsNullOrEmpty(this.data.announce))
					{
						this.announceLabel.gameObject.SetActive(false);
					}
					else
					{
						this.announceLabel.gameObject.SetActive(true);
						this.announceLabel.text = this.data.announce;
					}

					// Runs after every visibility change so the table lays out only the parts that
					// are shown.
					this.adjuster.Reposition();
				}));
				this.loader.Load();
			};
			ProtocolManager.Request(service);
		}

		/// <summary>
		/// 閉じるボタンをタップした時の呼び出しメソッド
		/// </summary>
		public void OnRemoveScene()
		{
			if (this.onFinishCallback != null)
			{
				// The callback runs before the scene is removed.
				this.onFinishCallback();
			}
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.ProtectResultPopup);
		}

		internal class BootParam
		{
			internal BootParam(Action onFinishCallback)
			{
				this.onFinishCallback = onFinishCallback;
			}

			internal Action onFinishCallback
			{
				get;
				private set;
			}
		}

		internal class Data
		{
			/// <summary>
			/// A missing key leaves its property null, and the popup then skips that part.
			/// </summary>
			internal Data(BonusData.Loaders loaders, IDictionary<string, object> data)
			{
				object obj;
				if (data.TryGetValue("title", out obj))
				{
					this.title = obj.ToString();
				}
				if (data.TryGetValue("texture", out obj))
				{
					this.textureAssetName = obj.ToString();
					// An empty texture name is not queued, and the popup skips setting the
					// texture.
					if (!string.IsNullOrEmpty(this.textureAssetName))
					{
						loaders.loader.Add(this.textureAssetName);
					}
				}
				if (data.TryGetValue("bonus", out obj))
				{
					// Without a "bonus" key the bonus stays null and BonusViewer hides its whole
					// table.
					this.bonus = new BonusData.Item(loaders, obj as IDictionary<string, object>);
				}
				if (data.TryGetValue("rewardtext", out obj))
				{
					this.rewardtext = obj.ToString();
				}
				if (data.TryGetValue("notice", out obj))
				{
					this.notice = obj.ToString();
				}
				if (data.TryGetValue("announce", out obj))
				{
					this.announce = obj.ToString();
				}
			}

			internal string title
			{
				get;
				private set;
			}

			internal string textureAssetName
			{
				get;
				private set;
			}

			internal BonusData.Item bonus
			{
				get;
				private set;
			}

			internal string rewardtext
			{
				get;
				private set;
			}

			internal string notice
			{
				get;
				private set;
			}

			internal string announce
			{
				get;
				private set;
			}
		}

		[Serializable]
		private class BonusViewer
		{
			#region Serialize field
			[SerializeField]
			private UITable baseTable;
			[SerializeField]
			private MultiTypeIcon icon;
			[SerializeField]
			private UILabel rewardLabel;
			[SerializeField]
			private UILabel noticeLabel;
			#endregion


			internal void Init(BonusData.Loaders loaders, Data data)
			{
				bool hasBonus = data.bonus != null;
				baseTable.gameObject.SetActive(hasBonus);
				if (!hasBonus)
				{
					return;
				}

				icon.Init(loaders, data.bonus);

				// Each label is shown, and its text set, only when the server sent non-empty text.
				this.rewardLabel.gameObject.SetActive(!string.IsNullOrEmpty(data.rewardtext));
				if (this.rewardLabel.gameObject.activeSelf)
				{
					this.rewardLabel.text = data.rewardtext;
				}

				this.noticeLabel.gameObject.SetActive(!string.IsNullOrEmpty(data.notice));
				if (this.noticeLabel.gameObject.activeSelf)
				{
					this.noticeLabel.text = data.notice;
				}

				this.baseTable.Reposition();
			}
		}
	}
}
