/*
 * Shows a confirmation popup for one guild action picked by the data's ctrlType (1 to 4), sends
 * the matching request when the player confirms, and reports the outcome in an embedded message
 * dialog. Show stores the guild data and user ID that OnClickOk, OnClickCancel and OnClickBookmark
 * read later, so Show must run first. Each click builds a DefaultService, registers a response
 * handler and shows the connecting loader. Each handler hides the loader, parses the status
 * fields, wires the dialog's OK button, fills caption and text through the Set...Dialog helpers
 * and activates the dialog. The ctrlFlag field carries the flag sent in a request over to the
 * handler that words its result.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PopupGuildConfirm : UIPopup {
	/// <summary>
	/// Filled by Show from the profile data; its Name is prefixed to the approval and rejection
	/// texts in SetApprovalDialog.
	/// </summary>
	[SerializeField]Guild.GuildMemberUserInfo userInfo;
	[SerializeField]UILabel favHp;
	[SerializeField]UILabel favAtk;
	[SerializeField]UILabel favDef;
	[SerializeField]UILabel favSpd;
	[SerializeField]UISprite spriteBookmark;
	[SerializeField]UILabel labelMsg;
	[SerializeField]UISprite btnOk;	
	[SerializeField]UISprite btnCancel;	
	[SerializeField]PopupMessageDialog msgDialog;

	CharacterProfile parent;
	UIPopup.Callback callback;
	string userID;
	/// <summary>
	/// Guild data from the last Show: ctrlType picks the request in OnClickOk and the message
	/// helper in OnReceiveOk, and bookMark decides the flag OnClickBookmark sends.
	/// </summary>
	CharacterProfileData.Guild gData;
	/// <summary>
	/// Value sent as ctrl_flg in the latest request; handlers read it once the reply arrives, so on
	/// success a value above zero gives the join, approve or add text and zero gives the cancel,
	/// reject or remove text. Case 3 does not set it.
	/// </summary>
	int ctrlFlag;

		
	/// <summary>
	/// For a ctrlType outside 1 to 4 this returns before filling the stats or calling the base
	/// Show, so the popup does not open.
	/// </summary>
	public void Show(CharacterProfile _parent, UIPopup.Callback _callback, 
		CharacterIconAsset asset, CharacterProfileData.Guild data, CharacterProfileData.User user, CharacterProfileData.Char fav, int friend) 
	{	
		gData = data;
		userID = user.userID;
		parent = _parent;
		callback = _callback;
		// Each response handler adds one more OK delegate, so earlier ones are cleared here;
		// otherwise a single OK tap would run handlers left from previous results.
		msgDialog.onOkBtn.Clear();

		switch(data.ctrlType){
		case 1: // 加入申請
			labelMsg.text = Localization.Get("GLD_SOLICITATION");
			btnOk.GetComponentInChildren<UILabel>().text = Localization.Get("CMN_YES");
			btnCancel.GetComponentInChildren<UILabel>().text = Localization.Get("CMN_NO");
			break;
		case 2: // 加入受付
			labelMsg.text = Localization.Get("GLD_RECEIVE_APPLY_SUBSCRIPTION");
			btnOk.GetComponentInChildren<UILabel>().text = Localization.Get("CMN_APPROVAL");
			btnCancel.GetComponentInChildren<UILabel>().text = Localization.Get("CMN_REJECTION");
			break;
		case 3: // 「分隊解散」ダイアログ
			labelMsg.text = Localization.Get("GLD_DROP_CONFIRM");
			btnOk.GetComponentInChildren<UILabel>().text = Localization.Get("CMN_YES");
			btnCancel.GetComponentInChildren<UILabel>().text = Localization.Get("CMN_NO");
			break;
		case 4: // 「申請取消」ダイアログ
			labelMsg.text = Localization.Get("GLD_CANCEL_SCOUT_CONFIRM");
			btnOk.GetComponentInChildren<UILabel>().text = Localization.Get("CMN_YES");
			btnCancel.GetComponentInChildren<UILabel>().text = Localization.Get("CMN_NO");
			break;
		default:
			return;
		}

		// お気に入ボタン
		if(data.bookMark == 0){
			spriteBookmark.GetComponentInChildren<UILabel>().text = Localization.Get("GLD_ADD_FAVORITE");
		}else{
			spriteBookmark.GetComponentInChildren<UILabel>().text = Localization.Get("GLD_REMOVE_FAVORITE");
		}
		userInfo.Init(asset, user, fav, friend);
		favHp.text = data.profHP.ToString();
		favAtk.text = data.profAtk.ToString();
		favDef.text = data.profDef.ToString();
		favSpd.text = data.profSpd.ToString();

		// お気に入りボタンは加入申請のみ有効
		if(data.ctrlType == 1){
			spriteBookmark.gameObject.SetActive(true);
		}else{
			spriteBookmark.gameObject.SetActive(false);
		}
		// Hands the stored callback to the base UIPopup.Show overload, which actually opens the
		// popup.
		Show(callback);
	}

	// はい・許可・取消
	public void OnClickOk()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();

		// The URL starts empty, and a ctrlType outside 1 to 4 returns before any request is sent.
		service.url = string.Empty;

		// Cases 1 and 4 use the same endpoint and differ only in ctrl_flg (1 versus 0). Case 3
		// sends only uid, so ctrlFlag keeps its previous value.
		switch(gData.ctrlType){
		case 1: // 加入申請
			ctrlFlag = 1;
			service.url = "guild/invite/";
			service.request.param.Add("uid", userID);
			service.request.param.Add("ctrl_flg", ctrlFlag.ToString());
			break;
		case 2: // 加入受付
			ctrlFlag = 1;
			service.url = "guild/approval/";
			service.request.param.Add("uid", userID);
			service.request.param.Add("ctrl_flg", ctrlFlag.ToString());
			break;
		case 3: // 分隊解散
			service.url = "guild/deletemember/";
			service.request.param.Add("uid", userID);
			break;
		case 4: // 申請取消
			ctrlFlag = 0;
			service.url = "guild/invite/";
			service.request.param.Add("uid", userID);
			service.request.param.Add("ctrl_flg", ctrlFlag.ToString());
			break;
		default:
			return;
		}

		// Every outcome goes to OnReceiveOk. The loader shown here is hidden at the top of that
		// handler.
		service.onRecieveResponse += OnReceiveOk;
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	// バックマーク
	public void OnClickBookmark()
	{
		// Toggles the stored state: bookMark 0 sends 1 (add) and bookMark 1 sends 0 (remove). The
		// value is also kept so that OnReceiveBookmark can pick the added or removed text.
		ctrlFlag = 1 - gData.bookMark;

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		
		service.url = "guild/bookmark/";
		service.request.param.Add("uid", userID);
		service.request.param.Add("ctrl_flg", ctrlFlag.ToString());

		service.onRecieveResponse += OnReceiveBookmark;
		service.isLoading = false;
		ProtocolManager.Request(service);
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	// 閉じる・拒否
	public void OnClickCancel()
	{
		// Only the approval case (2) turns Cancel into a server call; every other case just closes
		// the popup.
		if(gData.ctrlType != 2){
			Hide(null);
		}else{
			// 拒否なら
			ctrlFlag = 0; 
			// Same endpoint as approval in OnClickOk but with ctrl_flg 0, so OnReceiveOk shows the
			// rejection text for a successful reply.
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();	
			service.url = "guild/approval/";
			service.request.param.Add("uid", userID);
			service.request.param.Add("ctrl_flg", ctrlFlag.ToString());
			service.onRecieveResponse += OnReceiveOk;
			service.isLoading = false;
			ProtocolManager.Request(service);
			SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}
	}


	// OKメッセージ
	public void OnReceiveOk(ProtocolService.ProtocolServiceBase service)
	{
		// status defaults to 0 when absent, so a reply without it takes the success path.
		// Int32.Parse throws if a present value is not an integer string.
		SceneManager.instance.HideLoading();
		var data = service.responseObject.param;
		object val;
		EventDelegate ed;
		int status = 0;

		if (data.TryGetValue("status", out val)) {
			status = System.Int32.Parse(val.ToString());
		}

		// subStatus stays -1 when none of the keys is present, and every helper maps -1 to the
		// generic error key. The first key found, in the order invstatus, appstatus, permstatus,
		// wins.
		int subStatus = -1;
		if (data.TryGetValue("invstatus", out val)) {
			subStatus = System.Int32.Parse(val.ToString());
		}else if (data.TryGetValue("appstatus", out val)) {
			subStatus = System.Int32.Parse(val.ToString());
		}else if (data.TryGetValue("permstatus", out val)) {
			subStatus = System.Int32.Parse(val.ToString());
		}

		// A nonzero status wires OK to leave for the guild entry scene, and none of the message
		// helpers runs.
		if(status != 0){ // ステータスエラー
			ed = new EventDelegate(this, "OnClickDialogOkToEntry");
			msgDialog.onOkBtn.Add(ed);
		}else{
			ed = new EventDelegate(this, "OnClickDialogOk");
			msgDialog.onOkBtn.Add(ed);		

			// lockStatus stays null without a guildlock entry, and the helpers then skip their
			// lock branch.
			GuildData.LockStatus lockStatus = null;

			if (data.TryGetValue("guildlock", out val)) {
				lockStatus = new GuildData.LockStatus(val as IDictionary<string, object>); 
			}

			// Cases 1 and 4 share SetInviteDialog, which tells joining from cancelling by
			// ctrlFlag.
			switch(gData.ctrlType){
			case 1:{ // 加入申請
					SetInviteDialog(subStatus, lockStatus);
				}
				break;
			case 2:{ // 加入受付
					SetApprovalDialog(subStatus, lockStatus);
				}
				break;
			case 3:{ // 分隊解散
					SetDeleteMemberDialog(subStatus, lockStatus);
				}
				break;
			case 4:{ // 申請取消
					SetInviteDialog(subStatus, lockStatus);
				}
				break;
			}
		}
		// The dialog is activated only after its texts and OK delegate are set, for both the error
		// and the success path.
		msgDialog.gameObject.SetActive(true);
	}

	// お気に入に追加
	public void OnReceiveBookmark(ProtocolService.ProtocolServiceBase service)
	{
		// Parses the reply with the same rules as OnReceiveOk; favStatus stays -1 when absent and
		// then falls to the generic error text.
		SceneManager.instance.HideLoading();
		var data = service.responseObject.param;
		object val;
		EventDelegate ed;
		int status = 0;
		if (data.TryGetValue("status", out val)) {
			status = System.Int32.Parse(val.ToString());
		}
		int favStatus = -1;
		if (data.TryGetValue("favstatus", out val)) {
			favStatus = System.Int32.Parse(val.ToString());
		}
		
		if(status != 0){ // ステータスエラー
			ed = new EventDelegate(this, "OnClickDialogOkToEntry");
			msgDialog.onOkBtn.Add(ed);
		}else{
			ed = new EventDelegate(this, "OnClickDialogOk");
			msgDialog.onOkBtn.Add(ed);
			
			switch(favStatus){
			case 0:{ // 成功
					// ctrlFlag still holds the flag OnClickBookmark sent, so 1 shows the added
					// text and 0 shows the removed text.
					if(ctrlFlag >0 ){	// 追加
						msgDialog.Init(Localization.Get("GLD_FAVORITE"),
							Localization.Get("GLD_ADDED_FAVORITE")
						);
					}else{
						msgDialog.Init(Localization.Get("GLD_FAVORITE"),
							Localization.Get("GLD_REMOVED_FAVORITE")
						);
					}
				}
				break;
			case 1:{
					msgDialog.Init(Localization.Get("GLD_FAVORITE"),
						Localization.Get("GLD_UNAUTHORIZED")
					);
				}
				break;
			case 2:{
					msgDialog.Init(Localization.Get("GLD_FAVORITE"),
						Localization.Get("GLD_BELONG_ALREADY")
					);
				}
				break;
			case 3:{
					msgDialog.Init(Localization.Get("GLD_FAVORITE"),
						Localization.Get("GLD_BELONG_ALREADY_OTHER")
					);
				}
				break;
			case 4:{
					msgDialog.Init(Localization.Get("GLD_FAVORITE"),
						Localization.Get("GLD_ADDED_FAVORITE_ALREADY")
					);
				}
				break;
			case 5:{
				msgDialog.Init(Localization.Get("GLD_FAVORITE"),
					Localization.Get("GLD_ADD_FAVORITE_MAX")
				);
				}
				break;
			case 6:{
				msgDialog.Init(Localization.Get("GLD_FAVORITE"),
					Localization.Get("GLD_USER_NOT_FOUND")
				);
				}
				break;
			default:{
					msgDialog.Init(Localization.Get("GLD_FAVORITE"),
						Localization.Get("GLD_ERROR")
					);
				}
				break;
			}
		}
		msgDialog.gameObject.SetActive(true);
	}


	// 加入へのメッセージ
	public void SetInviteDialog(int status, GuildData.LockStatus lockStatus)
	{
		// ロック表示
		if(lockStatus!=null && lockStatus.locked){
			// A lock overrides the status code, and the message text comes from the reply as is.
			msgDialog.Init(Localization.Get("GLD_INVITE"),
				lockStatus.message
			);
		}else{
			// Codes 0 to 8 each have their own text; any other code, including the -1 default,
			// shows the generic error key.
			switch(status){
			case 0:{ // 成功
					if(ctrlFlag > 0){	// 加入メッセージ
						msgDialog.Init(Localization.Get("GLD_INVITE"),
							Localization.Get("GLD_INVITED")
						);
					}else{	// 取消メッセージ
						msgDialog.Init(Localization.Get("GLD_INVITE"),
							Localization.Get("GLD_CANCELED_SCOUT")
						);
					}
				}
				break;
				
			case 1:{
				msgDialog.Init(Localization.Get("GLD_INVITE"),
					Localization.Get("GLD_UNAUTHORIZED")
				);
				}
				break;
			case 2:{
					msgDialog.Init(Localization.Get("GLD_INVITE"),
						Localization.Get("GLD_INVITE_ALREADY")
					);
				}
				break;
			case 3:{
					msgDialog.Init(Localization.Get("GLD_INVITE"),
						Localization.Get("GLD_APPLY_ALREADY")
					);
				}
				break;
			case 4:{
					msgDialog.Init(Localization.Get("GLD_INVITE"),
						Localization.Get("GLD_BELONG_ALREADY")
					);
				}
				break;
			case 5:{
					msgDialog.Init(Localization.Get("GLD_INVITE"),
						Localization.Get("GLD_BELONG_ALREADY_OTHER")
					);
				}
				break;
			case 6:{
				msgDialog.Init(Localization.Get("GLD_INVITE"),
					Localization.Get("GLD_CANT_INVITE_MEMBER_MAX")
				);
				}
				break;
			case 7:{
					msgDialog.Init(Localization.Get("GLD_INVITE"),
						Localization.Get("GLD_CANT_INVITE_MAX")
					);
				}
				break;
			case 8:{
					msgDialog.Init(Localization.Get("GLD_INVITE"),
						Localization.Get("GLD_USER_NOT_FOUND")
					);
				}
				break;
			default:{
					msgDialog.Init(Localization.Get("GLD_INVITE"),
						Localization.Get("GLD_ERROR")
					);
				}
				break;
			}
		}
	}

	// 受付へのメッセージ
	public void SetApprovalDialog(int status, GuildData.LockStatus lockStatus)
	{
		// ロック
		if(lockStatus!=null && lockStatus.locked){
			msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"),
				lockStatus.message
			);
		}else{
			// Codes 0 to 6 each have their own text; others, including -1, show the generic error
			// key.
			switch(status){
			case 0:{ // 成功
					if(ctrlFlag > 0){	// 承認メッセージ
						// ctrlFlag is 1 when this reply follows OnClickOk and 0 when it follows
						// OnClickCancel.
						msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"),
							userInfo.Name + Localization.Get("GLD_MEMBER_JOINED")
						);
					}else{				// 拒否メッセージ
						msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"),
							userInfo.Name + Localization.Get("GLD_MEMBER_DENY")
						);
					}
				}
				break;
			case 1:{
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"),
						Localization.Get("GLD_UNAUTHORIZED")
					);
				}
				break;
				
			case 2:{
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"),
						Localization.Get("GLD_APPLY_CANCELD")
					);
				}
				break;
			case 3:{
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"),
						Localization.Get("GLD_BELONG_ALREADY")
					);
				}
				break;
			case 4:{
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"),
						Localization.Get("GLD_BELONG_ALREADY_OTHER")
					);
				}
				break;
			case 5:{
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"),
						Localization.Get("GLD_CANT_APPROVAL_MEMBER_MAX")
					);
				}
				break;
			case 6:{
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"),
						Localization.Get("GLD_USER_NOT_FOUND")
					);
				}
				break;
			default:{
					msgDialog.Init(Localization.Get("GLD_MEMBER_APPROVAL"),
						Localization.Get("GLD_ERROR")
					);
				}
				break;
			}
		}
	}

	// 削除へのメッセージ
	public void SetDeleteMemberDialog(int status, GuildData.LockStatus lockStatus)
	{
		// ロック
		if(lockStatus!= null && lockStatus.locked){
			msgDialog.Init(Localization.Get("GLD_MEMBER_DROP"),
				lockStatus.message
			);
		}else{
			// Only codes 0 to 2 have their own texts. This request sends no ctrl_flg, so ctrlFlag
			// is not read here.
			switch(status){
			case 0:{ // 成功
					msgDialog.Init(Localization.Get("GLD_MEMBER_DROP"),
						Localization.Get("GLD_DROPPED")
					);
				}
				break;
			case 1:{
					msgDialog.Init(Localization.Get("GLD_MEMBER_DROP"),
						Localization.Get("GLD_UNAUTHORIZED")
					);
				}
				break;
				
			case 2:{
					msgDialog.Init(Localization.Get("GLD_MEMBER_DROP"),
						Localization.Get("GLD_NOT_GUILD_MEMBER2")
					);
				}
				break;
			default:{
					msgDialog.Init(Localization.Get("GLD_MEMBER_DROP"),
						Localization.Get("GLD_ERROR")
					);
				}
				break;
			}
		}
	}

	// ダイアログにOK
	public void OnClickDialogOk()
	{
		// Hides the dialog first, then closes the popup and passes the OK button to Hide.
		msgDialog.gameObject.SetActive(false);
		Hide(btnOk.gameObject);
	}

	// ダイアログから分隊トップへ
	public void OnClickDialogOkToEntry()
	{
		// Changes to the guild entry scene without hiding the dialog or the popup itself.
		SceneManager.instance.ChangeScene(SceneId.GuildEntry);
	}

	public void OnClickClose()
	{
		Hide(null);
	}

}
