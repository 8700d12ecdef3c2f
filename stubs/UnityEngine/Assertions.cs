// Stand-in for UnityEngine.Assertions (Unity engine): a failed assertion is logged as an error
// (or thrown, with Assert.raiseExceptions), as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
	}

	public static class Assert
	{
		public static bool raiseExceptions = false;

		static void Fail(string message, string userMessage)
		{
			var e = new AssertionException(message, userMessage);
			if (raiseExceptions) throw e;
			Debug.LogError("Assertion failed: " + e.Message);
		}
		public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
		public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
		public static void IsNull(object value, string message = null) { if (!(value == null || value is Object o && o == null)) Fail("Value was not Null", message); }
		public static void IsNotNull(object value, string message = null) { if (value == null || value is Object o && o == null) Fail("Value was Null", message); }
		public static void AreEqual<T>(T expected, T actual, string message = null) { if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are not equal. Expected: " + expected + " == " + actual, message); }
		public static void AreNotEqual<T>(T expected, T actual, string message = null) { if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are equal. Expected: " + expected + " != " + actual, message); }
	}
}
