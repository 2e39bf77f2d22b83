/*
 * Tracks one pending network read: its entry, start time, unanswered storage count, merged value
 * and callbacks.
 */
using UnityEngine;
using System;

namespace NorneFen
{
	public class DataStorageRequest
	{
		public DataStorageEntry entry;
		public float requestTime;
		public int storageCount;
		public DataStorageValue storageValue;
		public Action<string, DataStorageValue> responseCallback;
		public Action<string> timeoutCallback;
	}
}
