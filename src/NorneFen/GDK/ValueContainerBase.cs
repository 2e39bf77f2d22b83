/*
 * Keeps one float per enum member and sums these along a graph of affector-to-affectee links. In
 * play mode Awake copies the serialized affectors and affectees lists into hash sets, AffectsTo
 * and UnAffectsTo change those sets on both sides, and marking a container dirty spreads to
 * everything downstream. Update then rebuilds a dirty container by zeroing it, refreshing each
 * affector and adding its values in. In edit mode Update only keeps the arrays sized, and
 * CheckRecursion and CheckAffectorType test the serialized lists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace NorneFen.GDK
{
	[ExecuteInEditMode()]
	public abstract class ValueContainerBase : DataContainer
	{
		[HideInInspector()]
		public float[] values      = new float[0];
		/// <summary>
		/// The serialized lists are read only by Awake and the check methods; links made through
		/// AffectsTo don't change them.
		/// </summary>
		public List<ValueContainerBase> affectees = new List<ValueContainerBase>();
		public List<ValueContainerBase> affectors = new List<ValueContainerBase>();

		private HashSet<ValueContainerBase> mAffectees = new HashSet<ValueContainerBase>();
		private HashSet<ValueContainerBase> mAffectors = new HashSet<ValueContainerBase>();

		private bool mDirty;
		/// <summary>
		/// Setting dirty spreads to the runtime affectees set recursively, so a cycle there
		/// recurses without end.
		/// </summary>
		public bool dirty			{ get { return mDirty; } set { mDirty = value; if(mDirty == true) { foreach(var affectee in mAffectees) affectee.dirty = true; } } }

		public abstract bool typeInitialized				{ get;}
		public abstract Array enumValues				{ get;}
		public abstract string[] enumNames				{ get;}
		public abstract Dictionary<string, int> enumNameIndexes	{ get;}

		public abstract void InitType();

		protected ValueContainerBase()
		{}

		protected virtual void _Init()
		{}

		/// <summary>
		/// By default only the same concrete type can feed values in.
		/// </summary>
		public virtual bool CanBeAffector(Type affectorType)
		{
			return (GetType() == affectorType);
		}

		////////////////////////////
		///
		/// Unity
		/// 

		protected virtual void Awake()
		{
			CheckInit();

			if(Application.isPlaying == true)
			{
				// Outside play mode the runtime sets stay as built, empty unless AffectsTo was
				// called.
				mAffectors = new HashSet<ValueContainerBase>(affectors);
				mAffectees = new HashSet<ValueContainerBase>(affectees);
			}
		}

		protected virtual void Update()
		{
			if (Application.isPlaying)
				{if(dirty) UpdateValues();}
			else
				CheckInit();
		}

		
		////////////////////////////
		///
		/// Init
		/// 

		public void Init()
		{
			// Every recompute starts from zero, so values written straight into a container that
			// has affectors are lost on its next update.
			values = new float[enumValues.Length];

			_Init();
		}
		
		////////////////////////////
		///
		/// Operations
		/// 

		public void _AddAffector(ValueContainerBase affector)
		{
			mAffectors.Add(affector);
		}

		public void _RemoveAffector(ValueContainerBase affector)
		{
			mAffectors.Remove(affector);
		}
		
		public void _AddAffectee(ValueContainerBase affectee)
		{
			mAffectees.Add(affectee);
		}
		
		public void _RemoveAffectee(ValueContainerBase affectee)
		{
			mAffectees.Remove(affectee);
		}

		public void AffectsTo(ValueContainerBase affectee)
		{
			// A rejected link is only logged, and neither side changes.
			if(affectee.CanBeAffector(GetType()) == false)
			{
				Debug.LogException(new System.Exception("ValueContainerBase.CheckAffectorType() exception : '" + this.GetType().ToString() + "' can't be affector of '" + affectee.GetType().ToString() + " !!!"));
				return;
			}

			_AddAffectee(affectee);
			affectee._AddAffector(this);
			affectee.dirty = true;
		}

		public void UnAffectsTo(ValueContainerBase affectee)
		{
			_RemoveAffectee(affectee);
			affectee._RemoveAffector(this);
			affectee.dirty = true;
		}

		public void UpdateValues()
		{
			UpdateValues(true);
		}

		public void UpdateValues(bool force)
		{
			// Forcing sets dirty, which also marks every affectee below this container.
			if(force) dirty = true;

			// A container with no affectors keeps its own values, e.g. a stat set to 10 stays 10;
			// it is only marked clean.
			if(mAffectors.Count == 0 || !dirty)
			{
				dirty = false;
				return;
			}

			Init();

			// Each affector is refreshed first, forced, so a chain rebuilds from its sources;
			// same-type values then add up index by index, e.g. [1,2] and [3,0] give [4,2].
			foreach(ValueContainerBase affector in mAffectors)
			{
				affector.UpdateValues();

				ApplyValues(affector);
			}
			
			// Cleared last, because refreshing an affector sets this container dirty again through
			// that affector's affectees.
			dirty = false;
		}

		protected virtual void ApplyValues(ValueContainerBase affector)
		{
			if(affector.GetType() != GetType())
			{
				Debug.LogException(new System.Exception("ValueContainerBase.ApplyValues() exception : affectee '" + GetType().ToString() + "' / affector '" + affector.GetType().ToString() + "' different types !!!"));
				return;
			}

			for(int i = 0;i < values.Length;i++)
			{
				values[i] += affector.values[i];
			}
		}

		////////////////////////////
		///
		/// Utils
		/// 
		
		public void CheckInit()
		{
			if(!typeInitialized)
				InitType();

			if(values.Length == 0)
				Init();
		}

		/// <summary>
		/// Walks the serialized lists depth first, toward affectees when reverse is set and toward
		/// affectors otherwise, and returns false at the first path that reaches parent.
		/// </summary>
		public bool CheckRecursion(ValueContainerBase parent, bool reverse)
		{
			if(reverse)
			{
				foreach(ValueContainerBase affectee in affectees)
				{
					// Entries that convert to false, such as nulls, are skipped.
					if(affectee == false)
						continue;

					if(affectee == parent)
					{
						Debug.LogException(new System.Exception("ValueContainerBase.Update() exception : infinite recursion detected '" + this.name + "', '" + parent.name + "' !!!"));
						return false;
					}

					if(affectee.CheckRecursion(parent, reverse) == false)
						return false;
				}
			}
			else
			{
				foreach(ValueContainerBase affector in affectors)
				{
					if(affector == false)
						continue;
					
					if(affector == parent)
					{
						Debug.LogException(new System.Exception("ValueContainerBase.Update() exception : infinite recursion detected '" + this.name + "', '" + parent.name + "' !!!"));
						return false;
					}
					
					if(affector.CheckRecursion(parent, reverse) == false)
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Checks the serialized lists in both directions and stops at the first pair whose types
		/// can't link, skipping nulls.
		/// </summary>
		public bool CheckAffectorType()
		{
			foreach(ValueContainerBase affector in affectors)
			{
				if(affector == null)
					continue;
				
				if(CanBeAffector(affector.GetType()) == false)
				{
					Debug.LogException(new System.Exception("ValueContainerBase.CheckAffectorType() exception : '" + affector.GetType().ToString() + "' can't be affector of '" + this.GetType().ToString() + " !!!"));
					return false;
				}
			}
			
			foreach(ValueContainerBase affectee in affectees)
			{
				if(affectee == null)
					continue;

				if(affectee.CanBeAffector(GetType()) == false)
				{
					Debug.LogException(new System.Exception("ValueContainerBase.CheckAffectorType() exception : '" + affectee.GetType().ToString() + "' can't be affectee of '" + this.GetType().ToString() + " !!!"));
					return false;
				}
			}

			return true;
		}

		public void CheckValidation()
		{ }

		/// <summary>
		/// True only for this same object.
		/// </summary>
		public bool isMatch(ValueContainerBase other)
		{
			return other == this;
		}

		/// <summary>
		/// Zero values are left out; FromJSON starts from Init, so they come back as zero.
		/// </summary>
		public Dictionary<string, object> ToJSON()
		{
			Dictionary<string, object> dict	= new Dictionary<string, object>();

			for(int i = 0;i < values.Length;i++)
			{
				if(values[i] == 0)
					continue;

				dict.Add(enumNames[i], values[i]);
			}

			return dict;
		}
		
		public bool FromJSON(Dictionary<string, object> dict)
		{
			bool fromJsonSuccess	= true;

			Init();
			
			foreach(var pair in dict)
			{
				int valueIndex;
				
				// An unknown name makes the result false, but the rest still load.
				if(enumNameIndexes.TryGetValue(pair.Key, out valueIndex) == false)
				{
					fromJsonSuccess = false;
					continue;
				}
				
				// Convert.ChangeType accepts any number type, e.g. a boxed double 2.5 or long 3,
				// and throws on values it can't convert.
				values[valueIndex] = (float)Convert.ChangeType(pair.Value, typeof(float));
			}

			return fromJsonSuccess;
		}
	}
}
