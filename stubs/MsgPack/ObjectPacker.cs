// Stand-in for MsgPack's ObjectPacker (outside code), handed on to the MessagePack package.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using MessagePack;
using MessagePack.Resolvers;

namespace MsgPack
{
	/// <summary>Packs maps, lists, strings, numbers, bools, bytes and null as msgpack (other objects by the
	/// package's contractless resolver). Unpacks maps as Dictionary&lt;string, object&gt;, arrays as object[],
	/// integers as int (long, or ulong, when they do not fit), float32 as float, float64 as double, str as
	/// string, bin as byte[], timestamps as DateTime and other extensions as byte[].</summary>
	public class ObjectPacker
	{
		public byte[] Pack(object o)
		{
			var buffer = new ArrayBufferWriter<byte>();
			var writer = new MessagePackWriter(buffer);
			Write(ref writer, o, 0);
			writer.Flush();
			return buffer.WrittenSpan.ToArray();
		}

		/// <summary>The object read from <paramref name="buf"/> (the type is the caller's expectation: a map
		/// comes back as Dictionary&lt;string, object&gt;).</summary>
		public object Unpack(Type type, byte[] buf)
		{
			if (buf == null) throw new ArgumentNullException(nameof(buf));
			var reader = new MessagePackReader(new ReadOnlyMemory<byte>(buf));
			return Read(ref reader);
		}

		static void Write(ref MessagePackWriter w, object o, int depth)
		{
			if (depth > 64) throw new InvalidOperationException("msgpack: object nested too deep");
			switch (o)
			{
				case null: w.WriteNil(); return;
				case string s: w.Write(s); return;
				case bool b: w.Write(b); return;
				case byte[] bytes: w.Write(bytes); return;
				case int or long or short or sbyte: w.Write(Convert.ToInt64(o)); return;
				case uint or ulong or ushort or byte: w.Write(Convert.ToUInt64(o)); return;
				case float f: w.Write(f); return;
				case double d: w.Write(d); return;
				case decimal m: w.Write((double)m); return;
				case char c: w.Write(c.ToString()); return;
				case Enum e: w.Write(Convert.ToInt64(e)); return;
				case DateTime t: w.Write(t); return;
				case IDictionary map:
					w.WriteMapHeader(map.Count);
					foreach (DictionaryEntry p in map) { Write(ref w, p.Key, depth + 1); Write(ref w, p.Value, depth + 1); }
					return;
				case IEnumerable list:
					var items = new List<object>();
					foreach (var x in list) items.Add(x);
					w.WriteArrayHeader(items.Count);
					foreach (var x in items) Write(ref w, x, depth + 1);
					return;
				default:
					w.WriteRaw(MessagePackSerializer.Serialize(o.GetType(), o, ContractlessStandardResolver.Options));
					return;
			}
		}

		static object Read(ref MessagePackReader r)
		{
			switch (r.NextMessagePackType)
			{
				case MessagePackType.Nil: r.ReadNil(); return null;
				case MessagePackType.Boolean: return r.ReadBoolean();
				case MessagePackType.Integer:
					if (r.NextCode == MessagePackCode.UInt64)
					{
						ulong u = r.ReadUInt64();
						return u <= int.MaxValue ? (object)(int)u : u <= long.MaxValue ? (object)(long)u : u;
					}
					long v = r.ReadInt64();
					return v >= int.MinValue && v <= int.MaxValue ? (object)(int)v : v;
				case MessagePackType.Float:
					if (r.NextCode == MessagePackCode.Float32) return r.ReadSingle();
					return r.ReadDouble();
				case MessagePackType.String: return r.ReadString();
				case MessagePackType.Binary: return r.ReadBytes()?.ToArray();
				case MessagePackType.Array:
					var arr = new object[r.ReadArrayHeader()];
					for (int i = 0; i < arr.Length; i++) arr[i] = Read(ref r);
					return arr;
				case MessagePackType.Map:
					int n = r.ReadMapHeader();
					var map = new Dictionary<string, object>(n);
					for (int i = 0; i < n; i++)
					{
						var key = Read(ref r);
						map[key as string ?? Convert.ToString(key, System.Globalization.CultureInfo.InvariantCulture) ?? ""] = Read(ref r);
					}
					return map;
				case MessagePackType.Extension:
					if (r.CreatePeekReader().ReadExtensionFormatHeader().TypeCode == ReservedMessagePackExtensionTypeCode.DateTime) return r.ReadDateTime();
					return r.ReadExtensionFormat().Data.ToArray();
				default: r.Skip(); return null;
			}
		}
	}
}
