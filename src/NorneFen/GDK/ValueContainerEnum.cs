/*
 * Maps each value and name of the enum T to its position in Enum.GetValues order, in static tables
 * shared by every container of the same T. InitType fills them and typeInitialized tells whether
 * it has run; SetValue calls CheckInit, then stores a float in the slot of an enum value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace NorneFen.GDK
{
	/// <summary>
	/// A value container with one value per value of the enum T, indexed in Enum.GetValues order.
	/// Containers of the types in mAffectorTypes may affect it besides its own type.
	/// </summary>
	public abstract class ValueContainerEnum<T> : ValueContainerBase where T : struct, IComparable, IFormattable, IConvertible
	{
		private static Dictionary<T, int> mEnumValueIndexes = new Dictionary<T, int>();
		private static Dictionary<string, int> mEnumNameIndexes = new Dictionary<string, int>();

		private static Array mEnumValues;
		private static string[] mEnumNames;
		protected static HashSet<Type> mAffectorTypes = new HashSet<Type>();

		public override bool typeInitialized				{ get { return mEnumValues != null && mEnumNames != null; } }

		public override Array enumValues				{ get { return mEnumValues; } }
		public override string[] enumNames				{ get { return mEnumNames; } }
		public override Dictionary<string, int> enumNameIndexes	{ get { return mEnumNameIndexes; } }
		public Dictionary<T, int> enumValueIndexes				{ get { return mEnumValueIndexes; } }

		public override void InitType()
		{
			if(typeof(T).IsEnum == false)
			{
				Debug.LogException(new System.Exception("ValueContainerEnum.Init() exception : '" + typeof(T).ToString() + "' is not Enum !!!"));
			}

			mEnumValues	= Enum.GetValues(typeof(T));
			mEnumNames	= Enum.GetNames(typeof(T));

			// Clearing first lets InitType run again without Add throwing on keys already present;
			// for an enum {A, B} the tables become A→0, B→1 and "A"→0, "B"→1.
			mEnumValueIndexes.Clear();
			mEnumNameIndexes.Clear();

			for(int i = 0;i < mEnumValues.Length;i++)
			{
				mEnumValueIndexes.Add((T)mEnumValues.GetValue(i), i);
				mEnumNameIndexes.Add(mEnumNames[i], i);
			}
		}

		public override bool CanBeAffector(Type affectorType)
		{
			return base.CanBeAffector(affectorType) || mAffectorTypes.Contains(affectorType);
		}

		public void SetValue(T valueType, float value, string dataName)
		{
			CheckInit();

			// A T value that is not declared in the enum has no index, so this lookup throws
			// KeyNotFoundException.
			values[enumValueIndexes[valueType]] = value;

			// A null or empty name stores the value without publishing it.
			if(string.IsNullOrEmpty(dataName) == false)
				UpdateData(dataName, value);
		}
	}
}
