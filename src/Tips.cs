using UnityEngine;

/// <summary>
/// Help pages screen (SceneId.Tips): the pages of one content, each a picture with an optional
/// button (see TipsContent).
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
}
