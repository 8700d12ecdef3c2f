namespace GuildBattle
{
	/// <summary>
	/// A view that can be told its data has changed.
	/// </summary>
	public interface IUpdate
	{
		void OnUpdateData();
	}
}
