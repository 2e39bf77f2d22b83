using UnityEngine;
using System.Collections.Generic;

namespace NorneFen
{
	/// <summary>
	/// Text of the game by key, read from a JSON object (key to text) in the resource named
	/// tableName. A key with no text comes back as it is, so text that is no key shows unchanged.
	/// </summary>
	public class LocalizationManager : ManagerBase<LocalizationManager>
	{
		public string tableName = "Localization";

		private Dictionary<string, object> mTable;

		public string Get(string key)
		{
			if (mTable == null)
			{
				TextAsset asset = Resources.Load(tableName) as TextAsset;
				mTable = (asset ? MiniJSON.Json.Deserialize(asset.text) as Dictionary<string, object> : null) ?? new Dictionary<string, object>();
			}

			object text;
			if (string.IsNullOrEmpty(key) || !mTable.TryGetValue(key, out text))
				return key;
			return text as string;
		}
	}
}
