using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Help pages screen (SceneId.Tips): the pages of one content, each a picture with an optional
/// button (see TipsContent). A content's bundle ("tips/" and the content's name in lower case)
/// holds its pictures and its page list (pages.json: a PageData per page, its fields by name).
/// </summary>
public class Tips : MonoBehaviour
{
	public enum CONTENT
	{
		NONE,
		PROTECT,
		MULTIBATTLE,
		NOAWAKE_ALERT,
		ROOKIE_RANKING,
		LINKFIELD,
		TOURNAMENT,
		SHINOU,
	}

	public enum BTNTYPE
	{
		NONE,
		NOAWAKE_ALERT,
	}

	public class DescData
	{
	}

	public class BootParam
	{
		public CONTENT content;
		public DescData desc;
		public bool isFirst;

		public BootParam(CONTENT content, DescData desc = null, bool isFirst = false)
		{
			this.content = content;
			this.desc = desc;
			this.isFirst = isFirst;
		}
	}

	/// <summary>One page: its picture index and its button.</summary>
	public class PageData
	{
		public int index;
		public string btnName;
		public BTNTYPE btnType;
		public float btnX;
		public float btnY;
	}

	[SerializeField]
	private AssetBundleLoader loader;
	[SerializeField]
	private GameObject contentPrefab;
	[SerializeField]
	private GameObject prevButton;
	[SerializeField]
	private GameObject nextButton;
	[SerializeField]
	private UILabel pageLabel;

	private string asset;
	private List<TipsContent> pages = new List<TipsContent>();
	private int current;

	public void OnStartScene(object param)
	{
		BootParam bootParam = param as BootParam;
		this.asset = "tips/" + bootParam.content.ToString().ToLower();
		this.loader.Add(this.asset);
		EventDelegate.Set(this.loader.onLoad, this.OnLoadAsset);
		this.loader.Load();
	}

	public void OnLoadAsset()
	{
		TextAsset text = this.loader.LoadObject(this.asset, "pages.json") as TextAsset;
		foreach (object one in Spine.Json.Deserialize(new StringReader(text.text)) as List<object>)
		{
			IDictionary<string, object> page = one as IDictionary<string, object>;
			PageData data = new PageData();
			object value;
			if (page.TryGetValue("index", out value)) data.index = Convert.ToInt32(value);
			if (page.TryGetValue("btnName", out value)) data.btnName = value.ToString();
			if (page.TryGetValue("btnType", out value)) data.btnType = (BTNTYPE)Enum.Parse(typeof(BTNTYPE), value.ToString());
			if (page.TryGetValue("btnX", out value)) data.btnX = Convert.ToSingle(value);
			if (page.TryGetValue("btnY", out value)) data.btnY = Convert.ToSingle(value);
			TipsContent content = NGUITools.AddChild(this.gameObject, this.contentPrefab).GetComponent<TipsContent>();
			content.Init(this.loader, this.asset, data);
			content.onTap = this.OnTapButton;
			this.pages.Add(content);
		}
		this.ShowPage(0);
	}

	private void ShowPage(int index)
	{
		this.current = index;
		for (int i = 0; i < this.pages.Count; i++)
		{
			this.pages[i].gameObject.SetActive(i == index);
		}
		this.prevButton.SetActive(index > 0);
		this.nextButton.SetActive(index < this.pages.Count - 1);
		this.pageLabel.text = string.Format("{0}/{1}", index + 1, this.pages.Count);
	}

	public void OnClickPrev()
	{
		this.ShowPage(this.current - 1);
	}

	public void OnClickNext()
	{
		this.ShowPage(this.current + 1);
	}

	/// <summary>A page's button (the only kind, NOAWAKE_ALERT, acknowledges the alert): closes.</summary>
	private void OnTapButton(PageData data)
	{
		this.OnClickClose();
	}

	public void OnClickClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Tips);
	}
}
