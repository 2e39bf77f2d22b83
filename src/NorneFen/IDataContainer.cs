/*
 * Data source contract: names its fields and updates all, one, a given value, or a delayed, timed
 * numeric transition.
 */
namespace NorneFen
{
	public interface IDataContainer
	{
		DataManager.DataClass dataClass { get; }

		string[] dataNames { get; }
		void UpdateData();
		void UpdateData(string dataName);
		void UpdateData(string dataName, object dataValue);
		void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration);
	}
}
