using System.Collections.Generic;

namespace CompositionData
{
	/// <summary>
	/// A character in the fusion replies (base, materials, result card): the list entry plus its
	/// experience, the experience it gives as a material, and the skill evolution marks that
	/// Composition.SetSkillEvoFlag sets.
	/// </summary>
	public class Char : CharacterListData.Char
	{
		public long exp;				// current experience
		public int matrexp;				// experience it gives as a material
		public bool skillEvoFlag;		// can evolve a skill of the base
		public bool pskillEvoFlag;		// can evolve an ability of the base

		/// <summary>
		/// The list fields are read by CharacterListData.Char; a present value that is not a
		/// number throws.
		/// </summary>
		public Char(IDictionary<string, object> data) : base(data)
		{
			object obj;
			if (data.TryGetValue("exp", out obj))
			{
				this.exp = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("matrexp", out obj))
			{
				this.matrexp = int.Parse(obj.ToString());
			}
		}
	}
}
