/*
 * Runs the free-battle home menu: it can refetch the top data, shows the admin buttons, the
 * qualifier banner and a mask over the battalion button, and routes each menu button to another
 * panel or scene. With fparam "reload", IsReady returns false, and OnReceiveProtocol rebuilds
 * battleData before calling OnShowReady; otherwise the panel shows with the current data. The
 * banner texture is cached on parent.closedTexture, so it is downloaded only while that is null.
 */
using UnityEngine;
using System.Collections;


namespace FreeBattle
{
	public class FreeBattleHome : BattlePanel
	{
		[SerializeField]
		AssetBundleLoader loader;		// アセットバンドル
		[SerializeField]
		GameObject adminButtons;		// 管理者ボタン
		[SerializeField]
		Commons.LongTap subscribeButton;	// 予選エントリー
		[SerializeField]
		Commons.LongTap closedButton;		// 予選エントリー
		[SerializeField]
		UILabel closedButtonLabel;			// ラベル
		[SerializeField]
		GameObject buttonMask;				// 大隊以外のユーザがを押すとき用のマスク
		[SerializeField]
		UIPopup disablePopup;				// 大隊に参加していないときのポップアップ

		public override bool IsReady()
		{
			// リロード指定の場合
			string url_params = fparam as string;
			// Any other fparam, including null, keeps the existing battleData.
			if (url_params == "reload")
			{
				parent.RequestFreeBattle(OnReceiveProtocol);
				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
				return false;
			}
			return true;
		}

		// プロトコル受取
		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			battleData = new FreeBattleData(service.responseObject.param);
			OnShowReady();
		}

		public override void OnActive()
		{
			adminButtons.SetActive(battleData.account_flg);

			// Without an image URL the button stays hidden and only the loading indicator is
			// cleared; with one, DownloadBannerImage shows it after setting its texture and title.
			closedButton.gameObject.SetActive(false);
			if (!string.IsNullOrEmpty(battleData.closedImage))
			{
                StartCoroutine(DownloadBannerImage(battleData.closedImage, battleData.closedTitle, OnLoadImage));
			}
			else
			{
				OnLoadImage();
			}

			// The mask covers users with no battalion, and OnPressButton checks it to choose
			// between the popup and the battalion panel.
			buttonMask.SetActive(!battleData.battalion_flg);
		}

		private void OnLoadImage()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0);
		}

		private IEnumerator DownloadBannerImage(string url, string title, EventDelegate.Callback callback)
		{
			if (parent.closedTexture == null)
			{
				url = CommonURL.Filter(url);
				using (WWW www = new WWW(string.Format("{0}{1}", MonoSingleton<ProtocolManager>.instance.GetDomain(), url)))
				{
					// Polls once per frame until the request is done or reports an error.
					while (!www.isDone && www.error == null)
					{
						yield return 0;
					}
					if (string.IsNullOrEmpty(www.error))
					{
						parent.closedTexture = www.texture;
					}
					else
					{
						// On failure closedTexture stays null, so the next visit downloads again;
						// the button is still shown, with only its title.
						Debug.LogError("www Error:" + www.error);
					}
				}
			}

			closedButton.gameObject.SetActive(true);
			if (parent.closedTexture != null)
			{
				UITexture texture = closedButton.GetComponent<UITexture>();
				texture.mainTexture = parent.closedTexture;
				texture.MakePixelPerfect();
				texture.ResizeCollider();
			}
			closedButtonLabel.text = title;

			if (callback != null)
			{
				callback();
			}
		}

		// 各種ボタンを押した時の処理
		public void OnPressButton(GameObject go)
		{
			// Dispatch is by the pressed GameObject's name, and names not listed do nothing.
			switch (go.name)
			{
				case "room":		// ルーム
					SetContent(CONTENT.ROOM);
					break;
				case "find":		// 部屋検索
					SetContent(CONTENT.FIND);
					break;
				case "party":		// パーティ表示
					SetContent(CONTENT.PARTY);
					break;

				case "guild":		// フリーバトル・ギルド
					SetContent(CONTENT.GUILD);
					break;
				case "battalion":	// 大隊
					if (buttonMask.activeSelf)
					{
						disablePopup.Show(null);
					}
					else
					{
						SetContent(CONTENT.BATTALION);
					}
					break;

				case "admin":		// 管理者用
					SetContent(CONTENT.ADMIN);
					break;
				case "choice":		// 編成変更履歴一覧
					SetContent(CONTENT.CHOICEHISTORY);
					break;

				case "subscribe":	// 予選エントリー
					SetContent(CONTENT.SUBSCRIBE);
					break;
				case "closed":		// 予選
					// An empty closedID or "0" shows the closed panel; any other id opens the
					// Tournament scene with that id.
					if (!string.IsNullOrEmpty(battleData.closedID) && battleData.closedID != "0")
					{
						MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Tournament, battleData.closedID);
					}
					else
					{
						SetContent(CONTENT.CLOSED);
					}
					break;
			}
		}
	}
}
