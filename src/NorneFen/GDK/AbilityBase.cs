/*
 * Empty serializable class with no members, data or behavior.
 */
using System;
using UnityEngine;

namespace NorneFen.GDK
{
	[Serializable]
	public class AbilityBase
	{}
}
