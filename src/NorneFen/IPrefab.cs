/*
 * Lets an object report whether it is a prefab.
 */
namespace NorneFen
{
	public interface IPrefab
	{
		bool isPrefab { get; }
	}
}
