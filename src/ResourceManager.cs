/// <summary>
/// Holds whether the data tables may be read for the profile parts (EnableGetData).
/// </summary>
public class ResourceManager : MonoSingleton<ResourceManager>
{
	public bool EnableGetData = false;
}
