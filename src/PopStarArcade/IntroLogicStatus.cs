/*
 * Intro states: power wait, boot, check, reset, coin wait, then Done.
 */
namespace PopStarArcade
{
	public enum IntroLogicStatus
	{
		None = 0,
		WaitingPower,
		Booting,
		Checking,
		Resetting,
		WaitingCoin,
		Done,
		Max
	}
}
