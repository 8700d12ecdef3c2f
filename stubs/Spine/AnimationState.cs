// Stand-in for the Spine runtime's AnimationState, TrackEntry and Event (outside code): animations timed on tracks without drawing, firing their callbacks.
using System;
using System.Collections.Generic;
using System.Text;

namespace Spine
{
	/// <summary>An event key fired while an animation plays.</summary>
	public class Event
	{
		public EventData data;
		public float time;
		public int @int;
		public float @float;
		public string @string;
		public Event(EventData data) : this(0, data) { }
		public Event(float time, EventData data)
		{
			this.data = data ?? throw new ArgumentNullException(nameof(data));
			this.time = time; @int = data.@int; @float = data.@float; @string = data.@string;
		}
		/// <summary>The event's name.</summary>
		public override string ToString() { return data.name; }
	}

	/// <summary>One animation played on a track: its time, end time (the animation's length), loop flag,
	/// speed, the entry queued after it, and its own callbacks.</summary>
	public class TrackEntry
	{
		public Animation animation;
		public TrackEntry next;
		public bool loop;
		public float delay, time, endTime, timeScale = 1;
		/// <summary>The track time at the end of the last update; below 0 before the first.</summary>
		public float lastTime = -1;

		public event AnimationState.StartEndDelegate Start, End;
		public event AnimationState.EventDelegate Event;
		public event AnimationState.CompleteDelegate Complete;

		public float Time { get { return time; } set { time = value; } }
		public float EndTime { get { return endTime; } set { endTime = value; } }

		internal void OnStart(AnimationState s, int i) { Start?.Invoke(s, i); }
		internal void OnEnd(AnimationState s, int i) { End?.Invoke(s, i); }
		internal void OnEvent(AnimationState s, int i, Event e) { Event?.Invoke(s, i, e); }
		internal void OnComplete(AnimationState s, int i, int loopCount) { Complete?.Invoke(s, i, loopCount); }
		public override string ToString() { return animation == null ? "<none>" : animation.name; }
	}

	/// <summary>
	/// Tracks of entries timed by Update(delta). Rules of the stand-in:
	/// SetAnimation replaces the track's entry at once (End of the old one, Start of the new one, both before
	/// it returns) and drops what was queued. AddAnimation queues after the last entry of the track; a delay
	/// of 0 or less means "when that entry reaches its end time" (plus the delay); on an empty track it starts
	/// at once. Update advances each current entry by delta * timeScale * entry.timeScale, fires the Event keys
	/// passed, Complete when the end time is reached (each loop end for a looping entry, with the loop count),
	/// then starts the queued entry whose delay has passed (End, then Start). A finished non-looping entry
	/// with nothing queued stays current until the next Update, which clears the track (End).
	/// Nothing is cross-faded: every entry's Complete fires before the next one starts.
	/// Every callback fires on the entry first, then on the state.
	/// </summary>
	public class AnimationState
	{
		public delegate void StartEndDelegate(AnimationState state, int trackIndex);
		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		readonly AnimationStateData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();
		public float timeScale = 1;

		public event StartEndDelegate Start, End;
		public event EventDelegate Event;
		public event CompleteDelegate Complete;

		public AnimationState(AnimationStateData data) { this.data = data ?? throw new ArgumentNullException(nameof(data)); }
		public AnimationStateData Data { get { return data; } }

		public TrackEntry GetCurrent(int trackIndex) { return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null; }

		Animation Find(string animationName)
		{
			if (animationName == null) throw new ArgumentNullException(nameof(animationName));
			var sd = data.skeletonData;
			return sd == null ? new Animation(animationName, null, 1f) : sd.DefaultAnimation(animationName);
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) { return SetAnimation(trackIndex, Find(animationName), loop); }
		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			if (animation == null) throw new ArgumentNullException(nameof(animation));
			var entry = NewEntry(animation, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
		{
			if (animation == null) throw new ArgumentNullException(nameof(animation));
			var entry = NewEntry(animation, loop);
			var last = GetCurrent(trackIndex);
			if (last == null)
			{
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.next != null) last = last.next;
			last.next = entry;
			if (delay <= 0) delay += last.endTime;
			entry.delay = delay;
			return entry;
		}

		static TrackEntry NewEntry(Animation animation, bool loop)
		{
			return new TrackEntry { animation = animation, loop = loop, endTime = animation.duration };
		}

		void SetCurrent(int index, TrackEntry entry)
		{
			while (tracks.Count <= index) tracks.Add(null);
			var old = tracks[index];
			tracks[index] = entry;
			if (old != null)
			{
				old.next = null;
				old.OnEnd(this, index);
				End?.Invoke(this, index);
			}
			if (entry != null && tracks[index] == entry)
			{
				entry.OnStart(this, index);
				if (tracks[index] == entry) Start?.Invoke(this, index);
			}
		}

		public void ClearTracks() { for (int i = 0; i < tracks.Count; i++) ClearTrack(i); tracks.Clear(); }
		public void ClearTrack(int trackIndex)
		{
			if (trackIndex >= tracks.Count || tracks[trackIndex] == null) return;
			var old = tracks[trackIndex];
			tracks[trackIndex] = null;
			old.next = null;
			old.OnEnd(this, trackIndex);
			End?.Invoke(this, trackIndex);
		}

		/// <summary>Advances every track by <paramref name="delta"/> seconds and fires what that passes.</summary>
		public void Update(float delta)
		{
			delta *= timeScale;
			for (int i = 0; i < tracks.Count; i++)
			{
				var e = tracks[i];
				if (e == null) continue;
				if (!e.loop && e.next == null && e.lastTime >= e.endTime) { ClearTrack(i); continue; }
				float prev = e.lastTime;
				e.time += delta * e.timeScale;
				float now = e.time;
				e.lastTime = now;
				if (!FireEvents(i, e, prev, now)) continue;
				if (!FireComplete(i, e, prev, now)) continue;
				var n = e.next;
				if (n != null && now - n.delay >= 0)
				{
					float over = now - n.delay;
					SetCurrent(i, n);
					if (tracks[i] == n) { n.time = over; n.lastTime = -1; }
				}
			}
		}

		/// <summary>Fires the event keys with a time in (prev, now]; false once a callback changed the track.</summary>
		bool FireEvents(int i, TrackEntry e, float prev, float now)
		{
			var keys = e.animation.events;
			if (keys.Count == 0) return true;
			float dur = e.endTime;
			if (!e.loop || dur <= 0)
			{
				foreach (var k in keys)
					if (k.time > prev && k.time <= now && k.time <= Math.Max(dur, 0) && !FireEvent(i, e, k)) return false;
				return true;
			}
			for (int loop = prev < 0 ? 0 : (int)(prev / dur); loop <= (int)(now / dur); loop++)
				foreach (var k in keys)
				{
					float t = loop * dur + k.time;
					if (t > prev && t <= now && !FireEvent(i, e, k)) return false;
				}
			return true;
		}
		bool FireEvent(int i, TrackEntry e, Event k)
		{
			e.OnEvent(this, i, k);
			if (tracks[i] != e) return false;
			Event?.Invoke(this, i, k);
			return tracks[i] == e;
		}

		/// <summary>Fires Complete when the end time (or a loop end) is passed; false once a callback changed the track.</summary>
		bool FireComplete(int i, TrackEntry e, float prev, float now)
		{
			float dur = e.endTime;
			int count;
			if (e.loop)
			{
				if (dur <= 0) count = (int)Math.Max(1, now);
				else if ((int)(now / dur) > (prev < 0 ? 0 : (int)(prev / dur))) count = (int)(now / dur);
				else return true;
			}
			else if (prev < dur && now >= dur) count = dur <= 0 ? 1 : Math.Max(1, (int)(now / dur));
			else return true;
			e.OnComplete(this, i, count);
			if (tracks[i] != e) return false;
			Complete?.Invoke(this, i, count);
			return tracks[i] == e;
		}

		/// <summary>The names of the current animations, ", "-separated; "<none>" when no track plays.</summary>
		public override string ToString()
		{
			var sb = new StringBuilder();
			foreach (var e in tracks)
			{
				if (e == null) continue;
				if (sb.Length > 0) sb.Append(", ");
				sb.Append(e.animation.name);
			}
			return sb.Length == 0 ? "<none>" : sb.ToString();
		}
	}
}
