/*
 * Runs the tutorial nickname entry. OnClickDone checks the input locally. An empty name plays a
 * warning tween, while an NG word or a name over 8 characters raises an alert. A valid name is
 * posted to the server, and the loader is shown until the reply arrives. On an "ok" reply,
 * OnRecieveResponse stores the returned name, runs onDone and sends an analytics event; any other
 * reply raises the NG word alert. The isWarn flag blocks Done clicks while the warning is up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialNickname : MonoBehaviour
{
	// シーン引数
	public class BootParam
	{
		public DoneCallback onDone;
	}

	[SerializeField]
	private GameObject main;
	[SerializeField]
	private UIInputEx nickname;
	[SerializeField]
	private TweenAlpha warning;
	[SerializeField]
	private UILabel warnLabel;

	private	TutorialNickname.BootParam		bootParam;
	private	bool							isWarn;

	private void OnStartScene(object param)
	{
		// Can end up null; OnRecieveResponse checks it before calling onDone.
		bootParam = param as TutorialNickname.BootParam;
	}

	public void OnClickDone()
	{
		// While the empty-name warning is active, clicks are ignored.
		if(!isWarn)
		{
			if(!string.IsNullOrEmpty(nickname.value))
			{
				// The NG word check runs before the length check, so a long name with an NG word
				// reports the NG word.
				if(MonoSingleton<DataManager>.instance.FindNGWord(nickname.value))
				{
					Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
				}
				else if(nickname.value.Length > 8)
				{
					// Length counts UTF-16 units: 8 characters pass, 9 are rejected.
					Alert.cautionDesc = Localization.Get("CMN_USERNAME_WITHIN");
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
				}
				else
				{
					SaveNickname(nickname.value);
				}
			}
			else
			{
				isWarn = true;
				warnLabel.text = Localization.Get("TTRL_NOT_INPUT_NAME");
				warning.gameObject.SetActive(true);
				warning.ResetToBeginning();
				warning.PlayForward();
			}
		}
	}

	public void OnFinishTween()
	{
		// With isWarn set, this schedules the hide after 0.5 s; once it is cleared, the warning
		// object is deactivated instead.
		if(isWarn == true)
		{
			// Invoke looks the method up by name, so renaming OnHideWarn breaks this without a
			// compile error.
			this.Invoke("OnHideWarn", 0.5f);
		}
		else
		{
			warning.gameObject.SetActive(false);
		}
	}

	public void OnHideWarn()
	{
		warning.PlayReverse();
		// isWarn is cleared as the reverse starts, so Done is accepted again before the warning
		// fully fades.
		isWarn = false;
	}

	private void SaveNickname(string name)
	{
		ProtocolService.DefaultService	service = new ProtocolService.DefaultService();

		service.url		= "tutorial/username/";
		service.request.param.Add("name", name);
		service.onRecieveResponse	+= OnRecieveResponse;
		service.isLoading			= false;
		ProtocolManager.Request(service);
		
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnRecieveResponse(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object>	param = service.responseObject.param;

		string	status = string.Empty;
		// If the response carries no name, the current user name is kept.
		string	name = MonoSingleton<DataManager>.instance.userName;

		object	value;
		if(param.TryGetValue("status", out value))	status = value.ToString();
		if(param.TryGetValue("name",   out value))	name   = value.ToString();

		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);

		// Only an exact "ok" succeeds; a missing status stays empty and falls to the alert.
		if(status.Equals("ok"))
		{
			MonoSingleton<DataManager>.instance.userName	= name;

			if(bootParam != null && bootParam.onDone != null)
			{
				bootParam.onDone();
			}

			AppsFlyerEvent.SendGeneralEvent("af_nickname");
		}
		else
		{
			Alert.cautionDesc = Localization.Get("CMN_CANT_SET_NG_WORD");
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
		}
	}

	/*=========================================================================*/
	/* TYPE : DELEGATE
	/*=========================================================================*/
	public delegate void DoneCallback();
}
