/*
 * Shows one guild event banner row and turns server event data into actions. Data parses a
 * dictionary entry and queues the event's large banner bundle on the loader as it goes. Init then
 * shows either that bundle texture or an image from imgUrl, and sets the event and ranking buttons
 * from evAct and rankAct. The tap handlers only pass the stored Data to whichever callback the
 * owner assigned, and ChangeEventScene maps evAct to a scene change. Data must be built, and the
 * loader loaded, before Init reads the bundle.
 */
using System.Collections;
using System.Collections.Generic;
using Commons;
using UnityEngine;

public class GuildEventItem : MonoBehaviour
{
	public class Data
	{
		/// <summary>
		/// Serves both as an action (evAct) and as a button state: DISABLE shows a greyed button,
		/// NONE hides it, and any other value shows it enabled. Values are read as ints, so evact
		/// "101" becomes SHARE_EVENT.
		/// </summary>
		public enum EVENTACTION
		{
			DISABLE = -1,
			NONE,
			EVENT_QUEST,
			BATTLE_TOP,
			COLOSSEUM,
			DIRECT_SCENEID = 100,
			SHARE_EVENT,
			ENABLE = 999
		}

		public string eventId;

		public string imgUrl;

		public string imgTapUrl;

		public EVENTACTION evAct;

		/// <summary>
		/// rankAct defaults to ENABLE, so a missing "rankact" still shows an enabled ranking
		/// button. A missing "evact" leaves evAct at NONE (0), which hides the event button.
		/// </summary>
		public EVENTACTION rankAct = EVENTACTION.ENABLE;

		public List<string> subIds = new List<string>();

		public bool hideBorder;

		public Data(AssetBundleLoader loader, IDictionary<string, object> data)
		{
			object value;
			if (data.TryGetValue("evid", out value))
			{
				eventId = value.ToString();
				// The id is parsed as an int here and again in Init, so evid must be numeric.
				loader.Add(AssetBundleNameUtility.GetEventLargeBanner(int.Parse(eventId)));
			}
			if (data.TryGetValue("imgurl", out value))
			{
				imgUrl = value.ToString();
			}
			if (data.TryGetValue("imgtapurl", out value))
			{
				imgTapUrl = value.ToString();
			}
			if (data.TryGetValue("evact", out value))
			{
				evAct = (EVENTACTION)int.Parse(value.ToString());
			}
			if (data.TryGetValue("rankact", out value))
			{
				rankAct = (EVENTACTION)int.Parse(value.ToString());
			}
			// Without "subids" the list stays empty; when present, the value is read as an object
			// array.
			if (!data.TryGetValue("subids", out value))
			{
				return;
			}
			object[] array = value as object[];
			foreach (object obj in array)
			{
				subIds.Add(obj.ToString());
			}
		}

		public void ChangeEventScene()
		{
			if (evAct == EVENTACTION.EVENT_QUEST)
			{
				EventQuestBootParam eventQuestBootParam = new EventQuestBootParam();
				eventQuestBootParam.isSpecialQuest = false;
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.EventQuestSelect, eventQuestBootParam);
			}
			else if (evAct == EVENTACTION.BATTLE_TOP)
			{
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleTop, null);
			}
			else if (evAct == EVENTACTION.COLOSSEUM)
			{
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Colosseum, null);
			}
			else if (evAct == EVENTACTION.DIRECT_SCENEID)
			{
				// Only the first sub id is used, read as a numeric SceneId. An empty list or empty
				// string does nothing, as do NONE, DISABLE and ENABLE.
				if (0 < subIds.Count && !string.IsNullOrEmpty(subIds[0]))
				{
					MonoSingleton<SceneManager>.instance.ChangeScene((SceneId)int.Parse(subIds[0]), null);
				}
			}
			else if (evAct == EVENTACTION.SHARE_EVENT)
			{
				MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.ShareEvent, null);
			}
		}
	}

	public delegate void OnTapCallback(Data data);

	public OnTapCallback onTapBanner;

	public OnTapCallback onTapRanking;

	public OnTapCallback onTapEvent;

	[SerializeField]
	private UITexture bannerTexture;

	[SerializeField]
	private LongTap bannerTap;

	[SerializeField]
	private LongTap rankingBtn;

	[SerializeField]
	private LongTap eventBtn;

	[SerializeField]
	private GameObject bottomLine;

	private string imageUrl;

	private Data _data;

	public void Init(AssetBundleLoader loader, ImageLoader imageLoader, Data data)
	{
		_data = data;
		// Cleared first so a reused row does not keep the previous banner while the URL image
		// loads or when neither source applies.
		bannerTexture.mainTexture = null;
		if (!string.IsNullOrEmpty(data.imgUrl))
		{
			imageLoader.LoadTexture(bannerTexture, data.imgUrl, true);
		}
		else if (loader != null)
		{
			bannerTexture.mainTexture = loader.LoadObject(AssetBundleNameUtility.GetEventLargeBanner(int.Parse(data.eventId)), data.eventId) as Texture2D;
			bannerTexture.MakePixelPerfect();
		}
		// The banner is tappable only when a tap URL exists.
		bannerTap.GetComponent<BoxCollider>().enabled = !string.IsNullOrEmpty(data.imgTapUrl);
		if (data.evAct == Data.EVENTACTION.NONE)
		{
			eventBtn.gameObject.SetActive(false);
		}
		else if (data.evAct == Data.EVENTACTION.DISABLE)
		{
			eventBtn.gameObject.SetActive(true);
			eventBtn.isEnabled = false;
		}
		else
		{
			eventBtn.gameObject.SetActive(true);
			eventBtn.isEnabled = true;
		}
		if (data.rankAct == Data.EVENTACTION.NONE)
		{
			rankingBtn.gameObject.SetActive(false);
		}
		else if (data.rankAct == Data.EVENTACTION.DISABLE)
		{
			rankingBtn.gameObject.SetActive(true);
			rankingBtn.isEnabled = false;
		}
		else
		{
			rankingBtn.gameObject.SetActive(true);
			rankingBtn.isEnabled = true;
		}
		bottomLine.SetActive(!data.hideBorder);
	}

	public void OnTapBanner()
	{
		if (onTapBanner != null)
		{
			onTapBanner(_data);
		}
	}

	public void OnTapRanking()
	{
		if (onTapRanking != null)
		{
			onTapRanking(_data);
		}
	}

	public void OnTapEvent()
	{
		if (onTapEvent != null)
		{
			onTapEvent(_data);
		}
	}
}
