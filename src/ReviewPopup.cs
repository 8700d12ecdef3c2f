/*
 * Asks the player to write a review, to visit Facebook, or to do both in turn. Show picks a STEP
 * from the two flags and sets the texts. A tap on "Review" or "Later" sends that status and a step
 * type to the server. The response can open the review or Facebook URL, and then either moves the
 * combined flow on to the Facebook step or hides the popup. Hiding also broadcasts
 * "InvitationCheck" to all scenes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ReviewPopup : MonoBehaviour
{
	private enum STEP
	{
		REVIEW_ONLY,		// レビューのみ
		REVIEW_THEN_FACEBOOK,// レビュー→フェイスブック
		FACEBOOK,			// フェースブックのみ
	};

	private enum STATUS
	{
		NONE,
		LATER,
		REVIEW,
	};

	[SerializeField]
	private UILabel m_Title;
	[SerializeField]
	private UILabel m_Context;
	[SerializeField]
	private UILabel m_Accept;
	[SerializeField]
	private UILabel m_After;

	private STEP m_Step;

	public void Show(bool a_bReview, bool a_bFacebook)
	{
		// ステップ決定
		if (a_bReview && !a_bFacebook)
		{
			m_Step = STEP.REVIEW_ONLY;
		}
		else if (a_bReview && a_bFacebook)
		{
			m_Step = STEP.REVIEW_THEN_FACEBOOK;
		}
		else
		{
			// Both flags false also end here, so the popup then asks for Facebook.
			m_Step = STEP.FACEBOOK;
		}

		if (m_Step == STEP.FACEBOOK)
		{
			m_Title.text = Localization.Get("MYPG_FACEBOOK_REQ_1");
			m_Context.text = Localization.Get("MYPG_FACEBOOK_REQ_2");
			m_Accept.text = Localization.Get("MYPG_FACEBOOK");
			m_After.text = Localization.Get("MYPG_FACEBOOK_AFTER");
		}
		else
		{
			m_Title.text = Localization.Get("MYPG_REVIEW_REQ_1");
			m_Context.text = Localization.Get("MYPG_REVIEW_REQ_2");
			m_Accept.text = Localization.Get("MYPG_REVIEW");
			m_After.text = Localization.Get("MYPG_DO_AFTER");
		}

		// 表示する
		this.gameObject.SetActive(true);
	}


	public void Hide()
	{
		// 消す
		this.gameObject.SetActive(false);

		MonoSingleton<SceneManager>.instance.SendMessageAll("InvitationCheck", "dummyparam");

	}

	public void OnTapButton(GameObject obj)
	{
		// Buttons are told apart by GameObject name; any other name sends nothing.
		switch (obj.name)
		{
			case "Review":
				UpdateStatus(STATUS.REVIEW);
				break;
	
			case "Later":
				UpdateStatus(STATUS.LATER);
				break;
		}
	}

	private void UpdateStatus(STATUS status)
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "home/review/";

		// レビューステータスの送信
		service.request.param.Add("status", (int)status);
		// Type is 1 on the Facebook step and 0 otherwise, so a combined flow sends 0 on its first
		// tap and 1 on its second.
		service.request.param.Add("type", ((m_Step == STEP.FACEBOOK) ? 1 : 0));

		// コールバック設定
		service.onRecieveResponse += OnReceiveResponse;

		service.isLoading = false;

		// プロトコル開始
		ProtocolManager.Request(service);

		// ローディング開始
		MonoSingleton<SceneManager>.instance.ShowLoading();
	}

	private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;

		MonoSingleton<SceneManager>.instance.HideLoading();

		object obj;

		// ステータスチェック
		STATUS status = STATUS.NONE;
		// The server's returned status decides what opens; a missing key means NONE, and no URL is
		// opened.
		if (param.TryGetValue("status", out obj))
		{
			status = (STATUS)(int.Parse(obj.ToString()));
		}

		switch (status)
		{
			case STATUS.REVIEW:
				OpenReview();
				break;

			default:
				break;
		}

		// フェイスブックへ
		if (m_Step == STEP.REVIEW_THEN_FACEBOOK)
		{
			// A combined flow stays open after the review answer, whatever it was, and switches to
			// the Facebook texts for a second tap.
			m_Title.text = Localization.Get("MYPG_FACEBOOK_REQ_1");
			m_Context.text = Localization.Get("MYPG_FACEBOOK_REQ_2");
			m_Accept.text = Localization.Get("MYPG_FACEBOOK");
			m_After.text = Localization.Get("MYPG_FACEBOOK_AFTER");
			m_Step = STEP.FACEBOOK;
		}
		else
		{
			// Hiding also triggers the InvitationCheck broadcast.
			Hide();
		}
	}

	private void OpenReview()
	{
		// The step is checked before it advances, so the first answer in a combined flow opens the
		// review URL and the second opens Facebook.
		if (m_Step == STEP.FACEBOOK)
		{
			Application.OpenURL(MonoSingleton<SystemSetting>.instance.facebookUrl);
		}
		else
		{
			Application.OpenURL(MonoSingleton<SystemSetting>.instance.androidReviewUrl);
		}
	}
}
