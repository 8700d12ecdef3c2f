// Stand-in for NGUI's UILocalize (NGUI, outside code): only the members the game's scripts call.
// When it starts or is enabled again, its label shows Localization.Get(key) (the label's text is the key when none is set).
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	bool mStarted = false;

	void OnEnable() { if (mStarted) OnLocalize(); }
	void Start() { mStarted = true; OnLocalize(); }

	void OnLocalize()
	{
		var label = GetComponent<UILabel>();
		if (string.IsNullOrEmpty(key) && label != null) key = label.text;
		if (!string.IsNullOrEmpty(key) && label != null) label.text = Localization.Get(key);
	}
}
