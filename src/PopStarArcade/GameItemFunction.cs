/*
 * Effects a game item can perform, such as undo, shuffle or paint.
 */
namespace PopStarArcade
{
	public enum GameItemFunction
	{
		None = 0,
		Undo,
		Shuffle,
		Hammer,
		Tilt,
		Refresh,
		Paint,
		Max
	}
}
