using UnityEngine;

/// <summary>
/// One effect entry of EffectController: the prefab, its delay in 30 fps frames, its lifetime
/// (0 keeps it) and whether it is drawn on the front panel.
/// </summary>
[System.Serializable]
public class EffectData
{
	public GameObject _prefab;
	public int _delayFrames;
	public float _durationSeconds;
	public bool _isFront;
}
