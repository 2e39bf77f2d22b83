/*
 * Generic listener told when a status of type T is entered, left or updated.
 */
using UnityEngine;

namespace NorneFen
{
	namespace Logic
	{
		public interface ILogicStatusSubscriber<T>
		{
			void OnEnterStatus(T status);
			void OnLeaveStatus(T status);
			void OnUpdateStatus(T status);
		}
	}
}
