/*
 * Holds str, dex and intel at index 0, 1 and 2, which TestPointContainer reads to raise its
 * maxima.
 */
using UnityEngine;

namespace NorneFen.GDK
{
	public class TestStatContainer : StatContainerBase<TestStat>
	{
		[DataObservable()]
		public float str
		{
			get { return values[0]; }
			set { SetValue(TestStat.STR, value, "str"); }
		}
		
		[DataObservable()]
		public float dex
		{
			get { return values[1]; }
			set { SetValue(TestStat.DEX, value, "dex"); }
		}
		
		[DataObservable()]
		public float intel
		{
			get { return values[2]; }
			set { SetValue(TestStat.INT, value, "intel"); }
		}
	}
}
