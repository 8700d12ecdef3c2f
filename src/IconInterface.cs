using UnityEngine;

/// <summary>
/// A selectable icon of the lists (character, accessory, book, list row): what the selection
/// screens do with whichever icon was tapped.
/// </summary>
public interface IconInterface {

	GameObject gameObject { get; }

	Transform transform { get; }

	T GetComponent<T>();

	/// <summary>Marks the icon as selected, showing number (flashing the mark when asked).</summary>
	void SelectMark(int number, bool flash = false, float time = 1.0f);

	void DeselectMark();

	bool IsSelected();

	bool IsDisable();

	/// <summary>Redraws the icon from its data when the data has changed.</summary>
	void Redraw();
}
