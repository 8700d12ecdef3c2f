/*
 * Moves a particle system along a path built at run time. Play sorts the caller's list in place by
 * time and turns x and y into keyframes of a legacy clip, replacing any earlier "move" clip. It
 * then starts both the clip and the particles. Update stops emission once the clip has ended and,
 * when no particles remain, calls onFinish and destroys the object if requested. Stop halts both
 * and prevents the callback.
 */
using UnityEngine;
using System.Collections.Generic;


[RequireComponent(typeof(ParticleSystem))]
[RequireComponent(typeof(Animation))]
public class ParticleAnimation : MonoBehaviour
{
	public delegate void Callback(ParticleAnimation anim);

	public class Data
	{
		public Vector3 pos;
		public float time;

		public Data(Vector3 pos, float time)
		{
			this.pos = pos;
			this.time = time;
		}
	}

	[SerializeField]
	public Callback onFinish;
	
	[HideInInspector]
	public object param;

	private Animation _anim;
	new public Animation anim
	{
		get { return _anim ?? (_anim = GetComponent<Animation>()); }
	}

	private ParticleSystem _particle;
	new public ParticleSystem particle
	{
		get { return _particle ?? (_particle = GetComponent<ParticleSystem>()); }
	}

	public bool isAlive
	{
		get { return particle.IsAlive(); }
	}

	bool	isPlaying = false;
	bool	autoDestroy = false;
	string	clipname = "move";

	public void Play(List<Data> data, Callback callback = null, bool autoDestroy = false)
	{
		onFinish = callback;
		this.autoDestroy = autoDestroy;

		var clip = anim.GetClip(clipname);
		if(clip != null)
		{
			anim.RemoveClip(clipname);
		}

		clip = new AnimationClip();
		clip.legacy = true;

		data.Sort(delegate(Data a, Data b) {
			if(a.time > b.time)		return 1;
			else if(a.time < b.time)	return -1;
			else					return 0;
		});


		AnimationCurve curveX = new AnimationCurve();
		AnimationCurve curveY = new AnimationCurve();
		foreach(var i in data)
		{
			curveX.AddKey(i.time, i.pos.x);
			curveY.AddKey(i.time, i.pos.y);
		}
		// The empty path binds localPosition on this object's own transform; z is left as it is.
		clip.SetCurve("", typeof(Transform), "localPosition.x", curveX);
		clip.SetCurve("", typeof(Transform), "localPosition.y", curveY);
		anim.AddClip(clip, clipname);
		
		isPlaying = true;
		particle.Play();
		anim.Play(clipname);
	}
	
	public void Stop()
	{
		if(anim.isPlaying){
			anim.Stop();
		}
		if(particle.IsAlive()){
			particle.Stop();
		}
		isPlaying = false;
	}
	
	void Update()
	{
		if(!isPlaying){ return; }

		if(!anim.isPlaying && particle.IsAlive()){
			particle.Stop();
		}
		// This can come some frames after the clip ends, because particles already emitted stay
		// alive after Stop until they expire.
		if(!particle.IsAlive()){
			isPlaying = false;
			if(onFinish != null){
				onFinish(this);
			}
			if(autoDestroy){
				GameObject.Destroy(gameObject);
			}
		}
	}
}
