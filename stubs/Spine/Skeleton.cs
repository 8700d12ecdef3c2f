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
		public List<Bone> Bones { get { return bones; } }
		public List<Slot> Slots { get { return slots; } }
		public List<Slot> DrawOrder { get { return drawOrder; } }
		public Bone RootBone { get { return bones.Count == 0 ? null : bones[0]; } }
		public Skin Skin { get { return skin; } set { SetSkin(value); } }
		public float R { get { return r; } set { r = value; } }
		public float G { get { return g; } set { g = value; } }
		public float B { get { return b; } set { b = value; } }
		public float A { get { return a; } set { a = value; } }
		public float X { get { return x; } set { x = value; } }
		public float Y { get { return y; } set { y = value; } }
		public bool FlipX { get { return flipX; } set { flipX = value; } }
		public bool FlipY { get { return flipY; } set { flipY = value; } }
		public float Time { get { return time; } set { time = value; } }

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
		public void SetToSetupPose() { SetBonesToSetupPose(); SetSlotsToSetupPose(); }
		public void SetBonesToSetupPose() { foreach (var bone in bones) bone.SetToSetupPose(); }
		public void SetSlotsToSetupPose()
		{
			drawOrder.Clear();
			drawOrder.AddRange(slots);
			foreach (var slot in slots) slot.SetToSetupPose();
		}

		public Bone FindBone(string boneName)
		{
			var bone = bones.Find(p => p.data.name == boneName);
			if (bone == null && data.blank && boneName != null) bone = AddBone(data.FindBone(boneName));
			return bone;
		}
		public int FindBoneIndex(string boneName) { var bone = FindBone(boneName); return bone == null ? -1 : bones.IndexOf(bone); }
		public Slot FindSlot(string slotName)
		{
			var slot = slots.Find(p => p.data.name == slotName);
			if (slot == null && data.blank && slotName != null) slot = AddSlot(data.FindSlot(slotName));
			return slot;
		}
		public int FindSlotIndex(string slotName) { var slot = FindSlot(slotName); return slot == null ? -1 : slots.IndexOf(slot); }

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
		public Attachment GetAttachment(string slotName, string attachmentName) { return GetAttachment(FindSlotIndex(slotName), attachmentName); }
		public Attachment GetAttachment(int slotIndex, string attachmentName)
		{
			if (slotIndex < 0 || attachmentName == null) return null;
			return skin?.GetAttachment(slotIndex, attachmentName) ?? data.defaultSkin?.GetAttachment(slotIndex, attachmentName);
		}
		/// <summary>A null attachment name clears the slot; an unknown one throws, as Spine does.</summary>
		public void SetAttachment(string slotName, string attachmentName)
		{
			int i = FindSlotIndex(slotName);
			if (i < 0) throw new ArgumentException("Slot not found: " + slotName, nameof(slotName));
			Attachment att = null;
			if (attachmentName != null)
			{
				att = GetAttachment(i, attachmentName);
				if (att == null && data.blank) att = new RegionAttachment(attachmentName);
				if (att == null) throw new ArgumentException("Attachment not found: " + attachmentName + ", for slot: " + slotName, nameof(attachmentName));
			}
			slots[i].Attachment = att;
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
		public BoneData Data { get { return data; } }
		public Skeleton Skeleton { get { return skeleton; } }
		public Bone Parent { get { return parent; } }
		public List<Bone> Children { get { return children; } }
		public float X { get { return x; } set { x = value; } }
		public float Y { get { return y; } set { y = value; } }
		public float Rotation { get { return rotation; } set { rotation = value; } }
		public float ScaleX { get { return scaleX; } set { scaleX = value; } }
		public float ScaleY { get { return scaleY; } set { scaleY = value; } }
		public float WorldX { get { return worldX; } }
		public float WorldY { get { return worldY; } }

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
		public SlotData Data { get { return data; } }
		public Bone Bone { get { return bone; } }
		public Skeleton Skeleton { get { return bone?.skeleton; } }
		public float R { get { return r; } set { r = value; } }
		public float G { get { return g; } set { g = value; } }
		public float B { get { return b; } set { b = value; } }
		public float A { get { return a; } set { a = value; } }
		/// <summary>The attachment shown in this slot; null shows nothing.</summary>
		public Attachment Attachment
		{
			get { return attachment; }
			set { if (attachment == value) return; attachment = value; attachmentTime = Skeleton?.time ?? 0; }
		}
		public float AttachmentTime { get { return (Skeleton?.time ?? 0) - attachmentTime; } set { attachmentTime = (Skeleton?.time ?? 0) - value; } }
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
		public float X { get { return x; } set { x = value; } }
		public float Y { get { return y; } set { y = value; } }
		public float Rotation { get { return rotation; } set { rotation = value; } }
		public float ScaleX { get { return scaleX; } set { scaleX = value; } }
		public float ScaleY { get { return scaleY; } set { scaleY = value; } }
		public float Width { get { return width; } set { width = value; } }
		public float Height { get { return height; } set { height = value; } }
		public float R { get { return r; } set { r = value; } }
		public float G { get { return g; } set { g = value; } }
		public float B { get { return b; } set { b = value; } }
		public float A { get { return a; } set { a = value; } }
		public float RegionWidth { get; set; }
		public float RegionHeight { get; set; }
		public void UpdateOffset() { }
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
