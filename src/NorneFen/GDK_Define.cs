#if UNITY_EDITOR
#define PRIMITIVE
#endif

using UnityEngine;
using NorneFen.Util;

namespace NorneFen
{	
	namespace GDK
	{
	    public interface IPointContainer
		{
			float[] maxPoints { get; }
		}

		public enum TestPoint
		{
			HP,
			MP,
			AP,
			AC
		}

		public enum TestStat
		{
			STR,
			DEX,
			INT
		}

		public enum TestEquipSlot
		{
			LeftHand,
			RightHand,
			Armor
		}

		public enum TestOption
		{
			Damage,
			Defense
		}
	}
}
