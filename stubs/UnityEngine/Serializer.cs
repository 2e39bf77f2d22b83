// Stand-in for the Unity engine (UnityEngine): what Unity's serializer does to a component's
// serialized fields (public or [SerializeField]). AddComponent gives null ones the editor's
// defaults; Instantiate copies a whole hierarchy field by field, [Serializable] values deep,
// references inside the copied hierarchy pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serializer
	{
		const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		/// <summary>
		/// Nesting stops after 7 levels here, where Unity's serializer goes to 10. A deeper value
		/// is left null by defaulting and by copying.
		/// </summary>
		const int MaxDepth = 7;
		static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

		static bool IsCustom(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !t.IsPrimitive && !t.IsEnum && t != typeof(string)
				&& !(t.Namespace ?? string.Empty).StartsWith("System") && !typeof(Delegate).IsAssignableFrom(t);
		}

		static bool IsElement(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Namespace == "UnityEngine") || IsCustom(t);
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool IsSerializable(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
			if (IsList(t))
				return IsElement(t.GetGenericArguments()[0]);
			return IsElement(t);
		}

		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fields;
			if (sFields.TryGetValue(type, out fields))
				return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))
						list.Add(f);
			return sFields[type] = list.ToArray();
		}

		static object DefaultOf(Type t, int depth)
		{
			if (t == typeof(string))
				return string.Empty;
			if (t.IsArray)
				return Array.CreateInstance(t.GetElementType(), 0);
			if (IsList(t))
				return Activator.CreateInstance(t);
			if (IsCustom(t) && !t.IsValueType && depth < MaxDepth)
			{
				object o = New(t);
				ApplyDefaults(o, depth + 1);
				return o;
			}
			return null;
		}

		/// <summary>Made with its parameterless constructor, or without any when it has none, as Unity does.</summary>
		static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		internal static void ApplyDefaults(object obj) { ApplyDefaults(obj, 0); }

		static void ApplyDefaults(object obj, int depth)
		{
			foreach (FieldInfo f in Fields(obj.GetType()))
			{
				object v = f.GetValue(obj);
				if (v == null)
					f.SetValue(obj, DefaultOf(f.FieldType, depth));
				else if (IsCustom(f.FieldType) && !f.FieldType.IsValueType && depth < MaxDepth)
					ApplyDefaults(v, depth + 1);
			}
		}

		internal static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			// An object that is neither a GameObject nor a component is returned as it is, without
			// a copy. Unity's Instantiate copies such objects too, a ScriptableObject for example.
			if (source == null)
				return original;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			EngineHost.Suspend();
			try
			{
				GameObject clone = CloneObject(source, null, map);
				clone.name = source.name + "(Clone)";
				foreach (var pair in new List<KeyValuePair<object, object>>(map))
					if (pair.Key is Component from && !(from is Transform))
						CopyFields(from, pair.Value, map, 0);
				foreach (object o in map.Values)
					if (o is Component c)
						EngineHost.Refresh(c);
			}
			finally
			{
				EngineHost.Resume();
			}
			return (Object)map[original];
		}

		static GameObject CloneObject(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name);
			map[source] = go;
			go.layer = source.layer;
			go.tag = source.tag;
			if (!source.activeSelf)
				go.SetActive(false);
			Transform t = go.transform, st = source.transform;
			map[st] = t;
			if (parent != null)
				t.SetParent(parent, false);
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b)
					((Behaviour)copy).SetEnabledSilently(b.enabled);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.children)
				CloneObject(child.gameObject, t, map);
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
				f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, depth));
		}

		static object Copy(object value, Type type, Dictionary<object, object> map, int depth)
		{
			if (value == null)
				return DefaultOf(type, depth);
			if (value is Object o)
			{
				object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (value is Array array)
			{
				Type e = array.GetType().GetElementType();
				Array copy = Array.CreateInstance(e, array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(Copy(array.GetValue(i), e, map, depth), i);
				return copy;
			}
			if (value is IList list && IsList(value.GetType()))
			{
				Type e = value.GetType().GetGenericArguments()[0];
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(Copy(item, e, map, depth));
				return copy;
			}
			Type vt = value.GetType();
			if (IsCustom(vt) && !vt.IsValueType)
			{
				if (depth >= MaxDepth)
					return null;
				object copy = New(vt);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return value;
		}
	}
}
