/*
 * Runs the weekly bonus scene: it parses the start parameter into WeeklyBonusData and hands it to
 * a slot revolver, and when the revolver calls back it removes the scene and tells all scenes
 * about the close. ResultData holds the bonus item, an optional delay and an optional sound effect
 * ID. DummyData builds a dictionary with the same keys the parser reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeeklyBonus : MonoBehaviour
{
	// ==============================
	[SerializeField] private WeeklyBonusRevolver revolver;

	// ==============================
	void Awake()
	{
		// The revolver starts hidden.
		this.revolver.gameObject.SetActive(false);
	}

	/// <summary>
	/// シーン生成時メソッド
	/// </summary>
	/// <param name="param"></param>
	void OnStartScene(object param)
	{
		// If the parameter is not a string-to-object dictionary, the scene still closes itself
		// through the delayed OnSlotFinished call below, so it cannot get stuck.
		var dict = param as Dictionary<string, object>;
		if(dict != null)
		{
			this.revolver.Show(OnSlotFinished, new WeeklyBonusData(dict));
		}
		else
		{
			// なにかエラー...
			base.Invoke("OnSlotFinished", 0.1f);
		}
	}

	/// <summary>
	/// スロットの最終停止後呼び出されるメソッド
	/// </summary>
	public void OnSlotFinished()
	{
		// The scene is removed first, and then every scene receives OnCloseWeeklyBonus with a null
		// argument.
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.WeeklyBonus);
		MonoSingleton<SceneManager>.instance.SendMessageAll("OnCloseWeeklyBonus", null);
	}

	/// <summary>
	/// ダミーデータ
	/// </summary>
	public static Dictionary<string, object> DummyData()
	{
		var data = new Dictionary<string, object>();

		var slots = new List<object>();
		slots.Add("犬も歩けば棒に当たる");
		slots.Add("論より証拠");
		slots.Add("花より団子");
		slots.Add("灯台下暗し");
		slots.Add("老いては子に従い");

		var temp = new Dictionary<string, object>();
		var bonus = new Dictionary<string, object>();
		// category is an int here, while mid and num are strings.
		bonus.Add("category", 1);
		bonus.Add("mid", "200651");
		bonus.Add("num", "999");
		bonus.Add("name", "ログボアイテム");
		temp.Add("bonus", bonus);
		// With no "delay" key, the parsed delayTime stays 0.
		temp.Add("seid", "18");

		data.Add("index", "0");
		data.Add("slots", slots.ToArray());
		data.Add("result", temp);
		data.Add("banner_url", "static/banner/colosseum_event_1_6.png");
		
		return data;
	}

	// ==============================
	public class WeeklyBonusData
	{
		public int index = 0;
		public List<string> slots = new List<string>();
		public ResultData result = new ResultData(null);
		public string banner_url = string.Empty;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="data"></param>
		public WeeklyBonusData(IDictionary<string, object> data)
		{
			// Each key is optional and missing ones keep the field defaults. A null dictionary
			// keeps every default.
			if(data == null) return;

			object output;
			if(data.TryGetValue("index", out output))
			{
				// The value goes through ToString, so both "0" and a boxed int parse. Text that is
				// not a number throws FormatException.
				this.index = int.Parse(output.ToString());
			}
			if(data.TryGetValue("slots", out output))
			{
				// The value must be an object[], as DummyData supplies. Any other type casts to
				// null and the foreach throws.
				foreach(var slot in (output as object[]))
				{
					this.slots.Add(slot.ToString());
				}
			}
			if(data.TryGetValue("result", out output))
			{
				this.result = new ResultData(output as IDictionary<string, object>);
			}
			if(data.TryGetValue("banner_url", out output))
			{
				this.banner_url = output.ToString();
			}
		}
	}
	
	// ==============================
	public class ResultData
	{
		public BonusData.Item bonus = new BonusData.Item();
		public float delayTime = 0f;
		public string seid = null;
		/// <summary>
		/// The constructor never sets tex, so it stays null unless it is assigned elsewhere.
		/// WeeklyBonusResult.Show shows it as it is.
		/// </summary>
		public Texture2D tex = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="data"></param>
		public ResultData(IDictionary<string, object> data)
		{
			// As in WeeklyBonusData, a null dictionary or a missing key keeps the default.
			if(data == null) return;

			object output;
			if(data.TryGetValue("bonus", out output))
			{
				this.bonus = new BonusData.Item(null, output as IDictionary<string, object>);
			}
			if(data.TryGetValue("delay", out output))
			{
				this.delayTime = float.Parse(output.ToString());
			}
			if(data.TryGetValue("seid", out output))
			{
				this.seid = output.ToString();
			}
		}
	}
}
