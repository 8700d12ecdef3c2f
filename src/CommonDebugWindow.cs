/*
 * Debug overlay singleton with three tools. The stats window shows memory, GC and frame rate,
 * refreshed at most once per updateDuration while it is visible. The log window adds text lines to
 * one label and scrolls to the end. Named stopwatches, active only when enableStopWatch is set,
 * write elapsed milliseconds to that log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;

using Debug = UnityEngine.Debug;

public class CommonDebugWindow : MonoSingleton<CommonDebugWindow> {
	[SerializeField]
	private GameObject statsWindow;

	[SerializeField]
	private GameObject logWindow;

	[SerializeField]
	private UILabel debugmsg;

	[SerializeField]
	private UIScrollView view;

	[SerializeField]
	private UITable table;

	[SerializeField]
	private UISlider slider;

	[SerializeField]
	private GameObject showWhenDebugMode;

	[SerializeField]
	private UILabel stateLabel;

	/// <summary>
	/// Seconds between refreshes of the stats text.
	/// </summary>
	[SerializeField]
	private float updateDuration = 1f;

	[HideInInspector]
	public bool enableStopWatch;

	private Dictionary<string, Stopwatch> stopwatches = new Dictionary<string, Stopwatch>();

	private void Awake() {
		table.onReposition = OnReposition;
	}

	private void Start() {
		prevTime = Time.realtimeSinceStartup;
		frames = 0;
	}

#region ステータス関係

	private int frames;
	private float prevTime;

	private float lastCollect = 0;					// GCが実行された時間
	private float lastCollectNum = 0;				// GCが実行された回数(差分で実行を検知)
	private float delta = 0;						// GCが実行されたデルタ時間
	private float lastDeltaTime = 0;				// GCが実行された時のフレーム時間

	private int allocRate = 0;
	private int lastAllocMemory = 0;
	private int allocMem = 0;
	private int collectAlloc = 0;
	private int peakAlloc = 0;

    private void Update()
    {
		if (!statsWindow.activeSelf) {
			return;
		}

		// Frames are counted on every frame while the window is visible, and fps is frames /
		// delay: 60 frames over 1.0 s shows 60.0.
		frames++;
		float now = Time.realtimeSinceStartup;
		float delay = now - prevTime;
		if (delay < updateDuration) {
			return;
		}

		// A change in the generation 0 collection count since the last refresh means a GC ran. The
		// handler then records the time since the previous detected GC, the frame time, and the
		// memory reading from the previous refresh.
		var c = GC.CollectionCount(0);
		if (lastCollectNum != c) {
			// GCのタイミングでのデータを保持しておく
			lastCollectNum = c;
			delta = Time.realtimeSinceStartup - lastCollect;
			lastCollect = Time.realtimeSinceStartup;
			lastDeltaTime = Time.deltaTime;
			collectAlloc = allocMem;
		}
		// The false argument reads the heap size without forcing a collection.
		allocMem = (int)GC.GetTotalMemory(false);
		peakAlloc = allocMem > peakAlloc ? allocMem : peakAlloc;

		// アロケーションレートの算出
		int diff = allocMem - lastAllocMemory;
		lastAllocMemory = allocMem;
		if (diff >= 0)
		{
			allocRate = diff;
		}

		StringBuilder sb = new StringBuilder();
		// Byte counts are divided by 1,000,000, so "mb" here means decimal megabytes.
		sb.Append((allocMem / 1000000F).ToString("0"));
		sb.Append("mb\n");

		sb.Append((peakAlloc / 1000000F).ToString("0"));
		sb.Append("mb (last ");
		sb.Append((collectAlloc / 1000000F).ToString("0"));
		sb.Append(" mb)\n");

		sb.Append((allocRate / 1000000F).ToString("0.0"));
		sb.Append("mb\n");

		sb.Append(delta.ToString("0.00"));
		sb.Append("s\n");

		sb.Append(lastDeltaTime.ToString("0.000"));
		sb.Append("s\n");

		sb.Append((frames / delay).ToString("0.0"));
		sb.Append("fps");

		stateLabel.text = sb.ToString();

		// The refresh window and frame count restart only after text is written.
		prevTime = Time.realtimeSinceStartup;
		frames = 0;
	}
#endregion

	/// <summary>
	/// リポジション時のスクロールビューの移動範囲を更新する
	/// </summary>
	private void OnReposition()
	{
		view.UpdatePosition();
	}

	public void OnOpenStats()
	{
		statsWindow.gameObject.SetActive(!statsWindow.gameObject.activeSelf);
	}

	public void OnOpenLog()
	{
		logWindow.gameObject.SetActive(!logWindow.gameObject.activeSelf);
	}

	public void OnClear()
	{
		debugmsg.text = string.Empty;
		table.Reposition();
	}

	public void AddMessage(string msg)
	{
		if (debugmsg.text.Length > 0)
		{
			// A newline is inserted only between messages, never before the first.
			debugmsg.text += "\n" + msg;
		}
		else
		{
			debugmsg.text = msg;
		}

		// The slider is moved to its end so the newest line is in view.
		slider.value = 1f;
		table.Reposition();
	}

	/// <summary>
	/// 表示設定を反映する
	/// </summary>
	public void DebugModeSetting()
	{
		showWhenDebugMode.SetActive(MonoSingleton<ProtocolManager>.instance.debugMode);
	}

	public void StartSW(string swkey)
	{
		if (!enableStopWatch)
		{
			return;
		}

		// Starting a key that is already running discards the old stopwatch.
		if (stopwatches.ContainsKey(swkey))
		{
			stopwatches.Remove(swkey);
		}

		var sw = new Stopwatch();
		sw.Start();
		stopwatches.Add(swkey, sw);
	}

	public void EndSW(string swkey)
	{
		if (!enableStopWatch)
		{
			return;
		}

		if (stopwatches.ContainsKey(swkey))
		{
			var sw = stopwatches[swkey];
			sw.Stop();
			var ts = sw.Elapsed;
			Log(string.Format("SW \"{0}\": {1}ms", swkey, ts.TotalMilliseconds));
			stopwatches.Remove(swkey);
		}
		else
		{
			// Ending an unknown key, or any key when the stopwatch was never started, writes a
			// note instead of a time.
			AddMessage("not found stopwatch : " + swkey);
		}
	}

	public void Log(string msg)
	{
		AddMessage(msg);
	}

	public string FlushLogText()
	{
		// The text is returned before OnClear empties the label.
		string ret = debugmsg.text;
		OnClear();
		return ret;
	}
}
