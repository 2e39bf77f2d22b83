/*
 * Notified with the new integer level when a performance option changes.
 */
namespace NorneFen
{
	public interface IPerfHandler
	{
		void OnOptionChanged(int optionLevel);
	}
}
