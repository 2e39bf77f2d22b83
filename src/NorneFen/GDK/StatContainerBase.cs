/*
 * Stat container over enum T, with no members beyond ValueContainerEnum's.
 */
using UnityEngine;

namespace NorneFen.GDK
{
	public class StatContainerBase<T> : ValueContainerEnum<T> where T : struct, System.IComparable, System.IFormattable,  System.IConvertible
	{}
}
