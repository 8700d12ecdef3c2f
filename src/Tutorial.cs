using UnityEngine;

/// <summary>
/// The tutorial scene. Its phase comes with the login reply: 0 is done, 1 to 13 are the steps and
/// anything later is the end phase.
/// </summary>
public class Tutorial : MonoBehaviour
{
	public enum PHASE
	{
		DONE = 0,
		PHASE_1, PHASE_2, PHASE_3, PHASE_4, PHASE_5, PHASE_6, PHASE_7,
		PHASE_8, PHASE_9, PHASE_10, PHASE_11, PHASE_12, PHASE_13,
		ENDPHASE,
	}

	/// <summary>The opening movie kept in the temporary cache folder.</summary>
	public const string openingMovieFileName = "opening.mp4";
}
