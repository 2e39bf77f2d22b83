// Stand-in for the Unity engine (UnityEngine): message methods found by name at any access level,
// the most derived one winning, as Unity finds them; an exception is logged and the player goes on.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<(Type, string), MethodInfo[]> sCache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			MethodInfo[] found;
			if (sCache.TryGetValue((type, name), out found))
				return found;
			found = new MethodInfo[0];
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo[] methods = Array.FindAll(t.GetMethods(Flags), m => m.Name == name && m.GetParameters().Length <= 1);
				if (methods.Length > 0)
				{
					found = methods;
					break;
				}
			}
			sCache[(type, name)] = found;
			return found;
		}

		static MethodInfo Pick(MethodInfo[] methods, object value)
		{
			MethodInfo none = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
					none = m;
				else if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))
					return m;
			}
			return none;
		}

		internal static bool Has(Component c, string name) { return c is MonoBehaviour && Find(c.GetType(), name).Length > 0; }

		/// <summary>Calls a message on one component; returns what the method returns.</summary>
		internal static object Call(Component c, string name, object value = null)
		{
			if (!(c is MonoBehaviour))
				return null;
			return Invoke(c, name, value);
		}

		internal static object Invoke(Component c, string name, object value)
		{
			MethodInfo m = Pick(Find(c.GetType(), name), value);
			if (m == null)
				return null;
			try
			{
				return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		/// <summary>SendMessage: every MonoBehaviour of an active object that has the method.</summary>
		internal static bool Send(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed || !Has(c, name))
					continue;
				received = true;
				Invoke(c, name, value);
			}
			return received;
		}
	}
}
