/*
 * Base for logic objects that exist as a resources prefab plus one live copy, with static
 * accessors for both resolved through Manager. The prefab keeps isPrefab true; Awake clears it
 * only on copies that run.
 */
using UnityEngine;
using NorneFen.Logic;

namespace NorneFen
{
	public class ManagerLogic<T, S> : LogicStatusBase<S>, IPrefab
		where T : DataContainer, IPrefab
		where S : struct, System.IComparable, System.IConvertible, System.IFormattable		// <== System.Enum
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
		
		protected override void Awake()
		{
			mIsPrefab = false;

			// The copy takes the prefab's place in DataManager and copies the prefab's status
			// event subscriptions, all before base setup runs.
			ManagerBase<DataManager>.instance.ReplaceDataContainer(prefab, this);
			(prefab as LogicStatusBase<S>).SetReplacement(this);
			onChangeStatus.CopyFrom((prefab as LogicStatusBase<S>).onChangeStatus);
			onChangeStatusBase.CopyFrom((prefab as LogicStatusBase<S>).onChangeStatusBase);

			base.Awake();
		}
	}
}
