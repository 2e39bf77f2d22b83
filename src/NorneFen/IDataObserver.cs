/*
 * Callback receiving a container's changed field name, its value and its type.
 */
using UnityEngine;

namespace NorneFen
{
	public interface IDataObserver
	{
		void OnUpdateData(IDataContainer container, string dataName, object dataValue, System.Type dataType);
	}
}
