// Stand-in for the Spine runtime's Skeleton, Bone, Slot and attachments (outside code): skin, slot attachments and tint kept, nothing drawn.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class Skeleton
	{
		public SkeletonData data;
		public List<Bone> bones = new List<Bone>();
		public List<Slot> slots = new List<Slot>();
		public List<Slot> drawOrder = new List<Slot>();
		public Skin skin;
		public float r = 1, g = 1, b = 1, a = 1;
		public float time, x, y;
		public bool flipX, flipY;

		public Skeleton(SkeletonData data)
		{
			this.data = data ?? throw new ArgumentNullException(nameof(data));
			foreach (var bd in data.bones) AddBone(bd);
			foreach (var sd in data.slots) AddSlot(sd);
			UpdateWorldTransform();
		}

		public SkeletonData Data { get { return data; } }

		Bone AddBone(BoneData bd)
		{
			var bone = new Bone(bd, this, bd.parent == null ? null : bones.Find(p => p.data == bd.parent));
			bones.Add(bone);
			return bone;
		}
		Slot AddSlot(SlotData sd)
		{
			var slot = new Slot(sd, bones.Find(p => p.data == sd.boneData) ?? (sd.boneData != null ? AddBone(sd.boneData) : null));
			slots.Add(slot);
			drawOrder.Add(slot);
			slot.SetToSetupPose();
			return slot;
		}

		/// <summary>Sets the whole tint (the color every slot is multiplied by).</summary>
		public void SetColor(UnityEngine.Color color) { r = color.r; g = color.g; b = color.b; a = color.a; }
		public void Update(float delta) { time += delta; }
		public void UpdateWorldTransform() { foreach (var bone in bones) bone.UpdateWorldTransform(); }

		public Slot FindSlot(string slotName)
		{
			var slot = slots.Find(p => p.data.name == slotName);
			if (slot == null && data.blank && slotName != null) slot = AddSlot(data.FindSlot(slotName));
			return slot;
		}

		public void SetSkin(string skinName)
		{
			var found = data.FindSkin(skinName);
			if (found == null) throw new ArgumentException("Skin not found: " + skinName, nameof(skinName));
			SetSkin(found);
		}
		/// <summary>Attaches the new skin's attachment of each slot's setup attachment name.</summary>
		public void SetSkin(Skin newSkin)
		{
			if (newSkin != null)
				for (int i = 0; i < slots.Count; i++)
				{
					var name = slots[i].data.attachmentName;
					if (name == null) continue;
					var att = newSkin.GetAttachment(i, name);
					if (att != null) slots[i].Attachment = att;
				}
			skin = newSkin;
		}
		public Attachment GetAttachment(int slotIndex, string attachmentName)
		{
			if (slotIndex < 0 || attachmentName == null) return null;
			return skin?.GetAttachment(slotIndex, attachmentName) ?? data.defaultSkin?.GetAttachment(slotIndex, attachmentName);
		}
		public override string ToString() { return data.name ?? base.ToString(); }
	}

	public class Bone
	{
		public BoneData data;
		public Skeleton skeleton;
		public Bone parent;
		public List<Bone> children = new List<Bone>();
		public float x, y, rotation, scaleX = 1, scaleY = 1;
		public float a = 1, b, c, d = 1, worldX, worldY;

		public Bone(BoneData data, Skeleton skeleton, Bone parent)
		{
			this.data = data; this.skeleton = skeleton; this.parent = parent;
			if (parent != null) parent.children.Add(this);
			SetToSetupPose();
		}

		public void SetToSetupPose() { x = data.x; y = data.y; rotation = data.rotation; scaleX = data.scaleX; scaleY = data.scaleY; }
		/// <summary>World placement from the local values and the parent's (flip of the skeleton applied at the root).</summary>
		public void UpdateWorldTransform()
		{
			float rad = rotation * (float)Math.PI / 180f, cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
			float la = cos * scaleX, lb = -sin * scaleY, lc = sin * scaleX, ld = cos * scaleY;
			if (parent == null)
			{
				float fx = skeleton.flipX ? -1 : 1, fy = skeleton.flipY ? -1 : 1;
				a = la * fx; b = lb * fx; c = lc * fy; d = ld * fy;
				worldX = x * fx + skeleton.x; worldY = y * fy + skeleton.y;
				return;
			}
			worldX = parent.a * x + parent.b * y + parent.worldX;
			worldY = parent.c * x + parent.d * y + parent.worldY;
			a = parent.a * la + parent.b * lc; b = parent.a * lb + parent.b * ld;
			c = parent.c * la + parent.d * lc; d = parent.c * lb + parent.d * ld;
		}
		public override string ToString() { return data.name; }
	}

	public class Slot
	{
		public SlotData data;
		public Bone bone;
		public float r = 1, g = 1, b = 1, a = 1;
		internal Attachment attachment;
		internal float attachmentTime;

		public Slot(SlotData data, Bone bone) { this.data = data; this.bone = bone; }
		public Skeleton Skeleton { get { return bone?.skeleton; } }
		/// <summary>The attachment shown in this slot; null shows nothing.</summary>
		public Attachment Attachment
		{
			get { return attachment; }
			set { if (attachment == value) return; attachment = value; attachmentTime = Skeleton?.time ?? 0; }
		}
		public void SetToSetupPose()
		{
			r = data.r; g = data.g; b = data.b; a = data.a;
			var sk = Skeleton;
			Attachment = data.attachmentName == null || sk == null ? null : sk.GetAttachment(data.index, data.attachmentName);
		}
		public override string ToString() { return data.name; }
	}

	public class Attachment
	{
		public Attachment(string name) { Name = name ?? throw new ArgumentNullException(nameof(name)); }
		public string Name { get; private set; }
		public override string ToString() { return Name; }
	}

	/// <summary>A textured quad: its placement, size, tint and the object it draws with (an atlas region's
	/// page or a Unity sprite / material).</summary>
	public class RegionAttachment : Attachment
	{
		public float x, y, rotation, scaleX = 1, scaleY = 1, width, height;
		public float r = 1, g = 1, b = 1, a = 1;
		public RegionAttachment(string name) : base(name) { }
		public string Path { get; set; }
		public object RendererObject { get; set; }
		public float RegionWidth { get; set; }
		public float RegionHeight { get; set; }
	}

	/// <summary>Makes region attachments from an atlas's regions (a missing region gives an attachment without one).</summary>
	public class AtlasAttachmentLoader : AttachmentLoader
	{
		readonly Atlas[] atlasArray;
		public AtlasAttachmentLoader(params Atlas[] atlasArray) { this.atlasArray = atlasArray ?? new Atlas[0]; }
		public RegionAttachment NewRegionAttachment(Skin skin, string name, string path)
		{
			var att = new RegionAttachment(name) { Path = path };
			foreach (var atlas in atlasArray)
			{
				var region = atlas?.FindRegion(path);
				if (region == null) continue;
				att.RendererObject = region;
				att.RegionWidth = region.width; att.RegionHeight = region.height;
				break;
			}
			return att;
		}
	}
}
