using System;
using System.Collections.Generic;

namespace MiniJSON
{
	/// <summary>
	/// Reads typed values out of a dictionary that Json.Deserialize returned. Each returns true and
	/// sets the value when the key is there and converts; otherwise it returns false and leaves the
	/// value untouched.
	/// </summary>
	public static class Util
	{
		public static bool ParseInt(Dictionary<string, object> dict, string key, ref int value)
		{
			object o;
			if (dict == null || !dict.TryGetValue(key, out o) || o == null)
				return false;
			try {
				value = Convert.ToInt32(o);
				return true;
			} catch (Exception) {
				return false;
			}
		}

		public static bool ParseDateTime(Dictionary<string, object> dict, string key, ref DateTime value)
		{
			object o;
			DateTime parsed;
			if (dict == null || !dict.TryGetValue(key, out o) || o == null || !DateTime.TryParse(o.ToString(), out parsed))
				return false;
			value = parsed;
			return true;
		}

		public static bool ParseList(Dictionary<string, object> dict, string key, ref List<object> value)
		{
			object o;
			if (dict == null || !dict.TryGetValue(key, out o) || !(o is List<object>))
				return false;
			value = (List<object>)o;
			return true;
		}

		public static bool ParseEnum<T>(Dictionary<string, object> dict, string key, ref T value) where T : struct
		{
			object o;
			T parsed;
			if (dict == null || !dict.TryGetValue(key, out o) || o == null || !Enum.TryParse<T>(o.ToString(), out parsed))
				return false;
			value = parsed;
			return true;
		}
	}
}
