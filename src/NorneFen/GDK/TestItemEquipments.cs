/*
 * Equipment set over TestEquipSlot that accepts any item in any slot.
 */
using UnityEngine;

namespace NorneFen.GDK
{
	public class TestItemEquipments : ItemEquipmentsEnum<TestEquipSlot>
	{
		public override bool IsEquippable(TestEquipSlot equipSlot, ItemTemplate itemTemplate)
		{
			return true;
		}
	}
}
