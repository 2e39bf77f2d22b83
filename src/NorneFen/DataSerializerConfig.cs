using System;
using System.Collections.Generic;

namespace NorneFen
{
	/// <summary>
	/// One recorded default setting of a DataSerializer: the dotted name, its value and its tags.
	/// </summary>
	[Serializable]
	public class DataSerializerConfig
	{
		public string name;
		public string value;
		public List<string> tags = new List<string>();

		/// <summary>
		/// tags is the comma separated list that DataSerializer builds; empty parts are dropped.
		/// </summary>
		public static DataSerializerConfig New(string name, string value, string tags)
		{
			DataSerializerConfig config = new DataSerializerConfig();
			config.name = name;
			config.value = value;
			foreach (string tag in (tags ?? string.Empty).Split(','))
				if (tag != string.Empty)
					config.tags.Add(tag);
			return config;
		}
	}
}
