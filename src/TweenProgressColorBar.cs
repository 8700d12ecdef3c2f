/// <summary>
/// The battle's turn bar: the fill of the sprite on its object, moved to a value over a duration
/// as TweenProgressFillEx does.
/// </summary>
public class TweenProgressColorBar : TweenProgressFillEx {
}
