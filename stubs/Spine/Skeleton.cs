// Stand-in for the Spine runtime's Skeleton, Slot and attachments (outside code): the slots and the attachment set on each, flip and tint kept; nothing drawn.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class Skeleton
	{
		public SkeletonData data;
		readonly List<Slot> slots = new List<Slot>();
		public float r = 1, g = 1, b = 1, a = 1;
		public bool flipX;

		public Skeleton(SkeletonData data)
		{
			this.data = data ?? throw new ArgumentNullException(nameof(data));
			foreach (var sd in data.slots) slots.Add(new Slot(sd));
		}

		public SkeletonData Data { get { return data; } }

		/// <summary>Sets the whole tint (the color every slot is multiplied by).</summary>
		public void SetColor(UnityEngine.Color color) { r = color.r; g = color.g; b = color.b; a = color.a; }

		public Slot FindSlot(string slotName)
		{
			var slot = slots.Find(p => p.data.name == slotName);
			if (slot == null && data.blank && slotName != null) slots.Add(slot = new Slot(data.FindSlot(slotName)));
			return slot;
		}
		public override string ToString() { return data.name ?? base.ToString(); }
	}

	public class Slot
	{
		public SlotData data;
		public Slot(SlotData data) { this.data = data; }
		/// <summary>The attachment shown in this slot; null shows nothing.</summary>
		public Attachment Attachment { get; set; }
		public override string ToString() { return data.name; }
	}

	public class Attachment
	{
		public Attachment(string name) { Name = name ?? throw new ArgumentNullException(nameof(name)); }
		public string Name { get; private set; }
		public override string ToString() { return Name; }
	}

	/// <summary>A textured quad (nothing is drawn).</summary>
	public class RegionAttachment : Attachment
	{
		public RegionAttachment(string name) : base(name) { }
	}
}
