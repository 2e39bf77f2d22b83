/*
 * Adds a maximum beside each value, kept in maxValues at the same index as values. Init rebuilds
 * both arrays at zero, and an affector of the same type adds its maxima along with its values.
 */
using UnityEngine;

namespace NorneFen.GDK
{
	public abstract class PointContainerBase<T> : ValueContainerEnum<T>, IPointContainer where T : struct, System.IComparable, System.IFormattable, System.IConvertible
	{
		[HideInInspector()]
		public float[] maxValues = new float[0];
		public float[] maxPoints { get { return maxValues; } }
		
		protected PointContainerBase()
		{}

		protected override void _Init()
		{
			base._Init();

			maxValues	= new float[values.Length];
		}

		protected override void ApplyValues(ValueContainerBase affector)
		{
			base.ApplyValues(affector);

			// A point container of the same type adds its maxima as well as its values.
			if(affector.GetType() == GetType())
			{
				for(int i = 0;i < maxValues.Length;i++)
					maxValues[i] += ((PointContainerBase<T>)affector).maxValues[i];
			}
		}

		public void SetMaxValue(T valueType, float value)
		{
			SetMaxValue(valueType, value, null);
		}

		public void SetMaxValue(T valueType, float value, string dataName)
		{
			CheckInit();

			// CheckInit first makes sure the arrays exist; a data name, when given, is also passed
			// to UpdateData.
			maxValues[enumValueIndexes[valueType]] = value;
			
			if(string.IsNullOrEmpty(dataName) == false)
				UpdateData(dataName, value);
		}
	}
}
