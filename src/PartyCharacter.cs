/*
 * Displays one party member as an animated character through creator, and tracks a press that
 * expires after duration seconds. Assigning data points creator at that character's asset. Init
 * then loads the asset, builds it with its draw order taken from index, and starts a looping idle
 * animation.
 */
using System;
using UnityEngine;
using PartyData;
using Commons;

public class PartyCharacter : MonoBehaviour
{
	public SpineUtility creator;
	public TweenPosition _char;

	private PartyData.Char _data;
	public PartyData.Char data { get { return _data; } set { _data = value; creator.SetAsset("char", _data.mid, "motion"); } }

	private int pos;
	
	private bool pressed;
	private float lastTime;
	public float duration = 1f;
	
	//-------------------------------------------------------------------------
	// Public
	//-------------------------------------------------------------------------
	public void Init(AssetBundleLoader loader, int index, bool flip, int pos)
	{
		creator.LoadAsset (loader);
		creator.sortingOrder = index;
		creator.Create ();
		creator.FlipX = flip;
		creator.defaultMix = 0.1f;
		// A random speed between 0.9 and 1.1 keeps characters shown together from idling in step.
		creator.timeScale = UnityEngine.Random.RandomRange (0.9f, 1.1f);
		creator.SetAnimation (CHRANIM.IDLE, true);
		_char.ResetToBeginning ();
	}
	
	//-------------------------------------------------------------------------
	// NGUI Event
	//-------------------------------------------------------------------------
	void OnPress(bool isDown)
	{
		pressed = isDown;
		if(isDown)
			lastTime = Time.time;
	}
	
	void Update()
	{
		if(pressed)
		{
			if(Time.time - lastTime > duration)
				pressed = false;
		}
	}
}
