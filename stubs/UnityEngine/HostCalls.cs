// Stand-in support for the Android host and SDK stand-ins: a call to the outside is printed as one
// line, "<Service>: <Method>(<args>)", and recorded in the service's list for tests to read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	internal static class HostCalls
	{
		static string Format(object arg)
		{
			if (arg == null)
				return "null";
			if (arg is string s)
				return s;
			if (arg is IDictionary map)
				return "{" + string.Join(", ", map.Keys.Cast<object>().Select(k => Format(k) + "=" + Format(map[k]))) + "}";
			if (arg is IFormattable f)
				return f.ToString(null, CultureInfo.InvariantCulture);
			return arg.ToString();
		}

		internal static void Record(List<string> calls, string service, string method, params object[] args)
		{
			string line = service + ": " + method + "(" + string.Join(", ", (args ?? new object[] { null }).Select(Format)) + ")";
			calls.Add(line);
			Debug.Log(line);
		}
	}
}
