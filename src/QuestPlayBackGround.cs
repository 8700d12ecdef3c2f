using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quest field scrolling behind the party. It runs a leg of Distance at a steady speed,
/// reporting the fraction done (onUpdate) so the stops can be met, and onFinished(true) at its
/// end. Its layers scroll at their own rates. A tap on it is passed on through onClick.
/// </summary>
public class QuestPlayBackGround : MonoBehaviour
{
	public delegate void OnClickCallback();
	public delegate void OnUpdateCallback(float progress);
	public delegate void OnFinishedCallback(bool end);

	/// <summary>
	/// One scrolling layer; speedRate 0.5 moves it half as fast as the ground.
	/// </summary>
	[System.Serializable]
	public class Layer
	{
		public Transform transform;
		public float speedRate = 1f;

		public void ResetPosition()
		{
			Vector3 pos = transform.localPosition;
			transform.localPosition = new Vector3(0f, pos.y, pos.z);
		}

		public void Scroll(float position)
		{
			Vector3 pos = transform.localPosition;
			transform.localPosition = new Vector3(-position * speedRate, pos.y, pos.z);
		}
	}

	[SerializeField] private GameObject groundParent;
	[SerializeField] private float speed = 200f;                 // 1秒に進む距離
	[SerializeField] private float defaultDistance = 2000f;      // evrange が無い時の距離

	public List<Layer> layers = new List<Layer>();

	[HideInInspector] public OnClickCallback onClick;
	[HideInInspector] public OnUpdateCallback onUpdate;
	[HideInInspector] public OnFinishedCallback onFinished;

	/// <summary>
	/// Length of the current leg.
	/// </summary>
	public float Distance { get; private set; }

	/// <summary>
	/// How far the current leg has been run, 0 to Distance.
	/// </summary>
	public float CurrentPosition { get; private set; }

	/// <summary>
	/// Where on the field the current leg began.
	/// </summary>
	public float positionOffset { get; private set; }

	private bool playing;

	/// <summary>
	/// Ground 1 is the bundle "quest/ground/ground-001".
	/// </summary>
	public void AddAsset(AssetBundleLoader loader, int groundId)
	{
		loader.Add(GroundAssetName(groundId));
	}

	public void Init(AssetBundleLoader loader, QuestData.Play playData)
	{
		GameObject prefab = loader.LoadObject(GroundAssetName(playData.groundId), "ground.prefab") as GameObject;
		if (prefab != null)
		{
			NGUITools.AddChild(groundParent, prefab);
		}
		for (int i = 0; i < layers.Count && i < playData.layerInfos.Count; i++)
		{
			layers[i].speedRate = playData.layerInfos[i].speedRate;
		}
		UpdateDistantance(playData);
		CurrentPosition = 0f;
		positionOffset = 0f;
		playing = false;
	}

	/// <summary>
	/// The leg is as long as the range the stops were laid out on.
	/// </summary>
	public void UpdateDistantance(QuestData.Play playData)
	{
		Distance = playData.eventRange > 0f ? playData.eventRange : defaultDistance;
	}

	/// <summary>
	/// After a break the next leg starts where the last one ended.
	/// </summary>
	public void TuneOffsetAfterResultBreak()
	{
		positionOffset += CurrentPosition;
		CurrentPosition = 0f;
	}

	public void PlayAnimation()
	{
		playing = true;
	}

	public void Suspend()
	{
		playing = false;
	}

	public void Resume()
	{
		playing = true;
	}

	void Update()
	{
		if (!playing || Distance <= 0f)
		{
			return;
		}
		CurrentPosition = Mathf.Min(CurrentPosition + speed * Time.deltaTime, Distance);
		foreach (Layer layer in layers)
		{
			layer.Scroll(positionOffset + CurrentPosition);
		}
		if (onUpdate != null)
		{
			onUpdate(CurrentPosition / Distance);
		}
		if (CurrentPosition >= Distance)
		{
			playing = false;
			if (onFinished != null)
			{
				onFinished(true);
			}
		}
	}

	void OnClick()
	{
		if (onClick != null)
		{
			onClick();
		}
	}

	private static string GroundAssetName(int groundId)
	{
		return string.Format("quest/ground/ground-{0:000}", groundId);
	}
}
