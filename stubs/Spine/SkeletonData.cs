// Stand-in for the Spine runtime's setup data and SkeletonJson (outside code): names, slot attachments, animation lengths and event keys from skeleton JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Spine
{
	/// <summary>Setup data of a skeleton. Data made without skeleton JSON ("blank", as from a placeholder asset)
	/// answers any animation, slot or bone name asked for with a new one (animations 1 s long, no events).</summary>
	public class SkeletonData
	{
		public string name, version, hash;
		public float width, height;
		public List<BoneData> bones = new List<BoneData>();
		public List<SlotData> slots = new List<SlotData>();
		public List<Skin> skins = new List<Skin>();
		public Skin defaultSkin;
		public List<EventData> events = new List<EventData>();
		public List<Animation> animations = new List<Animation>();
		/// <summary>Made without skeleton JSON: names asked for are made on demand.</summary>
		internal bool blank;
		readonly Dictionary<string, Animation> defaults = new Dictionary<string, Animation>();

		public List<Animation> Animations { get { return animations; } }

		public BoneData FindBone(string boneName) { return bones.Find(b => b.name == boneName) ?? (blank && boneName != null ? AddBone(boneName) : null); }
		public SlotData FindSlot(string slotName) { return slots.Find(s => s.name == slotName) ?? (blank && slotName != null ? AddSlot(slotName) : null); }
		public int FindSlotIndex(string slotName) { var s = FindSlot(slotName); return s == null ? -1 : slots.IndexOf(s); }
		public Skin FindSkin(string skinName) { return skins.Find(s => s.name == skinName); }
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
		internal BoneData AddBone(string boneName)
		{
			var b = new BoneData(bones.Count, boneName, bones.Count > 0 ? bones[0] : null);
			bones.Add(b);
			return b;
		}
		internal SlotData AddSlot(string slotName)
		{
			var s = new SlotData(slots.Count, slotName, bones.Count > 0 ? bones[0] : AddBone("root"));
			slots.Add(s);
			return s;
		}
		public override string ToString() { return name ?? base.ToString(); }
	}

	public class BoneData
	{
		public int index;
		public string name;
		public BoneData parent;
		public float length, x, y, rotation, scaleX = 1, scaleY = 1;
		public BoneData(int index, string name, BoneData parent) { this.index = index; this.name = name; this.parent = parent; }
		public override string ToString() { return name; }
	}

	public class SlotData
	{
		public int index;
		public string name;
		public BoneData boneData;
		public float r = 1, g = 1, b = 1, a = 1;
		public string attachmentName;
		public SlotData(int index, string name, BoneData boneData) { this.index = index; this.name = name; this.boneData = boneData; }
		public override string ToString() { return name; }
	}

	public class Skin
	{
		public string name;
		readonly Dictionary<(int, string), Attachment> attachments = new Dictionary<(int, string), Attachment>();
		public Skin(string name) { this.name = name ?? throw new ArgumentNullException(nameof(name)); }
		public void AddAttachment(int slotIndex, string name, Attachment attachment) { attachments[(slotIndex, name)] = attachment; }
		public Attachment GetAttachment(int slotIndex, string name) { attachments.TryGetValue((slotIndex, name), out var a); return a; }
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

	/// <summary>Mix durations between animations (kept; the stand-in's AnimationState does not cross-fade).</summary>
	public class AnimationStateData
	{
		public SkeletonData skeletonData;
		public float defaultMix;
		readonly Dictionary<(string, string), float> mixes = new Dictionary<(string, string), float>();
		public AnimationStateData(SkeletonData skeletonData) { this.skeletonData = skeletonData; }
		public float DefaultMix { get { return defaultMix; } set { defaultMix = value; } }
		public void SetMix(string fromName, string toName, float duration) { mixes[(fromName, toName)] = duration; }
		public float GetMix(Animation from, Animation to) { return from != null && to != null && mixes.TryGetValue((from.name, to.name), out var d) ? d : defaultMix; }
	}

	/// <summary>Makes the attachments named in a skeleton's skins.</summary>
	public interface AttachmentLoader
	{
		RegionAttachment NewRegionAttachment(Skin skin, string name, string path);
	}

	/// <summary>Reads Spine's skeleton JSON into SkeletonData: bones, slots, skins (their region attachments),
	/// events and animations (name, length = the largest key "time" in any of its timelines, event keys).</summary>
	public class SkeletonJson
	{
		readonly AttachmentLoader attachmentLoader;
		public float Scale { get; set; } = 1;
		public SkeletonJson(params Atlas[] atlasArray) : this(new AtlasAttachmentLoader(atlasArray)) { }
		public SkeletonJson(AttachmentLoader attachmentLoader) { this.attachmentLoader = attachmentLoader; }

		public SkeletonData ReadSkeletonData(TextReader reader)
		{
			var root = Json.Deserialize(reader) as Dictionary<string, object>;
			if (root == null) return new SkeletonData { blank = true };
			var data = new SkeletonData();
			if (Get(root, "skeleton") is Dictionary<string, object> info)
			{
				data.hash = Get(info, "hash") as string;
				data.version = Get(info, "spine") as string;
				data.width = Num(info, "width", 0);
				data.height = Num(info, "height", 0);
			}
			foreach (var o in List(root, "bones"))
			{
				if (!(o is Dictionary<string, object> m)) continue;
				var parentName = Get(m, "parent") as string;
				var b = new BoneData(data.bones.Count, (string)Get(m, "name"), parentName == null ? null : data.FindBone(parentName));
				b.length = Num(m, "length", 0) * Scale; b.x = Num(m, "x", 0) * Scale; b.y = Num(m, "y", 0) * Scale;
				b.rotation = Num(m, "rotation", 0); b.scaleX = Num(m, "scaleX", 1); b.scaleY = Num(m, "scaleY", 1);
				data.bones.Add(b);
			}
			foreach (var o in List(root, "slots"))
			{
				if (!(o is Dictionary<string, object> m)) continue;
				var s = new SlotData(data.slots.Count, (string)Get(m, "name"), data.FindBone(Get(m, "bone") as string));
				s.attachmentName = Get(m, "attachment") as string;
				if (Get(m, "color") is string c && c.Length >= 8)
				{
					s.r = Hex(c, 0); s.g = Hex(c, 1); s.b = Hex(c, 2); s.a = Hex(c, 3);
				}
				data.slots.Add(s);
			}
			var skins = Get(root, "skins");
			if (skins is Dictionary<string, object> skinMap)
				foreach (var p in skinMap) ReadSkin(data, p.Key, p.Value as Dictionary<string, object>);
			else if (skins is List<object> skinList)
				foreach (var o in skinList)
					if (o is Dictionary<string, object> m) ReadSkin(data, Get(m, "name") as string ?? "default", Get(m, "attachments") as Dictionary<string, object>);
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

		void ReadSkin(SkeletonData data, string skinName, Dictionary<string, object> slotMap)
		{
			var skin = new Skin(skinName);
			if (slotMap != null)
				foreach (var slot in slotMap)
				{
					int slotIndex = data.FindSlotIndex(slot.Key);
					if (slotIndex < 0 || !(slot.Value is Dictionary<string, object> atts)) continue;
					foreach (var att in atts)
					{
						var m = att.Value as Dictionary<string, object>;
						var name = Get(m, "name") as string ?? att.Key;
						var type = Get(m, "type") as string ?? "region";
						Attachment a;
						if (type == "region")
						{
							var r = attachmentLoader?.NewRegionAttachment(skin, name, Get(m, "path") as string ?? name) ?? new RegionAttachment(name);
							r.x = Num(m, "x", 0) * Scale; r.y = Num(m, "y", 0) * Scale; r.rotation = Num(m, "rotation", 0);
							r.scaleX = Num(m, "scaleX", 1); r.scaleY = Num(m, "scaleY", 1);
							r.width = Num(m, "width", 32) * Scale; r.height = Num(m, "height", 32) * Scale;
							a = r;
						}
						else a = new Attachment(name);
						skin.AddAttachment(slotIndex, att.Key, a);
					}
				}
			data.skins.Add(skin);
			if (skinName == "default") data.defaultSkin = skin;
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
		static float Hex(string s, int i) { return int.Parse(s.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f; }
	}
}
