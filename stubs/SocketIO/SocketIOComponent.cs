// Stand-in for the Socket.IO client for Unity (outside code) and the game's chat server behind it, which answers as a chat room would.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SocketIO
{
	public class SocketIOEvent
	{
		public string name { get; set; }
		public JSONObject data { get; set; }
		public SocketIOEvent(string name) : this(name, null) { }
		public SocketIOEvent(string name, JSONObject data) { this.name = name; this.data = data; }
		public override string ToString() { return string.Format("[SocketIOEvent: name={0}, data={1}]", name, data); }
	}

	/// <summary>
	/// The connection and the chat server's answers. Rules:
	/// Connect() (when not connected) delivers "open" then "connect". Close() (when connected) delivers "close".
	/// Emit while not connected is dropped. The server answers an emitted event by its name:
	/// "&lt;room&gt; connected" or "&lt;room&gt; lconnected" (a join, e.g. "g connected", "p lconnected") remembers
	/// the member's "uid" for that room and answers "&lt;room&gt; connected" with the data sent;
	/// "&lt;room&gt; message" (e.g. "g message" with text and stamp) is sent back to the room as
	/// "&lt;room&gt; message" with {uid: the joined uid or "0", text, stamp, date: now as "yyyy-M-d H:m:s"};
	/// any other event (e.g. "g reset unread") gets no answer.
	/// </summary>
	public class SocketIOComponent : MonoBehaviour
	{
		public string url = "ws://127.0.0.1:4567/socket.io/?EIO=4&transport=websocket";

		public bool IsConnected { get { return connected; } }

		bool connected;
		readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
		readonly List<(int frame, Action a)> queue = new List<(int, Action)>();
		readonly Dictionary<string, string> joinedUid = new Dictionary<string, string>();

		public void Connect()
		{
			if (connected) return;
			connected = true;
			Deliver(new SocketIOEvent("open"));
			Deliver(new SocketIOEvent("connect"));
		}

		public void Close()
		{
			if (!connected) return;
			connected = false;
			joinedUid.Clear();
			Deliver(new SocketIOEvent("close"));
		}

		public void On(string ev, Action<SocketIOEvent> callback)
		{
			if (!handlers.TryGetValue(ev, out var list)) handlers[ev] = list = new List<Action<SocketIOEvent>>();
			list.Add(callback);
		}

		public void Emit(string ev) { Emit(ev, null); }
		public void Emit(string ev, JSONObject data)
		{
			if (!connected) return;
			Serve(ev, data);
		}

		/// <summary>The chat server's answer to an emitted event (see the class's rules).</summary>
		void Serve(string ev, JSONObject data)
		{
			if (ev == null) return;
			int space = ev.LastIndexOf(' ');
			string room = space < 0 ? "" : ev.Substring(0, space), verb = space < 0 ? ev : ev.Substring(space + 1);
			var copy = data == null ? new JSONObject(JSONObject.Type.OBJECT) : JSONObject.Create(data.ToString());
			if (verb == "connected" || verb == "lconnected")
			{
				string uid = null;
				if (copy.GetField(ref uid, "uid")) joinedUid[room] = uid;
				Deliver(new SocketIOEvent(room.Length == 0 ? "connected" : room + " connected", copy));
			}
			else if (verb == "message")
			{
				var reply = new JSONObject(JSONObject.Type.OBJECT);
				reply.AddField("uid", joinedUid.TryGetValue(room, out var uid) ? uid : "0");
				reply.AddField("text", copy.GetField("text") ?? JSONObject.CreateStringObject(""));
				if (copy.HasField("stamp")) reply.AddField("stamp", copy.GetField("stamp"));
				reply.AddField("date", DateTime.Now.ToString("yyyy-M-d H:m:s", CultureInfo.InvariantCulture));
				Deliver(new SocketIOEvent(ev, reply));
			}
		}

		void Deliver(SocketIOEvent e) { queue.Add((Time.frameCount, () => Dispatch(e))); }

		void Dispatch(SocketIOEvent e)
		{
			if (!handlers.TryGetValue(e.name, out var list)) return;
			foreach (var h in list.ToArray())
			{
				try { h(e); }
				catch (Exception ex) { Debug.LogException(ex); }
			}
		}

		/// <summary>Delivers what was queued in earlier frames, in order.</summary>
		public void Update()
		{
			if (queue.Count == 0) return;
			int now = Time.frameCount;
			var due = queue.FindAll(q => q.frame < now);
			queue.RemoveAll(q => q.frame < now);
			foreach (var q in due) q.a();
		}
	}
}
