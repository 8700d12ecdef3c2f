/*
 * Shows the settings popup over lists owned by ConfigMenu, matching each toggle and volume bar to
 * an entry by parsing its GameObject name as the type number. Volume changes are written at once
 * and forwarded to onVolumeChange. Toggle changes update the sound list and fire onChange. Closing
 * copies every toggle into both lists before Close.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfigPopup : UIPopup {
	public delegate void VolumeChangeCallback(ConfigMenu.ConfigData d);
	[SerializeField]
	private UILabel noticeLabel;
	public VolumeChangeCallback onVolumeChange;

	private List<ConfigMenu.ConfigData> sound;
	private List<ConfigMenu.ConfigData> notify;

	[SerializeField]
	private List<UIToggle> soundToggles = new List<UIToggle>();
	[SerializeField]
	private List<UIToggle> notifyToggles = new List<UIToggle>();
	[SerializeField]
	private List<UIScrollBar> volumeBar = new List<UIScrollBar>();

	[SerializeField]
	private List<EventDelegate> onChange = new List<EventDelegate>();

	private bool enableSound;

	/// <summary>
	/// Marked obsolete as an error, so callers must use the overload that takes the lists.
	/// </summary>
	[System.Obsolete("cannot use this function.", true)]
	public override void Show(Callback callback) {
	}

	public virtual void Show(ref List<ConfigMenu.ConfigData> sound, ref List<ConfigMenu.ConfigData> notify, Callback callback) {
		// If either list is missing, the callback gets null and the popup is not shown.
		if (sound == null || notify == null) {
			if( callback != null ) { callback (null); }
			return;
		}

		this.sound = sound;
		this.notify = notify;

		// サウンドの設定が変更になったらば、現在の環境でサウンド動作がONとなっているか？
		enableSound = true;
		foreach (ConfigMenu.ConfigData d in sound) {
			if (d.type == (int)ConfigMenu.SOUNDTYPE.ENABLE) {
				enableSound = d.flg;
				break;
			}
		}

		foreach (UIToggle toggle in this.soundToggles) {
			// A name that is not an integer makes int.Parse throw; a type with no entry leaves the
			// toggle as it is.
			int type = int.Parse (toggle.name);
			foreach (ConfigMenu.ConfigData d in sound) {
				if (d.type == type) {
					toggle.value = d.flg;
					break;
				}
			}
		}

		foreach (UIScrollBar bar in this.volumeBar) {
			int type = int.Parse(bar.name);
			foreach (ConfigMenu.ConfigData d in sound) {
				if (d.type == type) {
					bar.value = Mathf.Clamp01(d.volume);
					break;
				}
			}
		}

		foreach (UIToggle toggle in this.notifyToggles) {
			int type = int.Parse (toggle.name);
			foreach (ConfigMenu.ConfigData d in notify) {
				if (d.type == type) {
					toggle.value = d.flg;
					break;
				}
			}
		}

		base.Show (callback);
	}

	public void OnVolumeChange(UIScrollBar bar) {
		int type = int.Parse (bar.name);
		foreach (ConfigMenu.ConfigData d in sound) {
			if (d.type == type) {
				d.volume = bar.value;
				if (onVolumeChange != null) {
					onVolumeChange(d);
				}
				break;
			}
		}
	}

	public void OnValueChange( UIToggle toggle ) {
		bool changed = false;

		// Only the sound list is searched, so a toggle with no sound entry changes nothing and
		// fires no event.
		int type = int.Parse (toggle.name);
		foreach (ConfigMenu.ConfigData d in sound) {
			if (d.type == type) {
				if (d.flg != toggle.value) {
					d.flg = toggle.value;
					changed = true;
					if (d.type == (int)ConfigMenu.SOUNDTYPE.ENABLE) {
						// The notice shows while the master switch differs from its value when the
						// popup opened.
						noticeLabel.gameObject.SetActive ( enableSound != d.flg );
					}
				}
				break;
			}
		}

		if (changed) {
			EventDelegate.Execute (onChange);
		}
	}

	public void OnPressClose() {
		// 設定をsound set.
		foreach (UIToggle toggle in soundToggles) {
			int type = int.Parse (toggle.name);
			foreach (ConfigMenu.ConfigData d in sound) {
				if (d.type == type) {
					d.flg = toggle.value;
					break;
				}
			}
		}

		// 設定をnotify set.
		foreach (UIToggle toggle in notifyToggles) {
			int type = int.Parse (toggle.name);
			foreach (ConfigMenu.ConfigData d in notify) {
				if (d.type == type) {
					d.flg = toggle.value;
					break;
				}
			}
		}

		Close (null);
	}
}
