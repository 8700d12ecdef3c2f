/*
 * Cycles a list of messages through one label inside a clipped panel, wrapping back to the first.
 * SetMessages replaces the list and calls UpdateMessage, which shows the next message and
 * schedules its own next call. When the text scrolls, that call comes from the position tween's
 * finish callback; when the text stays still, it comes from a timed Invoke. Init must have run
 * before UpdateMessage, since both paths use the cached panel and tween.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaBillbord : MonoBehaviour
{
	public class BillbordInfo
	{
		public string message = string.Empty;
		public SceneId sceneId = SceneId.MyPage;
		public float duration = 0;

		public BillbordInfo(){}

		public BillbordInfo(string message, float duration)
		{
			this.message = message;
			this.duration = duration;
		}
		
		public BillbordInfo(string message, float duration, SceneId sceneId)
		{
			this.message = message;
			this.duration = duration;
			this.sceneId = sceneId;
		}

		/// <summary>
		/// Missing keys keep the defaults above, and a null dictionary keeps them all. An
		/// unparsable scene falls back to MyPage, but an unparsable duration throws.
		/// </summary>
		public BillbordInfo(IDictionary<string, object> data)
		{
			if (data == null)
				return;
			object obj;
			if (data.TryGetValue("info", out obj))
				message = obj.ToString();
			if (data.TryGetValue("scene", out obj))
			{
				try{ sceneId = (SceneId)(int.Parse(obj.ToString())); }
				catch(System.Exception){ sceneId = SceneId.MyPage; }
			}
			if (data.TryGetValue("duration", out obj))
				duration = float.Parse(obj.ToString());
		}
	}
	[SerializeField] UILabel	msgLabel;
	[SerializeField] float		duration		= 5f;
	[SerializeField] bool		forceScroll		= false;
	
	List<BillbordInfo> messages = new List<BillbordInfo>();

	TweenPosition tween;
	int msgIndex;
	UIPanel panel;
	void Awake()
	{
		Init();
	}

	/// <summary>
	/// Init runs first because this may be called before Awake. Only the clip width changes; the
	/// centre and height are kept.
	/// </summary>
	public void SetWidth(float width)
	{
		Init();
		Vector4 v = panel.baseClipRegion;
		panel.baseClipRegion = new Vector4(v.x, v.y, width, v.w);
	}

	void Init()
	{
		if (panel == null)
		{
			panel = this.GetComponent<UIPanel>();
			tween = msgLabel.gameObject.GetComponent<TweenPosition>();
			if (tween == null)
			{
				tween = msgLabel.gameObject.AddComponent<TweenPosition>();
			}
		}
	}
	

	public void SetMessages(List<string> msg)
	{
		Init();

		messages = new List<BillbordInfo>();
		
		foreach(var m in msg)
		{
			messages.Add(new BillbordInfo(m, 0));
		}
		
		msgIndex = 0;
		UpdateMessage();
	}
	
	
	public void SetMessages(List<BillbordInfo> msg)
	{
		Init();
		
		// The caller's list is kept by reference, not copied, so later changes to it show up in
		// the rotation.
		messages = msg;
		
		msgIndex = 0;
		
		UpdateMessage();
	}
	
	void UpdateMessage()
	{
		
		// Drops a pending timed call so a new message list does not start a second advance chain.
		CancelInvoke("OnTweenFinished");
		float xsize = panel.width;
		

		if (messages.Count > 0)
		{
			msgLabel.gameObject.SetActive(true);
			
			if (duration < 1f)
			{
				duration = 1f;
			}
			
			if (msgIndex >= messages.Count)
				msgIndex = 0;
			
			var msg = messages[msgIndex];
			
			msgLabel.text = msg.message;
			
			// Example: a panel width of 400 and a label width of 600 give a tween from x=500 to
			// x=-500. The text enters fully off the right edge and leaves fully off the left.
			if (msgLabel.width > xsize || forceScroll)
			{
				tween.from = new Vector3( xsize * 0.5f + msgLabel.width / 2,0,0);
				tween.to = new Vector3( - (xsize * 0.5f + msgLabel.width / 2),0,0);
				tween.duration = msg.duration != 0 ? msg.duration : duration;
				EventDelegate.Set(tween.onFinished, OnTweenFinished);

				tween.ResetToBeginning();
				tween.PlayForward();
			}
			else
			{
				// Short text stays centred and waits for the component duration; the message's own
				// duration is not used on this path.
				tween.value = Vector3.zero;
				Invoke("OnTweenFinished", duration);
			}
			msgIndex++;

		}
		else
		{
			msgLabel.gameObject.SetActive(false);
		}
	}
	
	void OnTweenFinished()
	{
		UpdateMessage();
	}
}
