/*
 * Builds string keys for PUSHTYPE values: CONFIG:PUSH: followed by the enum member's name.
 */
using System;

internal static class PushTypeExt {
	public static string Name(this PUSHTYPE type) {
		return Enum.GetName(typeof(PUSHTYPE), type);
	}
	
	public static string KeyName(this PUSHTYPE type) {
		var key = "CONFIG:PUSH:" + Name(type);
		return key;
	}
}
