using UnityEngine;

/// <summary>
/// One row of a VariableList: its own height (size) and offset (pos), and Init fills a row object
/// with it.
/// </summary>
public interface IVariableListItem
{
	int size { get; }

	float pos { get; }

	void Init(GameObject go);
}
