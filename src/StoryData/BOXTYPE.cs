namespace StoryData {
	/// <summary>
	/// Shape of a line's speech box: a scenario command's "boxtype" number. NONE takes the
	/// speaking character's own box type.
	/// </summary>
	public enum BOXTYPE {
		NONE = 0,
		LEFT = 1,
		RIGHT = 2,
		SQUARE = 3,
	}
}
