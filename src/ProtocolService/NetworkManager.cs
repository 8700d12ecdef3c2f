/*
 * Defines the request and response containers, the result codes and the service base that
 * ProtocolManager drives. A service carries a url, a request dictionary that is packed as the
 * body, a response dictionary that is replaced by the unpacked reply, and two callbacks. CoRequest
 * sets resultCode and then calls RecieveResponse or RecieveResponseError. ProtocolResultCodeExt
 * turns a code into user-facing text.
 */
using UnityEngine;

using System.Collections.Generic;


//----------------------------------------------------------------------
// サーバから取得するパラメータ.
//----------------------------------------------------------------------
public class ProtocolRequest
{
	public Dictionary<string,object> param = new Dictionary<string,object>();
}

public class ProtocolResponse
{
	public Dictionary<string,object> param = new Dictionary<string,object>();

	/// <summary>
	/// Lists one "key : value" line per entry, such as "param:\nacc : 12\n".
	/// </summary>
	public override string ToString()
	{
		string str = string.Empty;
		foreach( KeyValuePair<string, object> kv in param ){
			str += string.Format( "{0} : {1}\n", kv.Key, kv.Value );
		}
		return "param:\n"+str;
	}
}

/// <summary>
/// Members after an explicit value count up from it: SessionError is 32702, and RequestTimeout is
/// 32904.
/// </summary>
public enum ProtocolResultCode{
	None,			// 通信結果良好.

	StatusError	= 32700,	// 実行に失敗
	ServerError	= 32701,	// エラー.
	SessionError,			// セッションが正しくありません
	Maintenance		= 32800,	// メンテナンス中.
	InvalidVersion,			// 無効なバージョン指定.
	InvalidDataVersion,
	PlatformError,			// 無効なプラットフォーム指定.
	AuthError,				// 認証エラー.
	SessionTimeout,			// セッションタイムアウト.
	FailedParseRequest		= 32900,	// リクエストパラメータのパースに失敗.
	FailedConnection,		// サーバへの接続に失敗.
	FailedCommunication,	// サーバへの通信に失敗.
	FailedParseResponse,	// レスポンスパラメータのパースに失敗.
	RequestTimeout,			// リクエストタイムアウト
	Busy,                   // サーバ混雑中です
	Cancel,					// 成功したが処理を打ち切ってほしい.
	Confirm,				// 確認が必要
	AssetTimeout,			// アセットのタイムアウト
	FailedLoadAssetBundle,	// アセットバンドルの読み込みに失敗
	NotFoundMasterData,		// マスターデータがない
}

public static class ProtocolResultCodeExt
{
    public static string msg(this ProtocolResultCode type)
    {
        // Codes without a case, such as None, Busy or RequestTimeout, get the generic
        // unknown-error text.
        string text = "不明なエラー";
        switch (type)
        {
        case ProtocolResultCode.ServerError:
            text = "サーバーでエラーが発生しました";
            break;
        case ProtocolResultCode.SessionError:
            text = "セッションエラー";
            break;
        case ProtocolResultCode.Maintenance:
            text = "メンテナンス中";
            break;
        case ProtocolResultCode.InvalidVersion:
            text = "最新バージョンのクライアントがあります";
            break;
        case ProtocolResultCode.PlatformError:
            text = "プラットフォームエラー";
            break;
        case ProtocolResultCode.AuthError:
            text = "認証エラー（無効なユーザーです）";
            break;
        case ProtocolResultCode.FailedParseRequest:
            text = "不正なリクエスト";
            break;
        case ProtocolResultCode.FailedConnection:
            text = "接続に失敗しました";
            break;
        case ProtocolResultCode.FailedCommunication:
            text = "通信に失敗しました";
            break;
        case ProtocolResultCode.FailedParseResponse:
            text = "不正なレスポンス";
            break;
        }
        return text;
    }
}


namespace ProtocolService
{
	public abstract class ProtocolServiceBase
	{
		public delegate void OnRecieveResponse( ProtocolServiceBase service );
		/// <summary>
		/// Both callbacks default to ApplicationManager's handlers, read from the singleton when
		/// the service is constructed; request methods add their own handler with +=, so the
		/// default runs first and the added one after it.
		/// </summary>
		public OnRecieveResponse onRecieveResponse = MonoSingleton<ApplicationManager>.instance.OnRecieveResponse;
		public OnRecieveResponse onRecieveResponseError = MonoSingleton<ApplicationManager>.instance.OnRecieveResponseError;

		/// <summary>
		/// True by default, so CoRequest shows and hides the connect loading screen unless a caller
		/// clears it.
		/// </summary>
		public bool isLoading = true;
		public bool isNavigation = true;
		public bool isStatus = true;

		// エラーの場合はこれは無効になる
		// エラーに Raw なリクエストは無い
		public bool isRawRequest = true;

		// レスポンスエラー時に発生.
		public ProtocolResultCode resultCode;
		/// <summary>
		/// Keeps this default text unless CoRequest assigns a code for a specific failure.
		/// </summary>
		public string errorCode = ErrorCode.SERVER_DEFAULT_ERROR.ToText();
		public string errorMessage;

		public GameObject messageReceiver;

		/// <summary>
		/// URLの取得.
		/// </summary>
		public abstract string	url
		{
			get;
			set;
		}
		
		public abstract ProtocolRequest requestObject
		{
			get;
		}
		
		public abstract ProtocolResponse responseObject
		{
			get;
			set;
		}
	
		public string onClosedStatusErrorDialog;

		/// <summary>
		/// Checked by CoRequest between frames; once set, the request stops without calling either
		/// handler.
		/// </summary>
		public bool	isCancel;

		public void RecieveResponse()
		{
			if( onRecieveResponse != null ){
				onRecieveResponse( this );
			}
		}
		
		public void RecieveResponseError()
		{
			if( onRecieveResponseError != null ){
				onRecieveResponseError( this );
			}
		}
	}

	public class DefaultService : ProtocolServiceBase
	{
		public class Request : ProtocolRequest
		{
		}

		public class Response : ProtocolResponse
		{
			public uint status;
			public override string ToString()
			{
				return base.ToString() + "\nstatus:"+status;
			}
		}

		public Request request = new Request();
		public Response response = new Response();

		/// <summary>
		/// URLの取得.
		/// </summary>
		public override string	url
		{
			get; set;
		}

		public override ProtocolRequest requestObject
		{
			get
			{
				return request;
			}
		}

		public override ProtocolResponse responseObject
		{
			get
			{
				return response;
			}
			set
			{
				// A value that is not a Response is stored as null by the as cast.
				response = value as Response;
			}
		}
	}
}
