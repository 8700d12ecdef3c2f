/*
 * Extends the composition card and accessory records with an isValid flag, which is parsed from
 * the "isvalid" entry of the same dictionary the base constructor reads.
 */
using System.Collections.Generic;

namespace ChangeRarityData
{
	/// <summary>
	/// カードデータ
	/// </summary>
	public class Char : CompositionData.Char
	{
		public bool		isValid;	//!< 有効/無効

		public Char(IDictionary<string, object> data) : base(data)
		{
			object objVal;
			// The flag is true only when the value parses to 1; a missing key leaves it false, and
			// a non-integer value makes int.Parse throw.
			if(data.TryGetValue("isvalid"     , out objVal))	isValid = int.Parse(objVal.ToString())==1;
		}
	}

	/// <summary>
	/// アクセサリーデータ
	/// </summary>
	public class Accessory : CompositionData.Accessory
	{
		public bool		isValid;		//!< 有効/無効

		public Accessory(IDictionary<string, object> data) : base(data)
		{
			object objVal;
			if(data.TryGetValue("isvalid"     , out objVal))	isValid = int.Parse(objVal.ToString())==1;
		}
	}
}
