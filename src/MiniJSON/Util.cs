using System;
using System.Collections.Generic;

namespace MiniJSON
{
	/// <summary>
	/// Reads typed values out of a dictionary that Json.Deserialize returned. Each returns true and
	/// sets the value when the key is there; otherwise it returns false and leaves the value
	/// untouched.
	/// </summary>
	public static class Util
	{
		public static bool ParseInt(Dictionary<string, object> dict, string key, ref int value)
		{
			object o;
			if (!dict.TryGetValue(key, out o))
				return false;
			value = Convert.ToInt32(o);
			return true;
		}

		public static bool ParseDateTime(Dictionary<string, object> dict, string key, ref DateTime value)
		{
			object o;
			if (!dict.TryGetValue(key, out o))
				return false;
			value = DateTime.Parse(o.ToString());
			return true;
		}

		public static bool ParseList(Dictionary<string, object> dict, string key, ref List<object> value)
		{
			object o;
			if (!dict.TryGetValue(key, out o))
				return false;
			value = (List<object>)o;
			return true;
		}

		public static bool ParseEnum<T>(Dictionary<string, object> dict, string key, ref T value) where T : struct
		{
			object o;
			if (!dict.TryGetValue(key, out o))
				return false;
			value = (T)Enum.Parse(typeof(T), o.ToString());
			return true;
		}
	}
}
