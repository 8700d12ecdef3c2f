using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The colosseum result screen. Its views read the boot parameter and the class-up actions.
/// </summary>
public class ColosseumResult : MonoBehaviour
{
	/// <summary>
	/// What the result screen is opened with: the class result and the navi that comments on it.
	/// </summary>
	public class BootParam
	{
		public ColosseumData.ClassResultInfo classResultInfo;
		public int navi_id;
	}

	/// <summary>
	/// A class-up animation: the Spine bundle and object, the motion, the rank image and its
	/// sound effects.
	/// </summary>
	public class Action
	{
		public string assetName = string.Empty;
		public string objName = string.Empty;
		public string anim = string.Empty;
		public string evgname = string.Empty;
		public List<string> seids = new List<string>();
	}
}
