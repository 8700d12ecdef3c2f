/// <summary>
/// What a scene does with the background, header and footer when it starts: Auto* animate,
/// Show/Hide switch at once, None leaves them as they are.
/// </summary>
public enum SceneOperation
{
	None,
	AutoTrue,
	AutoFalse,
	Show,
	Hide,
}
