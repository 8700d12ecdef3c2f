using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A profile's title: the text telling how it is acquired, shown only when the data tables may
/// be read.
/// </summary>
public class CommonTitle : MonoBehaviour
{
	[SerializeField] Text acquireArea = null;

	public void Init(bool isGetData, int no, string acquireText)
	{
		acquireArea.text = isGetData ? acquireText : string.Empty;
	}
}
