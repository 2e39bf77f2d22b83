/*
 * Keeps which observers watch which member of which container and pushes values to them. A
 * DataClass per type, cached in a static dictionary, reads members by reflection and lists those
 * marked [DataObservable]. Notify delivers a value to one member's observers and drops destroyed
 * Unity observers. UpdateData either reads the current value or passes one in. Animated updates
 * are stored and stepped each frame by Update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace NorneFen
{
	/// <summary>
	/// Data binding: keeps who observes which member of which container and pushes the values to
	/// them. Containers may be components or plain objects and are told apart by reference.
	/// </summary>
	public class DataManager : ManagerBase<DataManager>
	{
		/// <summary>
		/// What DataManager knows of one container type: its members by name, and the names of
		/// those marked [DataObservable].
		/// </summary>
		public class DataClass
		{
			/// <summary>
			/// Only instance members are read, public or not; static members are never listed.
			/// </summary>
			const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			private readonly Type mType;
			private readonly string[] mDataNames;
			private readonly Dictionary<string, MemberInfo> mMembers = new Dictionary<string, MemberInfo>();

			public DataClass(Type type)
			{
				mType = type;
				List<string> names = new List<string>();
				foreach (MemberInfo member in type.GetMembers(Flags))
				{
					// Only fields and properties are kept. If two members share a name, the first
					// one returned wins and later ones are skipped.
					if (!(member is FieldInfo || member is PropertyInfo) || mMembers.ContainsKey(member.Name))
						continue;
					mMembers.Add(member.Name, member);
					// The attribute is looked up with inheritance on, so an attribute declared
					// higher in the hierarchy also counts.
					if (member.IsDefined(typeof(DataObservable), true))
						names.Add(member.Name);
				}
				mDataNames = names.ToArray();
			}

			public string[] dataNames {
				get { return mDataNames; }
			}

			/// <summary>
			/// The declared type of the member, or the value's own type for an unknown name.
			/// </summary>
			public Type GetDataType(string dataName, object dataValue)
			{
				MemberInfo member;
				if (mMembers.TryGetValue(dataName, out member))
					return member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
				// Example: for an unknown name with the value 5, the type is int; with null it is
				// object.
				return dataValue == null ? typeof(object) : dataValue.GetType();
			}

			public object GetValue(object container, string dataName)
			{
				MemberInfo member;
				if (!mMembers.TryGetValue(dataName, out member))
					return null;
				if (member is FieldInfo)
					return ((FieldInfo)member).GetValue(container);
				PropertyInfo prop = (PropertyInfo)member;
				// A write-only property or an indexer gives null.
				return prop.CanRead && prop.GetIndexParameters().Length == 0 ? prop.GetValue(container, null) : null;
			}
		}

		/// <summary>
		/// A value counting from one number to another after a delay.
		/// </summary>
		class Animation
		{
			public IDataContainer container;
			public string dataName;
			public double fromValue, toValue;
			public float startTime, duration;
		}

		/// <summary>
		/// Shared by every DataManager and keyed by the runtime type, so subclasses get their own
		/// entry.
		/// </summary>
		static readonly Dictionary<Type, DataClass> sDataClasses = new Dictionary<Type, DataClass>();

		/// <summary>
		/// Keys are compared by reference, so two containers that are Equal are still kept apart.
		/// </summary>
		readonly Dictionary<IDataContainer, Dictionary<string, List<IDataObserver>>> mObservers =
			new Dictionary<IDataContainer, Dictionary<string, List<IDataObserver>>>(ReferenceEqualityComparer.Instance);
		readonly List<Animation> mAnimations = new List<Animation>();

		public DataClass GetDataClass(IDataContainer container)
		{
			DataClass dataClass;
			Type type = container.GetType();
			if (!sDataClasses.TryGetValue(type, out dataClass))
				sDataClasses.Add(type, dataClass = new DataClass(type));
			return dataClass;
		}

		void Notify(IDataContainer container, string dataName, object dataValue)
		{
			Dictionary<string, List<IDataObserver>> byName;
			List<IDataObserver> observers;
			// If nobody observes this container and member, nothing is read or sent.
			if (!mObservers.TryGetValue(container, out byName) || !byName.TryGetValue(dataName, out observers))
				return;
			Type dataType = GetDataClass(container).GetDataType(dataName, dataValue);
			// Looping over a copy lets the list change during callbacks. The Contains check skips
			// an observer that an earlier callback removed.
			foreach (IDataObserver observer in observers.ToArray())
			{
				// An observer destroyed without unregistering is dropped.
				if (observer is UnityEngine.Object && !(observer as UnityEngine.Object))
					observers.Remove(observer);
				else if (observers.Contains(observer))
					observer.OnUpdateData(container, dataName, dataValue, dataType);
			}
		}

		/// <summary>
		/// Only [DataObservable] members are pushed, each with its current value.
		/// </summary>
		public void UpdateData(IDataContainer container)
		{
			foreach (string dataName in GetDataClass(container).dataNames)
				UpdateData(container, dataName);
		}

		public void UpdateData(IDataContainer container, string dataName)
		{
			Notify(container, dataName, GetDataClass(container).GetValue(container, dataName));
		}

		public void UpdateData(IDataContainer container, string dataName, object dataValue)
		{
			Notify(container, dataName, dataValue);
		}

		public void UpdateData(IDataContainer container, string dataName, double fromValue, double toValue, float delay, float duration)
		{
			// A new animation replaces any running one for the same container and member. == on
			// the interface type compares references.
			mAnimations.RemoveAll(a => a.container == container && a.dataName == dataName);
			Animation animation = new Animation();
			animation.container = container;
			animation.dataName = dataName;
			animation.fromValue = fromValue;
			animation.toValue = toValue;
			// The delay counts from the current frame time.
			animation.startTime = Time.time + delay;
			animation.duration = duration;
			mAnimations.Add(animation);
		}

		void Update()
		{
			foreach (Animation a in mAnimations.ToArray())
			{
				if (Time.time < a.startTime)
					continue;
				// Example: from 0 to 100 with delay 1 and duration 2, started at time 5, it starts
				// at 6. At 7 the factor is 0.5 and 50 is sent; at 8 the factor is 1 and 100 is
				// sent. A duration of 0 sends toValue at once when the delay ends.
				float factor = a.duration > 0f ? Mathf.Clamp01((Time.time - a.startTime) / a.duration) : 1f;
				// The animation is removed before its last Notify, so the final value is still
				// sent, and sent only once.
				if (factor >= 1f)
					mAnimations.Remove(a);
				Notify(a.container, a.dataName, a.fromValue + (a.toValue - a.fromValue) * factor);
			}
		}

		/// <summary>
		/// The new observer is given the current value at once.
		/// </summary>
		public void RegisterObserver(IDataContainer container, string dataName, IDataObserver observer)
		{
			Dictionary<string, List<IDataObserver>> byName;
			if (!mObservers.TryGetValue(container, out byName))
				mObservers.Add(container, byName = new Dictionary<string, List<IDataObserver>>());
			List<IDataObserver> observers;
			if (!byName.TryGetValue(dataName, out observers))
				byName.Add(dataName, observers = new List<IDataObserver>());
			if (!observers.Contains(observer))
				observers.Add(observer);
			object dataValue = GetDataClass(container).GetValue(container, dataName);
			observer.OnUpdateData(container, dataName, dataValue, GetDataClass(container).GetDataType(dataName, dataValue));
		}

		public void UnregisterObserver(IDataContainer container, string dataName, IDataObserver observer)
		{
			Dictionary<string, List<IDataObserver>> byName;
			List<IDataObserver> observers;
			if (mObservers.TryGetValue(container, out byName) && byName.TryGetValue(dataName, out observers))
				observers.Remove(observer);
		}

		/// <summary>
		/// Removes the observer from every container and member, leaving any emptied lists in
		/// place.
		/// </summary>
		public void UnregisterObserver(IDataObserver observer)
		{
			foreach (Dictionary<string, List<IDataObserver>> byName in mObservers.Values)
				foreach (List<IDataObserver> observers in byName.Values)
					observers.Remove(observer);
		}

		/// <summary>
		/// Moves what was registered on oldContainer (a prefab, or nothing) to newContainer.
		/// </summary>
		public void ReplaceDataContainer(IDataContainer oldContainer, IDataContainer newContainer)
		{
			Dictionary<string, List<IDataObserver>> byName;
			// Does nothing for a null old container, the same container, or one with nothing
			// registered.
			if (oldContainer == null || oldContainer == newContainer || !mObservers.TryGetValue(oldContainer, out byName))
				return;
			// Each moved observer is registered on the new container and at once gets that
			// container's value.
			mObservers.Remove(oldContainer);
			foreach (KeyValuePair<string, List<IDataObserver>> pair in byName)
				foreach (IDataObserver observer in pair.Value)
					RegisterObserver(newContainer, pair.Key, observer);
		}
	}
}
