// Stand-in for UnityEngine.Debug (Unity engine): prints, and tells Engine.Logged.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(LogType type, object message)
		{
			var text = message == null ? "Null" : message.ToString();
			Engine.Log(type, text);
		}
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		/// <summary>
		/// The context object is ignored here; Unity uses it to link the message to that object.
		/// </summary>
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
	}
}
