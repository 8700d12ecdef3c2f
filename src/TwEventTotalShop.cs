/*
 * Extends the general reward entry with a milestone progress bar. Markers are spread along the bar
 * in proportion to each record's share of the last record, and markers already reached play their
 * colour tween.
 */
using UnityEngine;
using System.Collections.Generic;

public class TwEventTotalShop : TwEventGeneralReward
{
	[SerializeField] private GameObject m_RecordPrefab;
	[SerializeField] private GameObject m_RecordAnchor;
	[SerializeField] private UIProgressBar m_Progress;
	[SerializeField] private UILabel m_CountDesc;
	[SerializeField] private UILabel m_CountNum;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// The bar width is read from the prefab's x position before the loop, because the last
	/// iteration reparents and moves the prefab itself. With records [10, 20, 50], a current value
	/// of 30 and a width of 200, markers sit at 40, 80 and 200, the bar is at 0.6 and the count
	/// reads "x30". A current value of 70 is clamped to 50, which fills the bar.
	/// </summary>
	public void setProgress(int a_CurrRecord,List<int> a_Records){
		float parent_w = m_RecordPrefab.transform.localPosition.x;
		if (a_Records.Count < 1)
			return;
		float max = a_Records [a_Records.Count-1];
		a_CurrRecord = System.Math.Min (a_CurrRecord, (int)max);
		for (int i=0; i<a_Records.Count; i++) {
			GameObject go = newRecordIcon(a_Records.Count-1 == i,a_Records[i],a_CurrRecord >= a_Records[i]);
			go.transform.parent = m_RecordAnchor.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = new Vector3(parent_w*a_Records[i]/max,0,0);
		}

		m_CountNum.text = "x" + a_CurrRecord.ToString ();
		m_Progress.value = a_CurrRecord/max;
	}

	public void setEventRecord(int a_Value){

	}

	/// <summary>
	/// The last marker reuses m_RecordPrefab and the others are clones. Its TweenColor runs only
	/// when the record is reached.
	/// </summary>
	private GameObject newRecordIcon(bool a_bLast,int a_Record,bool a_bActivate){
		GameObject go = a_bLast ? m_RecordPrefab : (GameObject)Instantiate(m_RecordPrefab);
		UILabel label = go.GetComponentInChildren<UILabel> ();
		label.text = a_Record.ToString ();
		go.GetComponent<TweenColor> ().enabled = a_bActivate;
		return go;
	}
}
