// Stand-in for NGUI's AnimationOrTween enums (NGUI, outside code).
namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
}
