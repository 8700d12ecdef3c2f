/// <summary>
/// Message box of the guild screens: PopupMessageDialog, whose OK button is wired to OnTapOk here.
/// </summary>
public class GuildMessageDialog : PopupMessageDialog
{
	public void OnTapOk()
	{
		OnTap();
	}
}
