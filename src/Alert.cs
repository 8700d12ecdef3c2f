/*
 * Runs the alert scene, which shows one dialog per failure or notice. OnStartScene receives either
 * a ProtocolService or null. With a service, InitView picks a view from resultCode (or errorCode)
 * and decides whether retry is offered. With null, a generic caution is built from the static
 * cautionTitle and cautionDesc. The loading state that was active before the alert is captured so
 * that Retry and Confirm OK can restore it when they resend the request. The Cancel and Confirm
 * results set onDoneHook, which sends Home and Close through OnDoneCanceled to move to scenes
 * chosen by the server.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Alert のシーンの処理.
/// </summary>
public class Alert : MonoBehaviour {
	/// <summary>
	/// Root of the dialog. It is hidden in Awake and shown when the scene starts.
	/// </summary>
	public GameObject	main;

	[SerializeField] private GameObject	caution              = null;	// 汎用注意
	[SerializeField] private GameObject	invalidVersionView   = null;	// バージョン不正
	[SerializeField] private GameObject	invalidDataVersionView = null;	// データバージョン不正
	[SerializeField] private GameObject	dataLoadErrorView	= null;	// データローダエラー
	[SerializeField] private GameObject	busyView			= null;	// ビジー.
	[SerializeField] private GameObject	cancelView			= null;	// キャンセルプロトコルハンドラビュー
	[SerializeField] private GameObject	confirmView			= null;	// 確認プロトコルハンドラビュー
	[SerializeField] private GameObject	errorCodeView		= null;	// エラー
	[SerializeField] private GameObject	maintenaunceView	= null;	// メンテ中
	[SerializeField] private GameObject	sessionTimeoutView	= null;	// セッションタイムアウト.
	[SerializeField] private GameObject requestTimeoutView = null;   // リクエストタイムアウト
	[SerializeField] private UILabel	errorCodeLabel		= null;	// エラーコードのラベル
	[SerializeField] private UILabel	errorDescLabel		= null;	// エラーの説明文
	[SerializeField] private UITable	errorLabelTable		= null;	// エラーラベルを並べるテーブル
	[SerializeField] private UILabel	mainteTitleLabel	= null;	// メンテのタイトル
	[SerializeField] private UILabel	mainteTimeLabel		= null;	// メンテの時間
	[SerializeField] private UILabel	mainteDescLabel		= null;  // メンテの説明分
	[SerializeField] private UILabel	mainteNoTimeLabel	= null;  // メンテの説明文(時間なし)
	[SerializeField] private GameObject	noRetry				= null;	// リトライボタンなしのオブジェクト
	[SerializeField] private GameObject	retryable			= null;	// リトライボタンありのオブジェクト
	[SerializeField] private UILabel	cancelTitle         = null;	// キャンセルタイトル.
	[SerializeField] private UILabel	cancelMessage		= null;	// キャンセルメッセージ.
	[SerializeField] private UILabel	confirmTitle		= null;	// 確認タイトル.
	[SerializeField] private UILabel	confirmMessage		= null;	// 確認メッセージ.
	[SerializeField] private UILabel	confirmOKLabel		= null;	// 確認OKラベル.
	[SerializeField] private UILabel	confirmCancelLabel	= null;	// 確認キャンセルラベル.
	[SerializeField] private UILabel	cautionTitleLabel	= null;	// 汎用注意のタイトル.
	[SerializeField] private UILabel    cautionDescLabel	= null;	// 汎用注意の本文.
	[SerializeField] private UILabel	errorTitle			= null;	// エラーのタイトル
	[SerializeField] private UILabel	errorTitleComment	= null;	// エラーのタイトルの下のコメント
	/// <summary>
	/// The service whose result is being shown. Retry and Confirm OK send this same service again.
	/// </summary>
	private ProtocolService.ProtocolServiceBase service;	// 表示対象のプロトコルサービス
	/// <summary>
	/// Captured in OnStartScene before the loading screen is hidden, so OnPressRetry and
	/// OnConfirmOK can show the same loading screen again.
	/// </summary>
	private bool isLoading;	// 表示前にローディング中だったか
	private bool lastTrans;	// 直前のローディングの透過設定
	private Loading.TYPE lastType;	// 直前のローディングの種類
	/// <summary>
	/// Set only for the Cancel and Confirm results. When it is set, Home and Close run it instead
	/// of their default behaviour.
	/// </summary>
	private OnDoneHookCallback onDoneHook;	// 完了時のフック
	/// <summary>
	/// Static, one-shot callback. OnPressClose calls it once and then clears it.
	/// </summary>
	public static OnCloseCaution onCloseCaution;	// 汎用注意を閉じた時のコールバック
	/// <summary>
	/// Scene ids parsed from the response's "next" and "remv" values. None means that step is
	/// skipped.
	/// </summary>
	private SceneId nextScene = SceneId.None;
	private SceneId remvScene = SceneId.None;

	/// <summary>
	/// Static text for the generic caution, which is used when the scene starts without a service.
	/// OnPressClose empties both strings.
	/// </summary>
	public static string cautionTitle = string.Empty;
	public static string cautionDesc = string.Empty;

	public delegate void OnCloseCaution();
	private delegate void OnDoneHookCallback();

	/// <summary>
	/// リトライ可能な状態か.
	/// </summary>
	private bool isRetryable {
		// The getter reads the retry group. The setter shows exactly one of the retry and no-retry
		// groups.
		get { return retryable.activeSelf; }
		set {
			noRetry.SetActive(!value);
			retryable.SetActive(value);
		}
	}

	/// <summary>
	/// 初期化.
	/// シーン開始早々に非表示にしてから、開始の処理メッセージを受信したら表示する.
	/// </summary>
	private void Awake() {
		// Hides these views and the main root until OnStartScene runs.
		caution.SetActive(false);
		invalidVersionView.SetActive(false);
		errorCodeView.SetActive(false);
		maintenaunceView.SetActive(false);
		sessionTimeoutView.SetActive(false);
		requestTimeoutView.SetActive(false);
		main.gameObject.SetActive(false);
	}

	/// <summary>
	/// シーンスタート.
	/// </summary>
	/// <param name="bootParam">プロトコルサービスオブジェクト</param>
	private void OnStartScene(object bootParam) {
		main.gameObject.SetActive(true);
		service = bootParam as ProtocolService.ProtocolServiceBase;

		// The loading screen's state is recorded before it is hidden, so it can be shown again if
		// the request is resent.
		isLoading = SceneManager.instance.isLoadingActive;
		if (isLoading) {
			lastTrans = SceneManager.instance.lastLoadingTrans;
			lastType = SceneManager.instance.lastLoadingType;
		}
		SceneManager.instance.HideLoading();

		if (service != null) {
			InitView( service );
		} else {
			// Without a service, a caution is shown, with the text wrapped in NGUI colour markup.
			// noRetry is hidden after isRetryable, so neither button group is visible.
			isRetryable = false;
			caution.SetActive(true);
			cautionTitleLabel.text = cautionTitle;
			cautionDescLabel.text = string.Format("[4C1D00]{0}[-]", cautionDesc);
			noRetry.SetActive(false);
		}

		// アナウンスウエブビューを表示しているときにアラートが出た場合、スタックを削る
		SceneManager.instance.RemoveScene(SceneId.AnnounceWebView);
	}

	/// <summary>
	/// エラーパラメータに合わせて表示を行う.
	/// </summary>
	/// <param name="service">サービス</param>
	void InitView(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		object obj;
		// Every branch of this switch sets isRetryable, and RequestTimeout is the only one that
		// allows retry.
		switch (service.resultCode) {
		case ProtocolResultCode.InvalidVersion:
			invalidVersionView.SetActive(true);
			isRetryable = false;
			break;

		case ProtocolResultCode.InvalidDataVersion:
			invalidDataVersionView.SetActive(true);
			isRetryable = false;
			break;

		// メンテナンス中.
		case ProtocolResultCode.Maintenance:
			maintenaunceView.SetActive(true);
			isRetryable = false;
			string startTime = string.Empty, endTime = string.Empty;
			// The maintenance details come from the "header" dictionary. When mainte_notime_flg is
			// present and equal to 0, the start and end values are each formatted from five array
			// items: a four-digit first field and two-digit fields after it. Otherwise the
			// description goes into the no-time label.
			if (param.TryGetValue("header", out obj)) {
				IDictionary<string, object> head = obj as IDictionary<string, object>;
				if (head.TryGetValue("mainte_title" ,out obj)) {
					mainteTitleLabel.text = obj.ToString();
				}
				string mainteDesc = string.Empty;
				if(head.TryGetValue("mainte_desc",out obj)){
					mainteDesc = obj.ToString();
				}
				if (head.TryGetValue("mainte_notime_flg", out obj) == true && int.Parse(obj.ToString()) == 0) {
					if (head.TryGetValue("mainte_start", out obj)) {
						startTime = string.Format("{0:0000}/{1:00}/{2:00} {3:00}:{4:00}",
							(object[])obj);
					}
					
					if (head.TryGetValue("mainte_end", out obj)) {
						endTime = string.Format("{0:0000}/{1:00}/{2:00} {3:00}:{4:00}",
							(object[])obj);
					}

					mainteTimeLabel.text = Localization.Format("CMN_PERIOD_FORMAT", startTime, endTime);
					mainteDescLabel.text = mainteDesc;
					mainteTimeLabel.gameObject.SetActive(true);
					mainteNoTimeLabel.gameObject.SetActive(false);
				} else {
					mainteNoTimeLabel.text = mainteDesc;
					mainteTimeLabel.gameObject.SetActive(false);
					mainteNoTimeLabel.gameObject.SetActive(true);
				}
			}
			break;

		// セッションタイムアウト.
		case ProtocolResultCode.SessionTimeout:
			sessionTimeoutView.SetActive(true);
			isRetryable = false;
			break;

		// リクエストタイムアウト.
		case ProtocolResultCode.RequestTimeout:
			requestTimeoutView.SetActive(true);
			isRetryable = true;
			break;

		// アセットタイムアウト.
		case ProtocolResultCode.AssetTimeout:
			// Uses the same view as a request timeout but does not allow retry.
			requestTimeoutView.SetActive(true);
			isRetryable = false;
			break;

		// ビジー中.
		case ProtocolResultCode.Busy:
			busyView.SetActive(true);
			isRetryable = false;
			break;

		// キャンセル.
		case ProtocolResultCode.Cancel:
			// Reads the optional title, message and target scenes. The "next" and "remv" values
			// are parsed as integer scene ids, and int.Parse throws if a value is not numeric.
			if (param.TryGetValue("title", out obj)) {
				cancelTitle.text = obj.ToString();
			}
			if (param.TryGetValue("msg", out obj)) {
				cancelMessage.text = obj.ToString();
			}
			if (param.TryGetValue("next", out obj)) {
				nextScene = (SceneId)(int.Parse(obj.ToString()));
			}
			if (param.TryGetValue("remv", out obj)) {
				remvScene = (SceneId)(int.Parse(obj.ToString()));
			}
			if (string.IsNullOrEmpty(cancelMessage.text)) {
				cancelTitle.text = Localization.Get("ALERT_UNEXPECTED_ERROR");
			}
			// When the user leaves the dialog, OnDoneCanceled removes remvScene and moves to
			// nextScene, or just closes the alert.
			onDoneHook = OnDoneCanceled;
			cancelView.SetActive(true);
			isRetryable = false;
			break;

		// 確認.
		case ProtocolResultCode.Confirm:
			// Reads the same fields as Cancel, plus the OK and cancel button labels.
			if (param.TryGetValue("title", out obj)) {
				confirmTitle.text = obj.ToString();
			}
			if (param.TryGetValue("msg", out obj)) {
				confirmMessage.text = obj.ToString();
			}
			if (param.TryGetValue("oktxt", out obj)) {
				confirmOKLabel.text = obj.ToString();
			}
			if (param.TryGetValue("notxt", out obj)) {
				confirmCancelLabel.text = obj.ToString();
			}
			if (param.TryGetValue("next", out obj)) {
				nextScene = (SceneId)(int.Parse(obj.ToString()));
			}
			if (param.TryGetValue("remv", out obj)) {
				remvScene = (SceneId)(int.Parse(obj.ToString()));
			}
			if (string.IsNullOrEmpty(confirmMessage.text)) {
				confirmTitle.text = Localization.Get("ALERT_IS_IT_OK");
			}
			onDoneHook = OnDoneCanceled;
			confirmView.SetActive(true);
			isRetryable = false;
			// Both retry groups are hidden, which leaves the confirm view's own controls.
			noRetry.SetActive(false);
			break;

		case ProtocolResultCode.NotFoundMasterData:
			invalidDataVersionView.SetActive(true);
			isRetryable = false;
			break;

		case ProtocolResultCode.FailedLoadAssetBundle:
			dataLoadErrorView.SetActive(true);
			isRetryable = false;
			break;

		// それ以外
		default:
			// The title and comment are chosen from errorCode: "1001" and "9999" have their own
			// keys, and every other value gets the generic unexpected-error text.
			switch (service.errorCode) {
			case "1001":
				// ネットワークエラー
				errorTitle.text = Localization.Get("ALERT_NETWORK_ERROR");
				errorTitleComment.text = Localization.Get("ALERT_NETWORK_COMMENT");
				break;

			case "9999":
				// アプリケーションエラー / サーバー側エラー
				errorTitle.text = Localization.Get("ALERT_APPLICATION_ERROR");
				errorTitleComment.text = Localization.Get("ALERT_APPLICATION_COMMENT");
				break;

			default:
				// その他.
				errorTitle.text = Localization.Get("ALERT_UNEXPECTED_ERROR");
				errorTitleComment.text = Localization.Get("ALERT_INQUIRY_ERRORCODE");
				break;
			}

			// エラー
			errorCodeView.SetActive(true);
			// Shows the service's errorCode first. An "errorcode" in the response header replaces
			// it.
			errorCodeLabel.text = Localization.Format("ALERT_ERRORCODE_FORMAT", service.errorCode);
			if ( param.TryGetValue( "header", out obj ) ) {
				IDictionary<string, object> err = obj as IDictionary<string, object>;
				if (err.TryGetValue("errorcode", out obj) ) {
					errorCodeLabel.text = Localization.Format("ALERT_ERRORCODE_FORMAT", obj.ToString());
				}
				if (err.TryGetValue("errordesc", out obj)) {
					// The description label is shown only when "errordesc" is present and not
					// empty.
					errorDescLabel.gameObject.SetActive(obj.ToString().Length > 0);
					errorDescLabel.text = obj.ToString();
				} else {
					errorDescLabel.gameObject.SetActive(false);
				}
				// Lays the table out again after the description label has been shown or hidden.
				errorLabelTable.Reposition();
			}
			isRetryable = false;
			break;
		}
	}

	// キャンセル、確認のコールバック.
	private void OnDoneCanceled() {
		// The remv scene is removed before the next move. Without a next scene, only the alert
		// itself is closed.
		if (remvScene != SceneId.None) {
			SceneManager.instance.RemoveScene(remvScene);
		}
		if (nextScene != SceneId.None) {
			SceneManager.instance.ChangeScene(nextScene);
		} else {
			SceneManager.instance.RemoveScene(SceneId.Alert);
		}
	}

	/// <summary>
	/// リトライボタンのタップ.
	/// </summary>
	public void OnPressRetry() {
		// Raw requests are resent through RawRequest. Other requests are sent again normally, and
		// the earlier loading screen is restored if one was active. The alert closes in both
		// cases.
		if (service.isRawRequest) {
			// リトライ押下の場合は、プロトコルサービスの通信前データが存在する場合は、先にそちらから通信する.
			ProtocolManager.RawRequest(service);
		} else {
			service.isLoading = false;
			ProtocolManager.Request(service);
			if (isLoading) {
				SceneManager.instance.ShowLoading(lastTrans, lastType);
			}
		}
		SceneManager.instance.RemoveScene(SceneId.Alert);
	}

	/// <summary>
	/// ホームボタンのタップ.
	/// </summary>
	public void OnPressHome() {
		// Without a hook, an invalid-version error opens the store URL from SystemSetting, and any
		// other error returns to the Title scene.
		if (onDoneHook != null) {
			onDoneHook();
		} else {
			if (invalidVersionView.activeSelf) {
                // バージョン不正時はストアを開く.
                Application.OpenURL(MonoSingleton<SystemSetting>.instance.androidMarketUrl);
            } else {
				SceneManager.instance.ChangeScene(SceneId.Title);
			}
		}
	}

	/// <summary>
	/// クローズボタンのタップ.
	/// </summary>
	public void OnPressClose() {
		// Clears the static caution text so the next caution does not reuse it.
		cautionTitle = string.Empty;
		cautionDesc = string.Empty;
		if (onDoneHook != null) {
			onDoneHook();
		} else {
			if(onCloseCaution != null){
				// 指定のシーンへ遷移する
				onCloseCaution();
				onCloseCaution = null;
			}
			SceneManager.instance.RemoveScene(SceneId.Alert);
 		}
	}

	/// <summary>
	/// 確認のOKボタンのタップ
	/// </summary>
	public void OnConfirmOK() {
		// 確認メッセージを送るサービスに確認のフラグを追加してから、プロトコル送信する.
		if (!service.requestObject.param.ContainsKey("_confirm_")) {
			// Adds the flag only when it is missing, so confirming again for the same service does
			// not add the key twice.
			service.requestObject.param.Add("_confirm_", "1");
		}
		service.isLoading = false;
		// The loading screen is restored before the request is resent and the alert is removed.
		if (isLoading) {
			SceneManager.instance.ShowLoading(lastTrans, lastType);
		}
		MonoSingleton<ProtocolManager>.instance.IncRequestCounter(service); // IncRequestCounterはこっちで呼び出す。
		ProtocolManager.Request(service);
		SceneManager.instance.RemoveScene(SceneId.Alert);
	}
}
