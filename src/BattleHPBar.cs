/// <summary>
/// A fighter's HP gauge: a bar that moves to the new HP fraction over a duration.
/// </summary>
public class BattleHPBar : TweenProgressColorBar
{
}
