/*
 * Option container over enum T, adding nothing to ValueContainerEnum's behavior.
 */
using UnityEngine;

namespace NorneFen.GDK
{
	public class OptionContainerBase<T> : ValueContainerEnum<T> where T : struct, System.IComparable, System.IFormattable,  System.IConvertible
	{}
}
