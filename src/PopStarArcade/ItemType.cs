/*
 * Item kinds from Game through Resurrect; Max ends the range.
 */
namespace PopStarArcade
{
    public enum ItemType
    {
        None = 0,
		Game,
		Retry,
		Save,
		Coin,
		Heart,
		Resurrect,
		Max
    }
}
