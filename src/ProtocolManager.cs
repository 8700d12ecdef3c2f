/*
 * Runs the client's server traffic: each service is posted as a MsgPack body to the configured
 * domain by the CoRequest coroutine, one at a time through a shared FIFO of tokens, and then its
 * success or error handler is called. Until the version check has succeeded, Request parks
 * services in a pending list. The first parked service starts auth/version/, whose handler applies
 * server settings and then starts everything parked. Login chains requests: zalvanor_login (or
 * create_user/change_user, then direct_auth) stores account and token, then auth/login stores the
 * session id and tutorial phase, and CoInitialize loads master data and sets isLoggedIn. Most
 * failed results set disableAllRequest, which stops later requests from reaching their handlers
 * until EnableAllRequest or Reset clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProtocolManager : MonoSingleton<ProtocolManager>
{
	//----------------------------------------------------------------------
	// public メソッド.
	//----------------------------------------------------------------------
	private string version{ get{ string ver = MonoSingleton<SystemSetting>.instance.version; return string.IsNullOrEmpty( ver )? null : ver; } }

	/// <summary>
	/// デバッグモード.
	/// </summary>
	private bool _debugMode = false;
	/// <summary>
	/// Setting the flag, even to its current value, also calls DebugModeSetting on the debug
	/// window.
	/// </summary>
	public bool debugMode
	{
		get
		{
			return _debugMode;
		}
		set
		{
			_debugMode = value;
			MonoSingleton<CommonDebugWindow>.instance.DebugModeSetting();
		}
	}
	/// <summary>
	/// True while the phase stored by the login response is anything other than DONE; Reset, and a
	/// login response without a usable tutorial value, leave it at DONE.
	/// </summary>
	public bool isTutorial{ get{ return tutorial != Tutorial.PHASE.DONE; } }

    /// <summary>
    /// アセットのルートURLを取得
    /// </summary>
    public string assetRootUrl { get { return _assetRootUrl; } }

	/// <summary>
	/// リセット
	/// </summary>
	public void	Reset()
	{
		// 通信無効化を解除.
		disableAllRequest = false;

		// ユーザー問わず再度の初期化をおこなう変数類を初期化.
		token				= string.Empty;
		// With no session id, CoRequest stops appending ?session= to request URLs.
		sessionid			= null;
        _assetRootUrl       = null;
		MonoSingleton<SystemSetting>.instance.Restore();
		isLoggedIn			= false;
		// Clearing this sends the next Request through AddRequest, so a fresh auth/version/ check
		// runs before anything else is sent.
		isVersionChecked	= false;
		reviewMode			= 0;
		tutorial			= Tutorial.PHASE.DONE;
		// An empty header makes the next CoRequest rebuild the version, platform, filelist and
		// counter entries; counter itself is not reset here.
		requestHeader.Clear();
		// Requests still running or waiting keep the queue they joined and finish in its order;
		// the next request starts a new queue.
		_waitQueue = new Queue<object>();
		// Services still parked for the version check are dropped and never sent.
		_requestList.Clear();

		// 各マネージャのリセット.
		MonoSingleton<DataManager>.instance.Reset();
		ApplicationManager.Reset();
	}

	/// <summary>
	/// 初期化時に呼ばれる処理
	/// </summary>
	public override void OnInitialize()
	{
		// Both collections must exist before any Request, because AddRequest and CoRequest use
		// them directly.
		_waitQueue		= new Queue<object>();
		_requestList	= new List<ProtocolService.ProtocolServiceBase>();
	}

	/// <summary>
	/// セッションIDを取得
	/// </summary>
	public string GetSessionId()
	{
		return sessionid;
	}

    /// <summary>
    /// 高速キャッシュ格納フラグ
    /// </summary>
    public static bool activeExtCache
    {
        get
        {
            // Persisted in PlayerPrefs as 1 or 0, so the choice survives restarts; any other
            // stored value reads as false.
            return PlayerPrefs.GetInt("activeExtCache", 0) == 1;
        }
        set
        {
            // Writing only on change avoids a PlayerPrefs.Save for repeated assignments of the
            // same value.
            if (value != ProtocolManager.activeExtCache)
            {
                PlayerPrefs.SetInt("activeExtCache", value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// ログイン開始
    /// </summary>
    public void Login(string hoId = null, string hoPass = null)
    {
        // The two arguments are not used; login goes through zalvanor_login with the credentials
        // held by DataManager, under a connect loading screen that
        // OnRecieveResponseForZalvanorLogin or CoInitialize hides.
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
        RequestZalvanorLogin();
    }

	/// <summary>
	/// ユーザー作成要求
	/// </summary>
	public void RequestCreateUser()
	{
		ProtocolService.DefaultService service	= new ProtocolService.DefaultService();
		service.url 	= "auth/create_user/";
		// Each call sends a new random GUID as uuid.
		service.request.param.Add( "uuid", System.Guid.NewGuid().ToString() );
		service.onRecieveResponse 	+= OnRecieveResponseForCreateUser;
		// With isLoading false, CoRequest neither shows nor hides the loading screen for this
		// request.
		service.isLoading = false;
		Request( service );
	}

	/// <summary>
	/// ユーザー作成要求の返答用メソッド
	/// </summary>
	/// <param name="service"></param>
	public void OnRecieveResponseForCreateUser( ProtocolService.ProtocolServiceBase service )
	{
		object o = string.Empty;
		if( service.responseObject.param.TryGetValue( "acc", out o ) ){
			SetAcc(o as string);
		}
		if( service.responseObject.param.TryGetValue( "password", out o ) ){
			SetPassword(o as string);
		}

		// A nosave value of 1 skips PlayerPrefs.Save; RequestAuth follows either way, and a
		// non-numeric value makes int.Parse throw.
		bool isNoSave = false;
        if( service.responseObject.param.TryGetValue( "nosave", out o ) ){
            isNoSave = int.Parse( o.ToString() ) == 1;
        }
        if (!isNoSave)
        {
            PlayerPrefs.Save();
        }
		RequestAuth();
	}

	/// <summary>
	/// ユーザー変更要求
	/// </summary>
	public void RequestChangeUser( string hoId, string hoPass)
	{
		ProtocolService.DefaultService service	= new ProtocolService.DefaultService();
		service.url 	= "auth/change_user/";
		service.request.param.Add( "uuid", System.Guid.NewGuid().ToString() );
		service.request.param.Add( "hoid", hoId );
		service.request.param.Add( "hopass", hoPass );
		service.onRecieveResponse 	+= OnRecieveResponseForChangeUser;
		service.isLoading = false;
		Request( service );
	}

	/// <summary>
	/// ユーザー変更要求の返答用メソッド
	/// </summary>
	/// <param name="service"></param>
	public void OnRecieveResponseForChangeUser( ProtocolService.ProtocolServiceBase service )
	{
		object o = string.Empty;
		// A missing status counts as success; a nonzero status sets isLoggedIn and returns without
		// storing credentials or sending direct_auth.
		if( service.responseObject.param.TryGetValue( "status", out o ) ){
			int status = int.Parse( o.ToString() );
			if( status != 0 ){
				// エラー.
				isLoggedIn = true;
				return;
			}
		}
		if( service.responseObject.param.TryGetValue( "acc", out o ) ){
			SetAcc(o as string);
		}
		if( service.responseObject.param.TryGetValue( "password", out o ) ){
			SetPassword(o as string);
		}

		bool isNoSave = false;
        if( service.responseObject.param.TryGetValue( "nosave", out o ) ){
            isNoSave = int.Parse( o.ToString() ) == 1;
        }
        if (!isNoSave)
        {
            PlayerPrefs.Save();
        }
		RequestAuth();
	}

	/// <summary>
	/// 認証要求
	/// </summary>
	public void RequestAuth()
	{
		// Any exception while building or queuing the request is caught here, so neither the auth
		// request nor an error callback follows.
		try{
			ProtocolService.DefaultService service	= new ProtocolService.DefaultService();
			service.url 	= "auth/direct_auth/";
			service.request.param.Add( "acc",		MonoSingleton<DataManager>.instance.acc );
			service.request.param.Add( "password",  MonoSingleton<DataManager>.instance.password );
			service.onRecieveResponse 	+= OnRecieveResponseForAuth;
			service.isLoading = false;
			Request( service );
		}catch(System.Exception){
		}
	}

	/// <summary>
	/// 認証要求の返答用メソッド
	/// </summary>
	/// <param name="service"></param>
	public void OnRecieveResponseForAuth( ProtocolService.ProtocolServiceBase service )
	{
		object o = string.Empty;
		if( service.responseObject.param.TryGetValue( "acc", out o ) ){
			SetAcc(o as string);
		}
		if( service.responseObject.param.TryGetValue( "token", out o ) ){
			SetToken(o as string);
		}
		// RequestLogin ignores its argument.
		RequestLogin( string.Empty );
	}

    /// <summary>
    /// Zalvanor IDでログイン
    /// </summary>
    public void RequestZalvanorLogin()
    {
        try
        {
            ProtocolService.DefaultService service = new ProtocolService.DefaultService();
            service.url = "auth/zalvanor_login/";
            service.request.param.Add("zalvanor_id", MonoSingleton<DataManager>.instance.zalvanorID);
            service.request.param.Add("zalvanor_key", MonoSingleton<DataManager>.instance.zalvanorKey);
            service.request.param.Add("bind_type", MonoSingleton<DataManager>.instance.bindtype);
            service.request.param.Add("bind_uid", MonoSingleton<DataManager>.instance.binduid);
            service.onRecieveResponse += OnRecieveResponseForZalvanorLogin;
            service.isLoading = false;
            Request(service);
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// 認証要求の返答用メソッド
    /// </summary>
    /// <param name="a_Service"></param>
    public void OnRecieveResponseForZalvanorLogin(ProtocolService.ProtocolServiceBase a_Service)
    {
        object o = string.Empty;
        if (a_Service.responseObject.param.TryGetValue("acc", out o))
        {
            SetAcc(o as string);
        }
        if (a_Service.responseObject.param.TryGetValue("token", out o))
        {
            SetToken(o as string);
        }

        // Any value whose text is not "0" marks a new account; when the key is absent, DataManager
        // keeps its previous isNewAccount value.
        if (a_Service.responseObject.param.TryGetValue("is_new_account", out o))
        {
            SetNewAccount(o.ToString() != "0");
        }

        SetPassword("zalvanor_checked");

        // A new account ends the chain here with the loading screen hidden and no auth/login
        // request; an existing account continues to RequestLogin.
        if (MonoSingleton<DataManager>.instance.isNewAccount)
        {
            MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
        }
        else
        {
            RequestLogin(string.Empty);
        }
    }

    public void SetAcc(string acc)
    {
        MonoSingleton<DataManager>.instance.acc = acc;
    }

    public void SetPassword(string password)
    {
        MonoSingleton<DataManager>.instance.password = password;
    }

    public void SetNewAccount(bool a_IsNew)
    {
        MonoSingleton<DataManager>.instance.isNewAccount = a_IsNew;
    }

    public void SetToken(string token)
    {
        this.token = token;
    }

    public string GetDomain()
    {
        return MonoSingleton<SystemSetting>.instance.domain;
    }

    public string GetImageDomain()
    {
        return MonoSingleton<SystemSetting>.instance.imgDomain;
    }

	/// <summary>
	/// ログイン要求
	/// </summary>
	public void RequestLogin( string dummy )
	{
		try{
			ProtocolService.DefaultService service	= new ProtocolService.DefaultService();
			service.url 	= "auth/login/";
			service.request.param.Add( "acc", MonoSingleton<DataManager>.instance.acc );
			service.request.param.Add( "token", token );
            // Reports the locally persisted fast-cache choice as "1" or "0".
            service.request.param.Add("extcache", ProtocolManager.activeExtCache ? "1" : "0");
			service.onRecieveResponse 	+= OnRecieveResponseForLogin;
			service.isLoading = false;
			// Login starts CoRequest directly instead of going through Request, so it is not
			// parked behind the version check and isRawRequest keeps its default, though it still
			// waits its turn in the shared FIFO.
			StartCoroutine( CoRequest( service ) );
		}catch(System.Exception){
		}
	}

	/// <summary>
	/// ログイン要求の返答用メソッド
	/// </summary>
	/// <param name="service"></param>
	public void OnRecieveResponseForLogin( ProtocolService.ProtocolServiceBase service )
	{
		object o = string.Empty;
		if( service.responseObject.param.TryGetValue( "gsessionid", out o ) ){
			sessionid = o as string;
		}
		if( service.responseObject.param.TryGetValue( "name", out o ) ){
			MonoSingleton<DataManager>.instance.userName = o.ToString();
		}
		if( service.responseObject.param.TryGetValue( "navitext", out o ) ){
			Dictionary<string, object> navitext = o as Dictionary<string, object>;
			MonoSingleton<DataManager>.instance.navitext = navitext;
		}
		if( service.responseObject.param.TryGetValue( "sndconf", out o ) ){
			MonoSingleton<SoundManager>.instance.SetConfig( o as object[] );
		}
		// Worked cases: a tutorial value of 0, or one that is not a boxed int, leaves DONE; 5
		// becomes phase 5; 14 or more becomes ENDPHASE.
		tutorial = Tutorial.PHASE.DONE;
		if( service.responseObject.param.TryGetValue( "tutorial", out o ) ){
			int? _tutorial = o as int?;
			if( _tutorial != null ){
				if( _tutorial != 0 || _tutorial == null ){
					if( _tutorial != null && _tutorial < 14 ){
						tutorial = (Tutorial.PHASE)_tutorial;
					}
					else{
						tutorial = Tutorial.PHASE.ENDPHASE;
					}
				}
			}
		}
		if( service.responseObject.param.TryGetValue( "review", out o ) ){
			reviewMode  = int.Parse( o.ToString() );
		}
        if (service.responseObject.param.TryGetValue("extcache", out o)){
            // The server's view of the fast cache, which CoInitialize compares with the local
            // activeExtCache setting.
            this.enableExtraCache = (int.Parse(o.ToString()) == 1);
        }
        // Login finishes asynchronously; isLoggedIn stays false until CoInitialize has installed
        // master data.
        StartCoroutine( CoInitialize() );
	}

    private IEnumerator CoInitialize()
    {
        // 高速キャッシュアクセスのフラグを解除させる場合、高速キャッシュ内のキャッシュをクリアする.
        if (this.enableExtraCache == true && ProtocolManager.activeExtCache == false)
        {
            // When the server has the fast cache enabled but the local setting is off, the user is
            // asked to confirm a cache wipe; without uiroot, confirmPrefab or a CacheConfirm
            // component on the instance, both the prompt and the wipe are skipped.
            CacheConfirm cacheConfirm = null;
            if (this.uiroot != null && this.confirmPrefab != null)
            {
                GameObject go = GameObject.Instantiate<GameObject>(this.confirmPrefab);
                if (go != null)
                {
                    go.transform.parent = this.uiroot.transform;
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;
                    cacheConfirm = go.GetComponent<CacheConfirm>();
                    if (cacheConfirm != null)
                    {
                        cacheConfirm.Hide();
                    }
                    else
                    {
                        GameObject.DestroyImmediate(go);
                    }
                }
            }

            if (cacheConfirm != null)
            {
                // キャッシュの更新をお願いするメッセージ.
                MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
                cacheConfirm.Show(CacheConfirm.MODE.FORCEUPDATE);
                // Polls once per frame until the user answers; only YES leads to CleanCache, and
                // any other answer just closes the prompt.
                while (cacheConfirm.status == CacheConfirm.STATUS.STANDBY)
                {
                    yield return (0);
                }
                if (cacheConfirm.status == CacheConfirm.STATUS.YES)
                {
                    cacheConfirm.Show(CacheConfirm.MODE.PROGRESS);
                    // The waits keep the progress view on screen for 0.2 s before and 1 s after
                    // CleanCache.
                    yield return new WaitForSeconds(0.2f);

                    // キャッシュを強制的に削除する.
                    MonoSingleton<AssetBundleManager>.instance.CleanCache();
                    yield return new WaitForSeconds(1f);
                }

                cacheConfirm.Hide();
                GameObject.DestroyImmediate(cacheConfirm.gameObject);
            }
        }
        // From here on, the local setting, not the server flag, decides whether WWWEx uses the
        // extra cache.
        WWWEx.isUseExtraCache = ProtocolManager.activeExtCache;

        //マスタデータインストール
        yield return MonoSingleton<DataManager>.instance.InitDataManager();

        // Set only after the yield on InitDataManager resumes; ExecRequest then starts anything
        // left in _requestList.
        isLoggedIn = true;
        MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
        ExecRequest();
        yield break;
    }

    private void AddRequest( ProtocolService.ProtocolServiceBase service )
	{
		// The first service parked on an empty list also starts the auth/version/ request, which
		// bypasses both the list and the isVersionChecked test; later services just join the list,
		// so one version check serves the whole batch.
		if( _requestList.Count <= 0 ){
			ProtocolService.DefaultService _service	= new ProtocolService.DefaultService();
			_service.url 	= "auth/version/";
			_service.request.param.Add( "lang", ApplicationManager.language );
			_service.onRecieveResponse 	+= OnRecieveResponseCheckVersion;
			_service.isLoading = false;
			StartCoroutine( CoRequest( _service ) );
		}
		_requestList.Add( service );
	}

	/// <summary>
	/// バージョン確認の返答結果に対する処理
	/// </summary>
	/// <param name="service">Service.</param>
	private void OnRecieveResponseCheckVersion( ProtocolService.ProtocolServiceBase service )
	{
		object o;

		// A missing status counts as -1, so any reply without status 0 throws. The throw lands in
		// CoRequest's handler catch, which sets disableAllRequest and rethrows; isVersionChecked
		// stays false and the parked services stay in _requestList.
		int status = -1;
		if( service.responseObject.param.TryGetValue( "status", out o ) ){
			status = int.Parse( o.ToString() );
		}
		if( status != 0 ){
			throw new System.Exception( "バージョンエラー:"+status );
		}

		if( service.responseObject.param.TryGetValue( "domain", out o ) ){
			MonoSingleton<SystemSetting>.instance.ReplaceDomain( o.ToString() );
		}
		if( service.responseObject.param.TryGetValue( "imgdomain", out o ) ){
			MonoSingleton<SystemSetting>.instance.ReplaceImgDomain( o.ToString() );
		}
		if( service.responseObject.param.TryGetValue( "chaturl", out o ) ){
			MonoSingleton<SystemSetting>.instance.ReplaceChatUrl( o.ToString() );
		}
		// Each of these flags is true for any nonzero integer text; non-integer text makes
		// int.Parse throw.
		if( service.responseObject.param.TryGetValue( "isreview", out o ) ){
			MonoSingleton<SystemSetting>.instance.m_bReviewServer  = 0 != int.Parse( o.ToString() );
		}
		if( service.responseObject.param.TryGetValue( "showwebpay", out o ) ){
			MonoSingleton<SystemSetting>.instance.m_bShowWebpay  = 0 != int.Parse( o.ToString() );
		}
		if( service.responseObject.param.TryGetValue( "packshoplock", out o ) ){
			MonoSingleton<SystemSetting>.instance.m_bPackShopLock  = 0 != int.Parse( o.ToString() );
		}
		if( service.responseObject.param.TryGetValue( "hidefbbutton", out o ) ){
			MonoSingleton<SystemSetting>.instance.m_bHideFBButton  = 0 != int.Parse( o.ToString() );
		}
		
        if (service.responseObject.param.TryGetValue("asset", out o))
        {
            _assetRootUrl = CommonURL.Filter(o.ToString());
        }

		isVersionChecked = true;
		// Starts the services parked while the check was pending.
		ExecRequest();
	}

	private void ExecRequest()
	{
		// Each parked service gets its own CoRequest, which enqueues its token before its first
		// yield, so the services reach the server in list order.
		foreach( ProtocolService.ProtocolServiceBase service in _requestList )
		{
			StartCoroutine( CoRequest( service ) );
		}
		_requestList.Clear();
	}

	public void TutorialDoneRequest()
	{
		ProtocolService.DefaultService service  = new ProtocolService.DefaultService();
		service.url     = "tutorial/done";
		service.onRecieveResponse   += OnRecieveResponseTutorialDone;
		service.isLoading = false;
		Request( service );
	}

	private void OnRecieveResponseTutorialDone( ProtocolService.ProtocolServiceBase service )
	{
	}

	public static void RawRequest( ProtocolService.ProtocolServiceBase srv )
	{
		// The double negation uses UnityEngine.Object's bool conversion, so nothing runs when the
		// singleton is missing or destroyed; unlike Request, this skips the version check and
		// leaves isRawRequest unchanged.
		if ( !!MonoSingleton<ProtocolManager>.instance ) {
			MonoSingleton<ProtocolManager>.instance.StartCoroutine( MonoSingleton<ProtocolManager>.instance.CoRequest( srv ) );
		}
	}
	/// <summary>
	/// 通信要求
	/// </summary>
	/// <param name="service"></param>
	public static Coroutine Request( ProtocolService.ProtocolServiceBase service )
	{
		// Returns the running coroutine when the request starts at once; a parked request, or no
		// live manager, returns null.
		service.isRawRequest = false;

		if ( !!MonoSingleton<ProtocolManager>.instance ) {
			if( MonoSingleton<ProtocolManager>.instance.isVersionChecked ){
				return MonoSingleton<ProtocolManager>.instance.StartCoroutine( MonoSingleton<ProtocolManager>.instance.CoRequest( service ) );
			}
			else{
				MonoSingleton<ProtocolManager>.instance.AddRequest( service );
			}
		}
		return null;
	}

	/// <summary>
	/// 結果コードを取得.
	/// </summary>
	private ProtocolResultCode GetResultCode( Dictionary<string,object> response )
	{
		// ServerError is the fallback for a missing header, a missing status or an unlisted status
		// string: "100" maps to Maintenance and "42" to ServerError. A _syssetting_ block is
		// applied first, whatever the status. A header that is not a string-keyed dictionary
		// throws, and CoRequest reports that as FailedParseResponse.
		ProtocolResultCode resultCode = ProtocolResultCode.ServerError;

		if( response.TryGetValue( "_syssetting_", out var syssetting ) )
		{
			LoadSystemSetting( syssetting as Dictionary<string,object> );
		}

		//---------ヘッダからステータス参照---------//
		if( response.TryGetValue( "header", out object header ) ){
			// hash.
			Dictionary<string,object> responseHeader = header as Dictionary<string,object>;
			// status.
			if( responseHeader.TryGetValue( "status", out object rStatus ) ){
				string statusData = rStatus.ToString();
				switch( statusData ) {
					case "0":  resultCode = ProtocolResultCode.None;					break;
					case "1":  resultCode = ProtocolResultCode.ServerError;				break;
					case "2":  resultCode = ProtocolResultCode.SessionTimeout;			break; //自動ログインで接続する際にもセッション切れ扱いで処理しする
					case "3":  resultCode = ProtocolResultCode.InvalidVersion;			break;
					case "4":  resultCode = ProtocolResultCode.PlatformError;			break;
					case "5":  resultCode = ProtocolResultCode.AuthError;				break;
					case "6":  resultCode = ProtocolResultCode.InvalidDataVersion;		break; //自動ログインで接続する際にもマスター更新扱いで処理しする
					case "7":  resultCode = ProtocolResultCode.Busy;					break;
					case "8":  resultCode = ProtocolResultCode.Cancel;					break;
					case "9":  resultCode = ProtocolResultCode.Confirm;					break;
					case "100":  resultCode = ProtocolResultCode.Maintenance;			break;
					default: break;
				}
			}
		}

		return resultCode;
	}
	
    private void LoadSystemSetting( Dictionary<string,object> data )
    {
        object o;
        if(data.TryGetValue("andmkt", out o)) {
            MonoSingleton<SystemSetting>.instance.androidMarketUrl = o.ToString();
        }
        if (data.TryGetValue("iosmkt", out o)) {
            MonoSingleton<SystemSetting>.instance.iOSMarketUrl = o.ToString();
        }
        if (data.TryGetValue("andrev", out o)) {
            MonoSingleton<SystemSetting>.instance.androidReviewUrl = o.ToString();
        }
        if (data.TryGetValue("iosrev", out o)) {
            MonoSingleton<SystemSetting>.instance.iOSReviewUrl = o.ToString();
        }
        // wvoffsets is left,top,right,bottom separated by commas, such as "0,10,0,20"; fewer than
        // four parts leaves the offsets unchanged, and extra parts are ignored.
        if (data.TryGetValue("wvoffsets", out o)) {
            string data_work = o.ToString();
            string[] work = data_work.Split(',');
            if (4 <= work.Length) {
                MonoSingleton<SystemSetting>.instance.webViewOffsetLeft   = float.Parse(work[0]);
                MonoSingleton<SystemSetting>.instance.webViewOffsetTop    = float.Parse(work[1]);
                MonoSingleton<SystemSetting>.instance.webViewOffsetRight  = float.Parse(work[2]);
                MonoSingleton<SystemSetting>.instance.webViewOffsetBottom = float.Parse(work[3]);
            }
        }
        if (data.TryGetValue("enblsw", out o)) {
            MonoSingleton<CommonDebugWindow>.instance.enableStopWatch = (int.Parse(o.ToString()) == 1);
        }
        // Arms a one-shot flag: the next CoRequest that builds a header attaches the debug log as
        // _debug_ and then clears the flag.
        if (data.TryGetValue("nextflush", out o)) {
            this.flushDebugMessage = (int.Parse(o.ToString()) == 1);
        }
        if (data.TryGetValue("catchdataerr", out o)) {
            MonoSingleton<DataManager>.instance.enableCatchDataException = (int.Parse(o.ToString()) == 1);
        }
        if (data.TryGetValue("catchloaderr", out o)) {
            MonoSingleton<AssetBundleManager>.instance.enableCatchLoadError = (int.Parse(o.ToString()) == 1);
        }
        if (data.TryGetValue("usechatapi", out o)) {
            MonoSingleton<SystemSetting>.instance.isUseChatAPI = (int.Parse(o.ToString()) == 1);
        }
    }

	private bool IsResultOk( ProtocolResultCode code )
	{
		// Only None and StatusError lead to the success handler.
		bool isOk = false;
		switch( code ){
			case ProtocolResultCode.None:			// ok.
			case ProtocolResultCode.StatusError:	// ok.
				isOk = true;
				break;

			default:
				break;
		}
		return isOk;
	}

	/// <summary>
	/// Runs one request end to end: reachability check, wait in the shared FIFO, pack the body,
	/// post it, wait with a timeout, unpack the reply, call a handler and dequeue. Failures while
	/// packing, connecting, waiting or unpacking set resultCode and isAborted rather than throwing,
	/// so the later network steps are skipped but the handler stage is still reached.
	/// </summary>
	private IEnumerator CoRequest( ProtocolService.ProtocolServiceBase service )
	{
		WWW www					= null;
		// 通信処理を打ち切って終了処理へ進むか.
		bool isAborted			= false;

		//ロード画面
		if( service.isLoading ){
			MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0f );
		}

		//ネット通信出来るか
		//NGならエラー
		if(     Application.internetReachability == NetworkReachability.NotReachable
			){
			// With no network, the request never joins the FIFO: resultCode is set and the service
			// is stored in errorRequest, but no handler runs.
			service.resultCode = ProtocolResultCode.FailedCommunication;
			errorRequest.service = service;
			if( service.isLoading ){
				MonoSingleton<SceneManager>.instance.HideLoading( 0f, false );
			}
			yield break;
		}
		internetReachability = Application.internetReachability;

		object	taskKey = new object();
		Queue<object> waitQueue = _waitQueue;
		// taskKey marks this request's place in the FIFO, and the loop below waits until that key
		// is at the front.
		waitQueue.Enqueue( taskKey );

		while( waitQueue.Peek() != taskKey ){
			if( disableAllRequest ){
				isAborted = true;
				break;
			}
			yield return null;
			// A cancelled request is dropped only once it reaches the front, so the Dequeue in
			// OnFinishRequest removes its own key.
			if( service.isCancel && waitQueue.Peek() == taskKey ){
				OnFinishRequest( service, waitQueue );
				yield break;
			}
		}
		taskKey = null;

		// URL.
		string url = service.url;
		// Request parameter.
		ProtocolRequest request = service.requestObject;
		// Request Packed Binary.
		byte[]	request_msg = null;
		// Packer.
		MsgPack.ObjectPacker	packer = new MsgPack.ObjectPacker();

		if( !isAborted ){
			try {
				// Services that already carry _header_ keep it. The others all get the same
				// requestHeader dictionary, built on first use and afterwards refreshed only for
				// filelist and counter. The counter rises by one per request: the first sends "0",
				// the next "1".
				if( !request.param.ContainsKey( "_header_" ) ){
					if( requestHeader.Count == 0 ){
						if( version != null ){
							requestHeader.Add( "version", version );
						}
						requestHeader.Add( "platform", ApplicationManager.platform );
						requestHeader.Add( "filelist", MonoSingleton<AssetBundleManager>.instance.fileListVersion );
						requestHeader.Add( "counter", counter.ToString() );
					}
					else{
						requestHeader[ "filelist" ] = MonoSingleton<AssetBundleManager>.instance.fileListVersion;
						requestHeader[ "counter" ] = counter.ToString();
					}
					counter++;
					request.param.Add( "_header_", requestHeader );
				}
				if( flushDebugMessage ){
					request.param.Add( "_debug_", MonoSingleton<CommonDebugWindow>.instance.FlushLogText() );
					flushDebugMessage = false;
				}
				request_msg = packer.Pack( request.param );
			}
			catch( System.Exception e ){
				// A packing failure aborts the send, but the request still reaches the error
				// handler below.
				service.resultCode = ProtocolResultCode.FailedParseRequest;
				service.errorMessage = e.ToString();
				service.errorCode = ErrorCode.SERVER_FAILED_PARSE_REQUEST.ToText();
				isAborted = true;
			}
		}

		if( !isAborted ){
			// One frame passes before sending, so a cancel set meanwhile still stops the request.
			yield return null;
			if( service.isCancel ){
				OnFinishRequest( service, waitQueue );
				yield break;
			}

			Dictionary<string, string>	headers = new Dictionary<string, string>();
			headers[ "Content-Type"]	= "application/x-msgpack";

			// The domain is read at send time, so a domain replaced by the version reply applies
			// to every later request. With session id abc, "auth/login/" becomes domain +
			// "auth/login/?session=abc".
			url = MonoSingleton<SystemSetting>.instance.domain + url;
			if( string.IsNullOrEmpty( sessionid ) == false ){
				url = url + "?session="+sessionid;
			}

			try {
				www = new WWW( url, request_msg, headers );
			}
			catch( System.Exception e2 ){
				service.resultCode = ProtocolResultCode.FailedConnection;
				service.errorMessage = e2.ToString();
				service.errorCode = ErrorCode.SERVER_FAILED_CONNECTION.ToText();
				isAborted = true;
			}
		}

		if( !isAborted ){
			// The timeout is measured in real seconds, unaffected by Time.timeScale; the default
			// of 60 ends the wait about a minute after the post starts.
			float	endtime = Time.realtimeSinceStartup + requestTimeout;
			while( www.isDone == false ){
				if( disableAllRequest ){
					isAborted = true;
					break;
				}
				if( endtime < Time.realtimeSinceStartup ){
					service.resultCode = ProtocolResultCode.RequestTimeout;
					service.errorMessage = new System.TimeoutException().ToString();
					service.errorCode = ErrorCode.SERVER_REQUEST_TIMEOUT.ToText();
					isAborted = true;
					break;
				}
				yield return null;
				if( service.isCancel ){
					OnFinishRequest( service, waitQueue );
					yield break;
				}
			}
		}

		if( !isAborted ){
			//ネットワーク通信エラー
			if( www.error != null ){
				service.resultCode = ProtocolResultCode.FailedCommunication;
				string status;
				if( www.responseHeaders.TryGetValue( "STATUS", out status ) && 0 <= status.IndexOf( "302" ) ){
					service.resultCode = ProtocolResultCode.SessionTimeout;
					service.errorCode = ErrorCode.SERVER_SESSION_TIMEOUT.ToText();
				}
				service.errorMessage = www.error;
			}
			//Response
			else {
				// サーバからのパラメータ取得
				try{
					// The unpacked body replaces the response's param dictionary, and the result
					// code is read from its header.
					service.responseObject.param = (Dictionary<string, object>)packer.Unpack( service.responseObject.param.GetType(), www.bytes );
					service.resultCode = GetResultCode( service.responseObject.param );
				}
				catch( System.Exception e ){
					service.resultCode = ProtocolResultCode.FailedParseResponse;
					service.errorMessage = e.ToString();
					service.errorCode = ErrorCode.SERVER_FAILED_PARSE_RESPONSE.ToText();
				}
			}
		}

		if( www != null ){
			www.Dispose();
		}

		yield return null;
		// After one more frame, a cancelled request skips both handlers. While requests are
		// enabled, success calls onRecieveResponse. Any other result calls onRecieveResponseError,
		// and every result except RequestTimeout, Cancel and Confirm first sets disableAllRequest,
		// so later requests finish without handlers.
		if( !service.isCancel ){
			try{
				if( disableAllRequest == false ){
					if( IsResultOk( service.resultCode ) ){
						service.RecieveResponse();
					}
					else{
						if( ( service.resultCode != ProtocolResultCode.RequestTimeout ) &&
							( service.resultCode != ProtocolResultCode.Cancel ) &&
							( service.resultCode != ProtocolResultCode.Confirm ) ){
							disableAllRequest = true;
						}
						service.RecieveResponseError();
					}
				}
			}
			catch( System.Exception e ){
				// 例外発生時は終了メッセージを見せる
				disableAllRequest = true;
				// A handler exception disables all requests and still dequeues before it
				// propagates.
				OnFinishRequest( service, waitQueue );
				throw e;
			}
		}

		OnFinishRequest( service, waitQueue );
	}

	/// <summary>
	/// Stamps the next counter value into a service's existing header and advances the counter; a
	/// service without _header_, or without a counter entry, is left unchanged.
	/// </summary>
	public void IncRequestCounter( ProtocolService.ProtocolServiceBase service )
	{
		ProtocolRequest request = service.requestObject;
		if( request.param.ContainsKey( "_header_" ) ){
			Dictionary<string,string> header = request.param["_header_"] as Dictionary<string,string>;
			if( header.ContainsKey( "counter" ) ){
				header[ "counter" ] = counter.ToString();
				counter++;
			}
		}
	}

	/// <summary>
	/// 通信終了.
	/// </summary>
	private void OnFinishRequest( ProtocolService.ProtocolServiceBase service, Queue<object> waitQueue )
	{
		if( service.isLoading ){
			MonoSingleton<SceneManager>.instance.HideLoading( 0f, false );
		}
		// Removes the front key, which is the caller's own key when the caller is at the front; it
		// has to run once for each request that joined the queue, or the requests behind it keep
		// waiting.
		waitQueue.Dequeue();
	}

	/// <summary>
	/// 全ての通信を許可する.
	/// </summary>
	public void EnableAllRequest()
	{
		disableAllRequest = false;
	}

	/// <summary>
	/// 全ての通信が無効になっているか.
	/// </summary>
	/// <returns>true=無効. false=有効.</returns>
	public bool IsDisabled()
	{
		return disableAllRequest;
	}

	//----------------------------------------------------------------------
	// private メンバ変数.
	//----------------------------------------------------------------------
	private Queue<object>											_waitQueue;
	/// <summary>
	/// Services parked until the version check passes; ExecRequest empties it.
	/// </summary>
	private List<ProtocolService.ProtocolServiceBase>				_requestList;
	private UnityEngine.NetworkReachability internetReachability;

	/// <summary>
	/// Set from gsessionid in the login reply and appended to every later URL.
	/// </summary>
	private string sessionid;
    private string _assetRootUrl;
	public bool isLoggedIn;

	/// <summary>
	/// Holds the last service that failed the reachability check.
	/// </summary>
	private ErrorRequest			errorRequest = new ErrorRequest();
	/// <summary>
	/// Set by most failed results and by handler exceptions; cleared by EnableAllRequest and Reset.
	/// </summary>
	private bool					disableAllRequest = false;
	public bool isVersionChecked = false;
	public int reviewMode = 0;

	private string token = string.Empty;
	/// <summary>
	/// Sequence number sent in each request header; Reset does not clear it.
	/// </summary>
	private uint counter;
	private Dictionary<string, string>	requestHeader = new Dictionary<string, string>();

	/// <summary>
	/// Seconds CoRequest waits for a reply before reporting RequestTimeout.
	/// </summary>
	public int requestTimeout = 60;

	public Tutorial.PHASE tutorial;

    /// <summary>
    /// キャッシュ確認メッセージを表示する場合のUIルート
    /// </summary>
    public GameObject uiroot;
    /// <summary>
    /// キャッシュアップデートをお願いするメッセージのプレハブ
    /// </summary>
    public GameObject confirmPrefab;

    #region フラグ.
    /// <summary>
    /// 次回バッファ消去フラグ.
    /// </summary>
    private bool flushDebugMessage;
    /// <summary>
    /// 高速キャッシュ格納許可フラグ.
    /// </summary>
    private bool enableExtraCache;
    #endregion // フラグ.
}
