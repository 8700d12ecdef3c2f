/*
 * Holds the widgets and the before-and-after level and experience values for one character's
 * experience gain after a battle; this script does not read or change them itself.
 */
using UnityEngine;

public class ColosseumExpItem : MonoBehaviour {
	public		CharacterIconBase	icon;

	public		TweenProgressValue	slider;

	public		UILabel				getExpLabel;

	public		UILabel				expLabel;

	public		UILabel				levelLabel;

	public		GameObject			container;

	public		GameObject			infomation;

	/// <summary>
	/// The remaining fields are set by code at runtime and are hidden from the Inspector.
	/// </summary>
	[HideInInspector]
	public		int					cur_level;

	[HideInInspector]
	public		int					prev_level;

	[HideInInspector]
	public		int					get_exp;

	[HideInInspector]
	public		long				prev_exp;

	[HideInInspector]
	public		long				prev_exp_max;

	[HideInInspector]
	public		int					next_level;

	[HideInInspector]
	public		long				next_exp;

	[HideInInspector]
	public		long				next_exp_max;

	[HideInInspector]
	public		int					level_max;

	[HideInInspector]
	public		bool				chgexp;

	[HideInInspector]
	public		bool				fin;

	[HideInInspector]
	public		bool				popup;
}
