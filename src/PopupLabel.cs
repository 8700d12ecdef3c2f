/// <summary>
/// A label that pops up after delay seconds (for example "Lv UP!!"), plays its tweens and goes
/// away when they call OnHide: the same pop as BattleMiss.
/// </summary>
public class PopupLabel : BattleMiss
{
}
