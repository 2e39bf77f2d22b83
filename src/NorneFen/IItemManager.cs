/*
 * Adds, removes and looks up ItemInstance objects, with lookups keyed by a guid string.
 */
namespace NorneFen
{
	namespace GDK
	{
		public interface IItemManager
		{
			void AddItemInstance(ItemInstance itemInstance);
			void RemoveItemInstance(ItemInstance itemInstance);
			ItemInstance FindItemInstance(string guid);
		}
	}
}
