/*
 * A memberless Unity PropertyAttribute, usable as a marker for property drawers.
 */
using UnityEngine;
using NorneFen.Util;

namespace NorneFen.Network
{
	public class ClientAttribute : PropertyAttribute
	{
		
	}
}
