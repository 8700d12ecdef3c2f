/*
 * Runs the top bar, which shows the player's name, level, title, currencies, experience, a clock
 * and a recovering quest-point gauge. The player setter copies a snapshot and stores rectime, the
 * moment the points are full again. Once a second, Update works out the current points and the
 * countdown from that moment. UpdateColor swaps the gauge's look only when the full or not-full
 * state changes.
 */
using System;
using UnityEngine;

public class Header : MonoBehaviour
{
	/// <summary>
	/// Colour of the points number while the gauge is full.
	/// </summary>
	private static Color colorFull = new Color32(byte.MaxValue, 195, 0, byte.MaxValue);

	public UIPlayAnimation _anim;

	public UILabel _name;

	public UILabel _level;

	public UILabel _coin;

	public UILabel _gran;

	public UILabel _title;

	public UISlider _questp;

	public UILabel _remain;

	public UISprite _exp;

	public UILabel _questpBase;

	public UILabel _questpVal;

	public UILabel _time;

	public UISprite _cover;

	public UISprite _plusBtn;

	public UISprite _questpBarSprite;

	public GameObject _multiAlert;

	private bool isShow;

	private bool isSet;

	/// <summary>
	/// Last full state that UpdateColor applied. It lets UpdateColor skip work when nothing has
	/// changed.
	/// </summary>
	private bool lastUpdateIsFull;

	/// <summary>
	/// Time gathered since the last once-a-second refresh in Update.
	/// </summary>
	private float timeElapsed;

	private DateTime rectime = DateTime.Now;

	/// <summary>
	/// Seconds needed to recover one quest point.
	/// </summary>
	public int qpt_rec_sec = 60;

	public PlayerData player
	{
		set
		{
			// isSet lets Show keep the tutorial cover hidden once data has arrived.
			isSet = true;
			if (_cover.gameObject.activeSelf)
			{
				_cover.gameObject.SetActive(false);
			}
			_level.text = value.level.ToString();
			// Thousands separators are added, so 1234567 shows as "1,234,567".
			_coin.text = string.Format("{0:#,0}", value.coin);
			_gran.text = string.Format("{0:#,0}", value.gran);
			_name.text = MonoSingleton<DataManager>.instance.GetUserName();
			_title.text = TitleData.GetTitle(value.title1, value.title2).name;
			// An expmax of 0 or less would mean dividing by zero, so the bar is shown full.
			if (0 < value.expmax)
			{
				_exp.fillAmount = (float)value.exp / (float)value.expmax;
			}
			else
			{
				_exp.fillAmount = 1f;
			}
			_questpBase.text = "/" + value.qptmax;
			_questpVal.text = value.qpt.ToString();
			_time.text = CurrentTime();
			// A rectime of 0 means nothing is recovering, so full recovery is taken as now.
			if (0 != value.rectime)
			{
				rectime = UnixTime.FromUnixTime(value.rectime);
			}
			else
			{
				rectime = DateTime.Now;
			}
			// Forced so that the gauge colour is set even when the full state matches the last one
			// stored.
			UpdateColor(true);
		}
	}

	public bool multiAlert
	{
		set
		{
			_multiAlert.SetActive(value);
		}
	}

	public void OnPressMultiAlert()
	{
		MultiBattle.MultiBattlePopup.ShowInvite(null);
	}

	public void Show(bool anim)
	{
		if (!isShow)
		{
			isShow = true;
			// During the tutorial, the cover hides the bar until player data has been set.
			if (MonoSingleton<ProtocolManager>.instance.isTutorial)
			{
				_cover.gameObject.SetActive(!isSet);
			}
			base.gameObject.SetActive(true);
			_anim.transform.localPosition = Vector3.zero;
			if (anim)
			{
				_anim.Play(true);
			}
			else
			{
				_anim.GetComponent<UIPanel>().enabled = true;
			}
		}
	}

	public void Hide(bool anim)
	{
		if (isShow)
		{
			isShow = false;
			if (anim)
			{
				_anim.Play(false);
			}
			else
			{
				base.gameObject.SetActive(false);
			}
		}
	}

	private void Update()
	{
		timeElapsed += Time.deltaTime;
		// The block below runs about once a second, not every frame.
		if (!(timeElapsed < 1f))
		{
			timeElapsed = 0f;
			string currentTime = CurrentTime();
			if (_time.text != currentTime)
			{
				_time.text = currentTime;
			}
			// While rectime is still ahead, points are recovering. With r seconds left, the gauge
			// is (qptmax - r/qpt_rec_sec)/qptmax and the number is qptmax minus r/qpt_rec_sec
			// rounded up. For example, with qptmax 10, qpt_rec_sec 60 and r 125: 125/60 gives 2
			// remainder 5, so the number is 10-2-1 = 7 and the gauge is about 0.79.
			if (rectime > DateTime.Now)
			{
				string healTimeLabel = Localization.Get("HEALTIME");
				TimeSpan timeSpan = rectime - DateTime.Now;
				if (0 < (int)timeSpan.TotalSeconds)
				{
					_remain.text = string.Format("{0} {1:00}:{2:00}:{3:00}", healTimeLabel, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
					int qptmax = MonoSingleton<DataManager>.instance.playerData.qptmax;
					_questp.value = (float)(qptmax - timeSpan.TotalSeconds / qpt_rec_sec) / (float)qptmax;
					_questpVal.text = (qptmax - (int)timeSpan.TotalSeconds / qpt_rec_sec - ((int)timeSpan.TotalSeconds % qpt_rec_sec != 0 ? 1 : 0)).ToString();
				}
				else
				{
					_questpVal.text = MonoSingleton<DataManager>.instance.playerData.qptmax.ToString();
					_questp.value = 1f;
					_remain.text = string.Empty;
				}
				// The bar sprite is hidden while the shown value is below 1 and comes back once it
				// is 1 or more.
				if (int.Parse(_questpVal.text) < 1 && _questpBarSprite.gameObject.activeSelf)
				{
					_questpBarSprite.gameObject.SetActive(false);
				}
				else if (int.Parse(_questpVal.text) > 0 && !_questpBarSprite.gameObject.activeSelf)
				{
					_questpBarSprite.gameObject.SetActive(true);
				}
				UpdateColor();
			}
			else if (MonoSingleton<DataManager>.instance.playerData != null && !MonoSingleton<ProtocolManager>.instance.isTutorial)
			{
				int qptmax = MonoSingleton<DataManager>.instance.playerData.qptmax;
				int qpt = MonoSingleton<DataManager>.instance.playerData.qpt;
				_questpVal.text = ((qpt <= qptmax) ? qptmax : qpt).ToString();
				_questp.value = 1f;
				_remain.text = string.Empty;
				UpdateColor();
			}
		}
	}

	private void UpdateColor(bool force = false)
	{
		bool isFull = 1f <= _questp.value;
		if (isFull != lastUpdateIsFull || force)
		{
			if (isFull)
			{
				_questpBarSprite.spriteName = "header_frame_gauge_meter_yell";
				_questpVal.color = colorFull;
			}
			else
			{
				_questpBarSprite.spriteName = "header_frame_gauge_meter_blue";
				_questpVal.color = Color.white;
			}
			lastUpdateIsFull = isFull;
		}
	}

	/// <summary>
	/// TimeOfDay prints as hours:minutes:seconds with a fraction, and only the first two parts are
	/// kept, for example "09:05".
	/// </summary>
	public string CurrentTime()
	{
		string[] parts = DateTime.Now.TimeOfDay.ToString().Split(':');
		return parts[0] + ":" + parts[1];
	}

	public void OnTapPlusBtn()
	{
		// Stops the shop from opening again when the charge scene is already showing.
		if (MonoSingleton<SceneManager>.instance.CurrentSceneId != SceneId.ShopCharge)
		{
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.GotoShop();
		}
	}
}
