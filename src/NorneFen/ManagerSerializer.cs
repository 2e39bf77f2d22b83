/*
 * Gives a DataSerializer subclass static access to its resources prefab and live copy through
 * Manager, with isPrefab cleared in Awake.
 */
using UnityEngine;

namespace NorneFen
{
	public class ManagerSerializer<T> : DataSerializer, IPrefab
		where T : DataSerializer, IPrefab
	{
		static T mPrefab;
		static T mInstance;

		bool mIsPrefab = true;

		public bool isPrefab
		{
			get
			{
				return mIsPrefab;
			}
		}

		public static T prefab
		{
			get
			{
				return Manager.GetPrefab<T>(ref mPrefab);
			}
		}
		
		public static T instance
		{
			get
			{
				return Manager.GetInstance<T>(ref mInstance);
			}
		}
		
		protected virtual void Awake()
		{
			mIsPrefab = false;
		}
	}
}
