/*
 * A point container for HP, MP, AP and AC, indexed 0 to 3, with a current and a maximum value for
 * each. Stat and option containers feed only the maxima, while an affector of the same type goes
 * through the base and adds both.
 */
using UnityEngine;

namespace NorneFen.GDK
{
	public class TestPointContainer : PointContainerBase<TestPoint>
	{
		[DataObservable()]
		public float maxHp
		{
			get { return maxValues[0]; }
			set { SetMaxValue(TestPoint.HP, value, "maxHp"); }
		}
		
		[DataObservable()]
		public float maxMp
		{
			get { return maxValues[1]; }
			set { SetMaxValue(TestPoint.MP, value, "maxMp"); }
		}
		
		[DataObservable()]
		public float maxAp
		{
			get { return maxValues[2]; }
			set { SetMaxValue(TestPoint.AP, value, "maxAp"); }
		}

		[DataObservable()]
		public float maxAc
		{
			get { return maxValues[3]; }
			set { SetMaxValue(TestPoint.AC, value, "maxAc"); }
		}

		[DataObservable()]
		public float hp
		{
			get { return values[0]; }
			set { SetValue(TestPoint.HP, value, "hp"); }
		}
		
		[DataObservable()]
		public float mp
		{
			get { return values[1]; }
			set { SetValue(TestPoint.MP, value, "mp"); }
		}
		
		[DataObservable()]
		public float ap
		{
			get { return values[2]; }
			set { SetValue(TestPoint.AP, value, "ap"); }
		}
		
		[DataObservable()]
		public float ac
		{
			get { return values[3]; }
			set { SetValue(TestPoint.AC, value, "ac"); }
		}
		
		public override void InitType()
		{
			base.InitType();

			mAffectorTypes.Add(typeof(TestStatContainer));
			mAffectorTypes.Add(typeof(TestOptionContainer));
		}

		protected override void ApplyValues(ValueContainerBase affector)
		{
			if(affector is TestStatContainer)
			{
				TestStatContainer	stat	= (TestStatContainer)affector;

				// Each sum goes through the property setter, so it also reaches SetMaxValue with
				// its data name. With str 10, dex 4 and intel 6 this adds 10 to maxHp, 6 to maxMp,
				// 10 to maxAp and 4 to maxAc.
				maxHp	+= stat.str;
				maxMp	+= stat.intel;
				maxAp	+= stat.str;
				maxAc	+= stat.dex;
			}
			else if(affector is TestOptionContainer)
			{
				TestOptionContainer	option	= (TestOptionContainer)affector;

				maxAp	+= option.damage;
				maxAc	+= option.defense;
			}
			else
			{
				base.ApplyValues(affector);
			}
		}
	}
}
