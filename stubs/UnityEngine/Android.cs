// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass; Unity engine). There is
// no Android: calls do nothing and return defaults, except the activity's platform sign-in
// (showJalsaFenLogin), which answers as the plugin does, with a Unity message to the game:
// UnitySendMessage("DataManager", "OnZalvanorLogin", "<id>,<key>").
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		// The stand-in sign-in's account: the ID and key it answers with.
		internal const string SignInId = "100001";
		internal const string SignInKey = "local-key";

		internal readonly string className;
		internal bool isActivity;

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public void Call(string methodName, params object[] args)
		{
			if (isActivity && methodName == "showJalsaFenLogin")
				Deferred.Post(() => UnitySendMessage("DataManager", "OnZalvanorLogin", SignInId + "," + SignInKey));
		}
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T GetStatic<T>(string fieldName)
		{
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject("android.app.Activity") { isActivity = true };
			return default(T);
		}
		public void SetStatic<T>(string fieldName, T val) { }
		public void Dispose() { }

		/// <summary>What the Android plugin's UnitySendMessage does: a message to the active object of that name.</summary>
		static void UnitySendMessage(string objectName, string methodName, string message)
		{
			var go = GameObject.Find(objectName);
			if (go == null) { Debug.LogWarning("SendMessage: object " + objectName + " not found!"); return; }
			go.SendMessage(methodName, message, SendMessageOptions.DontRequireReceiver);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
