/*
 * Weather effects: none, rain or snow; Max ends the range.
 */
namespace PopStarArcade
{
	public enum WeatherEffect
	{
		None = 0,
		Rain,
		Snow,
		Max
	}
}
