// Stand-in for the Spine runtime's setup data and SkeletonJson (outside code): slot names, animation lengths and event keys from skeleton JSON.
using System;
using System.Collections.Generic;
using System.IO;

namespace Spine
{
	/// <summary>Setup data of a skeleton. Data made without skeleton JSON ("blank", as from a placeholder asset)
	/// answers any animation or slot name asked for with a new one (animations 1 s long, no events).</summary>
	public class SkeletonData
	{
		public string name;
		public List<SlotData> slots = new List<SlotData>();
		public List<EventData> events = new List<EventData>();
		public List<Animation> animations = new List<Animation>();
		/// <summary>Made without skeleton JSON: names asked for are made on demand.</summary>
		internal bool blank;
		readonly Dictionary<string, Animation> defaults = new Dictionary<string, Animation>();

		public List<Animation> Animations { get { return animations; } }

		public SlotData FindSlot(string slotName)
		{
			var found = slots.Find(s => s.name == slotName);
			if (found == null && blank && slotName != null) slots.Add(found = new SlotData(slotName));
			return found;
		}
		public EventData FindEvent(string eventName) { return events.Find(e => e.name == eventName); }
		public Animation FindAnimation(string animationName) { return animations.Find(a => a.name == animationName) ?? (blank ? DefaultAnimation(animationName) : null); }

		/// <summary>The animation of that name, or a 1-second one without events for a name the data lacks.</summary>
		internal Animation DefaultAnimation(string animationName)
		{
			var found = animations.Find(a => a.name == animationName);
			if (found != null) return found;
			if (!defaults.TryGetValue(animationName ?? "", out found)) defaults[animationName ?? ""] = found = new Animation(animationName, new List<Event>(), 1f);
			return found;
		}
		public override string ToString() { return name ?? base.ToString(); }
	}

	public class SlotData
	{
		public string name;
		public SlotData(string name) { this.name = name; }
		public override string ToString() { return name; }
	}

	/// <summary>A set of attachments (the game only passes none to an attachment loader).</summary>
	public class Skin
	{
		public string name;
		public Skin(string name) { this.name = name ?? throw new ArgumentNullException(nameof(name)); }
		public override string ToString() { return name; }
	}

	public class EventData
	{
		public string name, @string;
		public int @int;
		public float @float;
		public EventData(string name) { this.name = name ?? throw new ArgumentNullException(nameof(name)); }
		public override string ToString() { return name; }
	}

	/// <summary>A named animation: its length and the event keys on its Event timeline.</summary>
	public class Animation
	{
		public string name;
		public float duration;
		/// <summary>Event keys, by time.</summary>
		internal readonly List<Event> events;
		public Animation(string name, List<Event> events, float duration)
		{
			this.name = name ?? throw new ArgumentNullException(nameof(name));
			this.events = events ?? new List<Event>();
			this.events.Sort((x, y) => x.time.CompareTo(y.time));
			this.duration = duration;
		}
		public string Name { get { return name; } }
		public override string ToString() { return name; }
	}

	/// <summary>The default mix duration between animations (kept; the stand-in's AnimationState does not cross-fade).</summary>
	public class AnimationStateData
	{
		public SkeletonData skeletonData;
		public float defaultMix;
		public AnimationStateData(SkeletonData skeletonData) { this.skeletonData = skeletonData; }
		public float DefaultMix { get { return defaultMix; } set { defaultMix = value; } }
	}

	/// <summary>Reads Spine's skeleton JSON into SkeletonData: slots, events and animations (name, length = the
	/// largest key "time" in any of its timelines, event keys).</summary>
	public class SkeletonJson
	{
		public SkeletonData ReadSkeletonData(TextReader reader)
		{
			var root = Json.Deserialize(reader) as Dictionary<string, object>;
			if (root == null) return new SkeletonData { blank = true };
			var data = new SkeletonData();
			foreach (var o in List(root, "slots"))
				if (o is Dictionary<string, object> m) data.slots.Add(new SlotData((string)Get(m, "name")));
			if (Get(root, "events") is Dictionary<string, object> evs)
				foreach (var p in evs)
				{
					var m = p.Value as Dictionary<string, object>;
					data.events.Add(new EventData(p.Key) { @int = (int)Num(m, "int", 0), @float = Num(m, "float", 0), @string = Get(m, "string") as string });
				}
			if (Get(root, "animations") is Dictionary<string, object> anims)
				foreach (var p in anims) data.animations.Add(ReadAnimation(data, p.Key, p.Value));
			return data;
		}

		static Animation ReadAnimation(SkeletonData data, string name, object map)
		{
			var events = new List<Event>();
			if (map is Dictionary<string, object> m)
				foreach (var o in List(m, "events"))
				{
					if (!(o is Dictionary<string, object> key)) continue;
					var eventName = Get(key, "name") as string ?? "";
					var ed = data.FindEvent(eventName);
					if (ed == null) data.events.Add(ed = new EventData(eventName));
					events.Add(new Event(Num(key, "time", 0), ed) { @int = (int)Num(key, "int", ed.@int), @float = Num(key, "float", ed.@float), @string = Get(key, "string") as string ?? ed.@string });
				}
			return new Animation(name, events, MaxTime(map));
		}

		/// <summary>The largest "time" of any key in the animation's timelines.</summary>
		static float MaxTime(object o)
		{
			float max = 0;
			if (o is Dictionary<string, object> m)
				foreach (var p in m) max = Math.Max(max, p.Key == "time" && p.Value is double t ? (float)t : MaxTime(p.Value));
			else if (o is List<object> l)
				foreach (var x in l) max = Math.Max(max, MaxTime(x));
			return max;
		}

		static object Get(Dictionary<string, object> m, string key) { return m != null && m.TryGetValue(key, out var v) ? v : null; }
		static List<object> List(Dictionary<string, object> m, string key) { return Get(m, key) as List<object> ?? new List<object>(); }
		static float Num(Dictionary<string, object> m, string key, float def) { return Get(m, key) is double d ? (float)d : def; }
	}
}
