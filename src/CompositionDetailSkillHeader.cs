/*
 * Holds four public label references, serialized by Unity; no logic.
 */
using UnityEngine;

public class CompositionDetailSkillHeader : MonoBehaviour {
	public UILabel _title;
	public UILabel _skill;
	public UILabel _gran_rate;
	public UILabel _coin_rate;
}
