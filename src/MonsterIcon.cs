using UnityEngine;

/// <summary>
/// A monster's icon in its attribute frame. Tapping it hands the monster to onClick.
/// </summary>
public class MonsterIcon : MonoBehaviour
{
	[SerializeField] private UISprite icon;
	[SerializeField] private UISprite frame;

	[HideInInspector]
	public System.Action<QuestData.Monster> onClick;

	private QuestData.Monster data;
	private bool isTapable = true;

	/// <summary>
	/// Shows a quest's monster; taps report it.
	/// </summary>
	public void Init(MonsterIconAsset asset, QuestData.Monster data)
	{
		this.data = data;
		Init(asset, data.mid, data.attr, true);
	}

	/// <summary>
	/// Shows monster mid in the frame of attribute attr.
	/// </summary>
	public void Init(MonsterIconAsset asset, long mid, int attr, bool isTapable)
	{
		this.isTapable = isTapable;
		icon.atlas = asset.LoadAtlas(mid);
		icon.spriteName = asset.GetSpriteName(mid);
		frame.spriteName = CommonAtlasSprite.MonsterIconFrameSpriteName(attr);
	}

	void OnClick()
	{
		if (isTapable && onClick != null && data != null)
		{
			onClick(data);
		}
	}
}
