/*
 * Stored-data types: access levels, a value record, storage location flags and a keep-last,
 * largest or smallest policy.
 */
namespace NorneFen
{
    public enum DataAccessLevel
    {
        Private = 0,
        PublicFriends = 10,
        PublicAll = 20
    }

	public struct DataStorageValue
	{
		public bool valid;
		public DataAccessLevel accessLevel;
		public long time;
		public string parsed;
		public string rawData;
		public double number;
	}

	public enum DataStorageFlags
	{
		None = 0,
		Local = 1 << 0,
		/// <summary>
		/// Max is 3, which is Local | Network together.
		/// </summary>
		Network = 1 << 1,
		Max = 3
	}

	public enum DataStoragePolicy
	{
		None = 0,
		LastSaved,
		MaxValue,
		MinValue,
		Max
	}
}
