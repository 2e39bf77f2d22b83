/*
 * Toggles its Toggler by comparing an observed data value with targetValue. In play mode,
 * OnInitialize registers with dataContainer for dataName, and OnDestroy unregisters through
 * DataManager. Each OnUpdateData converts targetValue to the value's type, compares the two, and
 * toggles on the chosen Comparer's result, or to defaultShow for null.
 */
using UnityEngine;
using System.Collections;
using System;

namespace NorneFen {
	public class DataToggler : Toggler, IDataObserver {
		public enum Comparer {
			Equal,
			NotEqual,
			Less,
			LessOrEqual,
			More,
			MoreOrEqual,

			/// <summary>
			/// Max has no case in the switch, so it always yields false.
			/// </summary>
			Max,
		}
		
		public DataContainer dataContainer;
		[HideInInspector]
		public string dataName;
		public Comparer comparer;
		public string targetValue;
		
		protected override void OnInitialize() {
			base.OnInitialize();
			
			if (!Application.isPlaying) {
				return;
			}
			
			if (dataContainer != null) {
				dataContainer.RegisterObserver(dataName, this);
			}
		}
		
		protected virtual void OnDestroy() {
			if (!Application.isPlaying) {
				return;
			}
			
			if (ManagerBase<DataManager>.instance) {
				ManagerBase<DataManager>.instance.UnregisterObserver(this);
			}
		}
		
		#region IDataObserver

		public void OnUpdateData(IDataContainer container, string dataName, object dataValue, Type dataType) {
			if (!Application.isPlaying) {
				return;
			}
			
			if (debug) {
				Debug.Log ("DataToggler.OnUpdateData ("+name+") : '" + dataName + "' - '" + (dataValue == null ? "null" : dataValue.ToString ()) + "'");		
			}
		
			if (dataValue == null) {
				Toggle(defaultShow);
				return;
			}
			
			// Enums compare by member name, so targetValue holds the name rather than a number.
			if (dataType.IsSubclassOf(typeof(Enum))) {
				dataValue = dataValue.ToString();
				dataType = dataValue.GetType();
			}
			
			IComparable p1 = dataValue as IComparable;
			// Parsing targetValue into the data's type makes the order numeric for numbers, e.g.
			// "10" ranks above 9 for an int.
			IComparable p2 = Convert.ChangeType(targetValue, dataType) as IComparable;
			int result = p1.CompareTo(p2);
			
			bool match = false;
			
			switch (comparer) {
				case Comparer.Equal: match = result == 0; break;
				case Comparer.NotEqual: match = result != 0; break;
				case Comparer.Less: match = result < 0; break;
				case Comparer.LessOrEqual: match = result <= 0; break;
				case Comparer.More: match = result > 0; break;
				case Comparer.MoreOrEqual: match = result >= 0; break;
			}

			Toggle(match);
		}
		#endregion
	}
}
