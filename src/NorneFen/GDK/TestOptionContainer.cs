/*
 * Exposes damage and defense as the values at index 0 and 1, so those must be TestOption's first
 * two members.
 */
using UnityEngine;

namespace NorneFen.GDK
{
	public class TestOptionContainer : OptionContainerBase<TestOption>
	{
		[DataObservable()]
		public float damage
		{
			get { return values[0]; }
			set { SetValue(TestOption.Damage, value, "damage"); }
		}
		
		[DataObservable()]
		public float defense
		{
			get { return values[1]; }
			set { SetValue(TestOption.Defense, value, "defense"); }
		}
	}
}
