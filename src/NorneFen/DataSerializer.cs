/*
 * Converts object graphs to and from flat string dictionaries whose keys are dotted member paths,
 * such as "Player.stats.hp" or "Player.items.2.name". Serializing walks public fields and then
 * public properties whose DataSerializable attribute passes the tag filter. It recurses into class
 * values and list elements, and writes each leaf's ToString text to a dictionary or a
 * DataSerializerConfig list, skipping leaves that equal a recorded default. Parsing splits a key
 * at its first dot and follows fields, properties and list indexes until it reaches a leaf, which
 * it sets by converting the text. The instance methods put each component's name in front of its
 * keys, merge the defaults recorded by SetupDefaultConfigurations, run the DataProxy and
 * ISerializableContainer hooks, and save or load through DataStorageManager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using MiniJSON;

namespace NorneFen
{
	public class DataSerializer : MonoBehaviour
	{
		/// <summary>
		/// Carries the output sinks and the filters through one recursive serialization. Either
		/// configList or configDict may be null, and a null sink is skipped. When defaultConfigs is
		/// set, leaves equal to their default are left out.
		/// </summary>
		public class SerializeInfo
		{
			public List<DataSerializerConfig> configList;
			public IDictionary<string, string> configDict;
			public IDictionary<string, string> defaultConfigs;
			public string tag;
			public bool includeUntagged;
		}

		public class ParseInfo
		{
			public string tag;
			public bool includeUntagged;
		}

		#region properties

		/// <summary>
		/// Passed as the untagged flag to every HasTag check in the component walks, and also
		/// chooses the filtering branch in BuildDefaultConfigurations.
		/// </summary>
		public bool includeUntagged = true;
		/// <summary>
		/// Each component's name becomes the first segment of its keys. The names of enabled,
		/// active entries must differ, because SerializeFromDict adds them to a dictionary by name.
		/// </summary>
		public List<MonoBehaviour> componentsToSerialize = new List<MonoBehaviour> ();
		/// <summary>
		/// Filled by SetupDefaultConfigurations with a name, a value and the accumulated tags for
		/// every leaf. BuildDefaultConfigurations filters these entries by tag.
		/// </summary>
		public List<DataSerializerConfig> defaultConfigurations = new List<DataSerializerConfig> ();

		#endregion // properties

		#region static
		
		/// <summary>
		/// An empty dictionary gives an empty string rather than "{}", which StringToDict turns
		/// back into an empty dictionary through its IsNullOrEmpty check.
		/// </summary>
		static public string DictToString(IDictionary<string, string> dict)
		{
			if (dict.Count == 0)
				return string.Empty;
			return Json.Serialize (dict);
		}

		/// <summary>
		/// Resources.Load takes a path relative to a Resources folder, without the file extension.
		/// A missing asset returns null, while an empty asset gives an empty dictionary, so callers
		/// can tell the two apart.
		/// </summary>
		static public Dictionary<string,string> FileToDict(string path)
		{
			TextAsset asset = (TextAsset)Resources.Load (path);
			if (asset == null) {
				Debug.LogError (string.Format ("NorneFen.DataSerializer.SerializeFromFile() error : '{0}' not exist !!!", path));
				return null;
			}
			return StringToDict (asset.text);
		}

		/// <summary>
		/// Only a JSON object at the top level is accepted; any other text gives an empty
		/// dictionary. Each value is flattened with ToString, so a nested object or array is not
		/// kept as JSON text.
		/// </summary>
		static public Dictionary<string,string> StringToDict(string text)
		{
			if (string.IsNullOrEmpty (text))
				return new Dictionary<string, string> ();
			Dictionary<string,object> dict = Json.Deserialize (text) as Dictionary<string, object>;
			if (dict == null)
				return new Dictionary<string, string> ();
			Dictionary<string, string> ret = new Dictionary<string,string> ();
			foreach (var de in dict)
			{
				ret.Add(de.Key, de.Value.ToString());
			}
			return ret;
		}

		/// <summary>
		/// Copies by serializing source into a temporary dictionary with the empty tag, then
		/// parsing that dictionary into target. Only members that carry a DataSerializable
		/// attribute passing that filter are copied. The two types must be exactly equal; a derived
		/// type is rejected.
		/// </summary>
		static public bool CopyObject(System.Object source, System.Object target)
		{
			if (source.GetType() != target.GetType())
			{
				Debug.LogException (new Exception (string.Format ("DataSerializer.CopyObject() error : source({0}) and target({1}) is not same type !!!", source.ToString (), target.ToString ())));
				return false;
			}

			IDictionary<string, string> configDict = new Dictionary<string, string> ();
			// With an empty prefix the keys are bare member paths, such as "stats.hp", and have no
			// component segment.
			SerializeToDict (source, configDict, string.Empty, true);
			return SerializeFromDict(target, configDict, string.Empty, true);
		}

		static public void SerializeToDict(System.Object serializable, IDictionary<string,string> configurations, string tag, bool includeUntagged)
		{
			SerializeToDict (serializable, configurations, null, tag, includeUntagged);
		}
		
		/// <summary>
		/// No configList is set, so results go only into configurations, and a key that is already
		/// present is overwritten.
		/// </summary>
		static public void SerializeToDict(System.Object serializable, IDictionary<string,string> configurations, IDictionary<string,string> defaultConfigs, string tag, bool includeUntagged)
		{
			SerializeInfo info = new SerializeInfo ();
			info.configDict = configurations;
			info.defaultConfigs = defaultConfigs;
			info.tag = tag;
			info.includeUntagged = includeUntagged;
			SerializeToDict (serializable, string.Empty, string.Empty, info);
		}
		
		/// <summary>
		/// Text that is empty or not a JSON object parses to an empty dictionary, so this returns
		/// true and changes nothing.
		/// </summary>
		static public bool SerializeFromString(System.Object serializable, string configurations, string tag, bool includeUntagged)
		{
			return SerializeFromDict (serializable, StringToDict (configurations), tag, includeUntagged);
		}
		
		static public bool SerializeFromDict(System.Object serializable, IDictionary<string,string> configurations, string tag, bool includeUntagged)
		{
			return SerializeFromDict (serializable, configurations, tag, includeUntagged, false);
		}

		/// <summary>
		/// Keys are applied in enumeration order, and the first failing key stops the loop, leaving
		/// the earlier keys already applied. When includeNoAttr is set, a leaf field or property is
		/// set even without a matching DataSerializable attribute.
		/// </summary>
		static public bool SerializeFromDict(System.Object serializable, IDictionary<string,string> configurations, string tag, bool includeUntagged, bool includeNoAttr)
		{
			if (configurations == null)
			{
				Debug.LogError ("NorneFen.DataSerializer.SerializeFromDict() error : no configurations !!!");
				return false;
			}
			
			foreach (var p in configurations)
			{
				if (!ParseConfigurations(serializable, p.Key, p.Value, tag, includeUntagged, includeNoAttr))
				{
					Debug.LogError ("NorneFen.DataSerializer.SerializeFromDict() error : ParseConfigurations() error !!!");
					return false;
				}
			}
			return true;
		}

		#region internal

		/// <summary>
		/// Merges tags into a comma-separated list, skipping any already in baseTags. For example,
		/// "a,b" with {"b","c"} gives "a,b,c". An empty base splits to {""} and gets no leading
		/// comma, so {"x"} gives "x".
		/// </summary>
		static protected string AddTags(string baseTags, string[] tags)
		{
			string[] bases = baseTags.Split (',');
			if (tags != null)
			{
				foreach (var s in tags)
				{
					bool isNew = true;
					foreach (var ss in bases)
					{
						if (ss == s)
						{
							isNew = false;
							break;
						}
					}
					if (!isNew)
						continue;

					if (baseTags != string.Empty)
						baseTags += ",";
					baseTags += s;
				}
			}
			return baseTags;
		}
		
		/// <summary>
		/// Only the first attribute is consulted. A member with no attribute fails whatever
		/// includeUntagged says. The out tags are set from that first attribute even when its tag
		/// does not match.
		/// </summary>
		static protected bool HasTag(DataSerializable[] attributes, string tag, out string[] tags, bool includeUntagged)
		{
			tags = null;
			if (attributes == null || attributes.Length == 0)
				return false;
			tags = attributes [0].tags;
			if (attributes [0].HasTag(tag, includeUntagged))
				return true;
			return false;
		}

		/// <summary>
		/// A list is expanded by appending each element's index to the key, for example element 2
		/// of "Player.items" becomes "Player.items.2". A list is also a class, so it then goes
		/// through the member walk as well, which picks up only attribute-tagged members.
		/// </summary>
		static protected void SerializeToDict(System.Object serializable, System.Object configValue, string configName, string baseTags, SerializeInfo info)
		{
			if (configValue == null)
				return;
			
			Type valueType = configValue.GetType ();
			IList configList = configValue as IList;
			if (configList != null)
			{
				for (int i = 0; i < configList.Count; ++i)
				{
					SerializeToDict(serializable, configList[i], string.Format ("{0}.{1}", configName, i), baseTags, info);
				}
			}
			
			// Strings and value types, including enums and structs such as Vector3, are leaves
			// stored as their ToString text; any other class is walked member by member.
			if (!(configValue is string) && valueType.IsClass)
				SerializeToDict (configValue, configName, baseTags, info);
			else
			{
				string configStr = configValue.ToString();
				string defaultStr = string.Empty;
				// A leaf is written when there are no defaults, when its key has no default, or
				// when it differs from the default. For example, with a default "Player.hp"="100",
				// a current value of 100 gives "100" and is skipped.
				if (info.defaultConfigs == null || !info.defaultConfigs.TryGetValue (configName, out defaultStr) || configStr != defaultStr)
				{
					if (info.configList != null)
						info.configList.Add (DataSerializerConfig.New (configName, configStr, baseTags));
					if (info.configDict != null)
					{
						// Overwriting keeps the latest value when the same key is produced twice.
						if (info.configDict.ContainsKey (configName))
							info.configDict[configName] = configStr;
						else
							info.configDict.Add (configName, configStr);
					}
				}
			}
		}

		/// <summary>
		/// Walks public fields first, then public properties, joining names to the prefix with a
		/// dot. Each member's tags are merged into baseTags, so a leaf carries the tags of every
		/// member on its path.
		/// </summary>
		static protected void SerializeToDict(System.Object serializable, string prefix, string baseTags, SerializeInfo info)
		{
			Type t = serializable.GetType ();
			
			FieldInfo[] fields = t.GetFields ();
			foreach (var field in fields)
			{
				string[] fieldTags;
				if (!HasTag((field.GetCustomAttributes(typeof(DataSerializable), true) as DataSerializable[]), info.tag, out fieldTags, info.includeUntagged))
					continue;

				string fieldName = prefix == string.Empty ? field.Name : string.Format ("{0}.{1}", prefix, field.Name);
				System.Object fieldValue = field.GetValue (serializable);
				SerializeToDict (serializable, fieldValue, fieldName, AddTags(baseTags, fieldTags), info);
			}
			
			PropertyInfo[] properties = t.GetProperties ();
			foreach (var prop in properties)
			{
				string[] propTags;
				if (!HasTag((prop.GetCustomAttributes(typeof(DataSerializable), true) as DataSerializable[]), info.tag, out propTags, info.includeUntagged))
					continue;

				string propName = prefix == string.Empty ? prop.Name : string.Format ("{0}.{1}", prefix, prop.Name);
				System.Object propValue = prop.GetValue (serializable, null);
				SerializeToDict (serializable, propValue, propName, AddTags(baseTags, propTags), info);
			}
		}

		/// <summary>
		/// Tries Enum.Parse first and, if that throws, tries the text as an integer. When both fail
		/// it logs an error and returns false with enumValue left null.
		/// </summary>
		static public bool ParseEnum(Type enumType, string stringValue, out System.Object enumValue)
		{
			enumValue = null;
			try {
				enumValue = Enum.Parse(enumType, stringValue);
				return true;
			} catch {
				int intValue;
				if (int.TryParse (stringValue, out intValue))
				{
					enumValue = Convert.ChangeType (intValue, enumType);
					return true;
				}
			}
			Debug.LogError (string.Format ("DataSerializer.ParseEnum() error : can't parse '{0}' type ({1}) !!!", stringValue, enumType.ToString ()));
			return false;
		}

		/// <summary>
		/// Resolves one dotted key against an object and sets its leaf. For example, "stats.hp"
		/// descends into the class member stats and then sets hp. A key naming no member logs a
		/// warning and still returns true, so an unknown key does not abort a load.
		/// </summary>
		static protected bool ParseConfigurations(System.Object serializable, string configName, string configValue, string tag, bool includeUntagged, bool includeNoAttr)
		{
			Type t = serializable.GetType ();
			
			int split = configName.IndexOf (".");
			// Inside a list, the first key segment is the element index. The element type comes
			// from the first generic argument, or from the array element type.
			if (serializable is IList)
			{
				Type valueType = null;
				if (t.IsGenericType)
				{
					Type[] genericTypes = t.GetGenericArguments();
					if (genericTypes == null || genericTypes.Length == 0)
					{
						Debug.LogError (string.Format ("DataSerializer.ParseConfigurations() error : {0}.{1}'s generic argument is empty !!!", t.ToString(), configName));
						return false;
					}
					valueType = genericTypes[0];
				}
				else if (t.IsArray)
					valueType = t.GetElementType ();
				else
				{
					Debug.LogError (string.Format ("DataSerializer.ParseConfigurations() error : {0}.{1} is not generic type !!!", t.ToString(), configName));
					return false;
				}
				IList list = serializable as IList;
				
				// A key with no dot is the index itself, so "3" sets element 3 directly.
				string indexStr = configName;
				if (split != -1)
				{
					indexStr = configName.Substring(0, split);
					configName = configName.Substring(split+1);
				}
				int index;
				if (!int.TryParse(indexStr, out index))
				{
					Debug.LogError (string.Format ("DataSerializer.ParseConfigurations() parse error : {0}.{1} must have index !!!", t.ToString(), configName));
					return false;
				}
				
				// Grows the list with new instances (empty strings for strings) until the index
				// exists, so keys may arrive in any order. Arrays have a fixed size and cannot grow.
				while (list.Count <= index)
				{
					list.Add (valueType == typeof(string) ? string.Empty : System.Activator.CreateInstance(valueType));
				}
				
				// String and value-type elements are replaced by the converted text. For class
				// elements the rest of the key is applied inside the element.
				if (list[index] is string || !valueType.IsClass)
				{
					list[index] = Convert.ChangeType(configValue, valueType);
					return true;
				}
				else
				{
					// A null class slot gets a fresh instance, which needs a public parameterless
					// constructor.
					if (list[index] == null)
						list[index] = System.Activator.CreateInstance (valueType);
					return ParseConfigurations (list[index], configName, configValue, tag, includeUntagged, includeNoAttr);
				}
			}
			
			// With no dot the key names a leaf member, and a field is looked up before a property.
			if (split == -1)
			{
				FieldInfo field = t.GetField (configName);
				if (field != null)
				{
					string[] fieldTags;
					// A member that exists but fails the tag filter is left unchanged, yet the
					// method still returns true.
					if (includeNoAttr || HasTag((field.GetCustomAttributes(typeof(DataSerializable), true) as DataSerializable[]), tag, out fieldTags, includeUntagged))
					{
						object fieldValue = null;
						if (field.FieldType.IsEnum)
						{
							if (!ParseEnum(field.FieldType, configValue, out fieldValue))
								return false;
						}
						else
							fieldValue = System.Convert.ChangeType(configValue, field.FieldType);
						field.SetValue (serializable, fieldValue);
					}
					return true;
				}
				
				PropertyInfo prop = t.GetProperty (configName);
				if (prop != null)
				{
					string[] propTags;
					if (includeNoAttr || HasTag((prop.GetCustomAttributes(typeof(DataSerializable), true) as DataSerializable[]), tag, out propTags, includeUntagged))
					{
						object propValue = null;
						if (prop.PropertyType.IsEnum)
						{
							if (!ParseEnum(prop.PropertyType, configValue, out propValue))
								return false;
						}
						else
							propValue = System.Convert.ChangeType(configValue, prop.PropertyType);
						prop.SetValue (serializable, propValue, null);
					}
					return true;
				}
				
				// As a last resort the object's own parser is tried; if it returns false, the
				// method falls through to the warning.
				ISerializableContainer container = serializable as ISerializableContainer;
				if (container != null && container.ParseCustomConfiguration (configName, configValue, tag))
					return true;
			}
			else
			{
				// The first segment must name a class-typed field or property. Struct members are
				// not descended into and end at the warning.
				string subName = configName.Substring (0, split);
				configName = configName.Substring (split+1);
				FieldInfo field = t.GetField (subName);
				if (field != null && field.FieldType.IsClass)
					return ParseConfigurations (field.GetValue (serializable), configName, configValue, tag, includeUntagged, includeNoAttr);
				
				PropertyInfo prop = t.GetProperty (subName);
				if (prop != null && prop.PropertyType.IsClass)
					return ParseConfigurations (prop.GetValue (serializable, null), configName, configValue, tag, includeUntagged, includeNoAttr);
			}
			
			Debug.LogWarning (string.Format ("NorneFen.DataSerializer.ParseConfigurations() warning : field/property '{0}' not exist !!!", configName));
			return true;
		}

		#endregion // internal

		#endregion // statics

		#region unity inspector interface

		/// <summary>
		/// Records the current values of every non-null component, enabled or not, as the defaults,
		/// using the empty tag. A proxy is refreshed first so that its members reflect its source.
		/// </summary>
		public void SetupDefaultConfigurations ()
		{
			defaultConfigurations.Clear ();
			foreach (var comp in componentsToSerialize)
			{
				if (comp == null)
					continue;
				DataProxy proxy = comp as DataProxy;
				if (proxy)
					proxy.SerializeToProxy();
				SerializeInfo info = new SerializeInfo();
				info.configList = defaultConfigurations;
				info.configDict = null;
				info.defaultConfigs = null;
				info.tag = string.Empty;
				info.includeUntagged = includeUntagged;
				SerializeToDict (comp, comp.name, string.Empty, info);
			}
		}

		#endregion // unity inspector interface

		#region saved/default configuration interface

		/// <summary>
		/// SerializeFromDict merges the defaults again, but every default key is already present at
		/// that point, so nothing more is added.
		/// </summary>
		public void ApplyDefaultConfigurations(string tag)
		{
			Dictionary<string,string> defaultConfigs = BuildDefaultConfigurations (tag);
			SerializeFromDict (defaultConfigs, tag);
		}

		/// <summary>
		/// Tags are compared case-insensitively. With includeUntagged set, an empty tag or an
		/// untagged config always passes, and a tagged config passes only on a match. For example,
		/// tags ["Hard"] pass for "hard" but not for "easy". Without it, the empty tag passes every
		/// config and any other tag passes only matches. Config names that pass must be unique,
		/// since Add throws on a duplicate.
		/// </summary>
		public Dictionary<string,string> BuildDefaultConfigurations(string tag)
		{
			Dictionary<string,string> defaultConfigs = new Dictionary<string,string> ();
			foreach (var config in defaultConfigurations)
			{
				if (includeUntagged)
				{
					// default - include untagged
					if (tag != string.Empty && config.tags.Count > 0)
					{
						// options && config has matched options	-> add
						for (int i = 0; i < config.tags.Count; ++i)
						{
							if (string.Compare(config.tags[i], tag, true) == 0)
							{
								defaultConfigs.Add (config.name, config.value);
								break;
							}
						}
					}
					else
						defaultConfigs.Add (config.name, config.value);
				}
				else
				{
					// no include untagged
					if (tag == string.Empty)
						defaultConfigs.Add (config.name, config.value);
					else
					{
						for (int i = 0; i < config.tags.Count; ++i)
						{
							if (string.Compare(config.tags[i], tag, true) == 0)
							{
								defaultConfigs.Add (config.name, config.value);
								break;
							}
						}
					}
				}
			}
			return defaultConfigs;
		}

		#region serializable component

		/// <summary>
		/// The first key segment picks the component, so "Player.hp" sets hp on the component named
		/// Player. A missing segment or an unknown name returns false, which aborts
		/// SerializeFromDict. The proxy pushes its values after every key that reaches it.
		/// </summary>
		bool ParseConfigurations (string configName, string configValue, Dictionary<string, MonoBehaviour> components, string tag)
		{
			int split = configName.IndexOf (".");
			if (split == -1)
			{
				Debug.LogError (string.Format ("NorneFen.DataSerializer.ParseConfigurations() error : '{0}' must have component name !!!", configName));
				return false;
			}
			string compName = configName.Substring (0, split);
			MonoBehaviour comp;
			if (!components.TryGetValue (compName, out comp))
			{
				Debug.LogError (string.Format ("NorneFen.DataSerializer.ParseConfigurations() error : component name '{0}' not exist !!!", compName));
				return false;
			}

			configName = configName.Substring (split + 1);
			if (!ParseConfigurations (comp, configName, configValue, tag, includeUntagged, false))
				return false;

			DataProxy proxy = comp as DataProxy;
			if (proxy)
				proxy.SerializeFromProxy();

			return true;
		}

		/// <summary>
		/// Skips null, disabled and inactive components. PrepareSerialize and SerializeToProxy run
		/// before the values are read. Values equal to the tag-filtered defaults are left out.
		/// </summary>
		public void SerializeToDict(IDictionary<string, string> configurations, string tag)
		{
			Dictionary<string,string> defaultConfigs = BuildDefaultConfigurations (tag);
			foreach (var comp in componentsToSerialize)
			{
				if (comp == null || !comp.enabled || !comp.gameObject.activeSelf)
					continue;
				ISerializableContainer cont = comp as ISerializableContainer;
				if (cont != null)
					cont.PrepareSerialize(tag);
				DataProxy proxy = comp as DataProxy;
				if (proxy)
					proxy.SerializeToProxy();
				SerializeInfo info = new SerializeInfo();
				info.configList = null;
				info.configDict = configurations;
				info.defaultConfigs = defaultConfigs;
				info.tag = tag;
				info.includeUntagged = includeUntagged;
				SerializeToDict (comp, comp.name, tag, info);
			}
		}

		/// <summary>
		/// Each pair is saved with the two-argument SaveString, which uses private access on local
		/// and network storages.
		/// </summary>
		public void SerializeToStorage(string tag)
		{
			var dict = new Dictionary<string,string>();
			SerializeToDict (dict, tag);
			DataStorageManager.instance.SaveDict (dict);
		}

		public string SerializeToString(string tag)
		{
			var dict = new Dictionary<string,string>();
			SerializeToDict (dict, tag);
			return DictToString(dict);
		}

		/// <summary>
		/// Returns false only when the asset is missing; an empty asset applies just the defaults.
		/// </summary>
		public bool SerializeFromFile(string path, string tag)
		{
			Dictionary<string,string> dict = FileToDict (path);
			if (dict == null)
				return false;
			return SerializeFromDict (dict, tag);
		}

		public bool SerializeFromString(string text, string tag)
		{
			Dictionary<string,string> dict = StringToDict (text);
			return SerializeFromDict (dict, tag);
		}

		/// <summary>
		/// Adds only the keys that are absent, so values already present take priority over
		/// defaults.
		/// </summary>
		public void ApplyDefaultToDict(Dictionary<string,string> configurations, string tag)
		{
			if (configurations == null)
				return;
			Dictionary<string,string> defaultConfigs = BuildDefaultConfigurations (tag);
			foreach (var de in defaultConfigs)
			{
				if (configurations.ContainsKey (de.Key))
					continue;
				configurations.Add (de.Key, de.Value);
			}
		}

		/// <summary>
		/// Works on a copy, so the caller's dictionary is unchanged. Because defaults fill every
		/// absent key, members missing from configurations are reset to their recorded defaults.
		/// </summary>
		public bool SerializeFromDict(Dictionary<string,string> configurations, string tag)
		{
			if (configurations == null)
			{
				Debug.LogError ("NorneFen.DataSerializer.SerializeFromDict() error : no configurations !!!");
				return false;
			}

			Dictionary<string,string> tempConfigs = new Dictionary<string, string> (configurations);
			Dictionary<string,MonoBehaviour> tempComponents = new Dictionary<string, MonoBehaviour> ();
			foreach (var comp in componentsToSerialize)
			{
				if (comp == null || !comp.enabled || !comp.gameObject.activeSelf)
					continue;
				// Add throws on a second component with the same name.
				tempComponents.Add(comp.name, comp);
			}

			ApplyDefaultToDict (tempConfigs, tag);
			
			foreach (var p in tempConfigs)
			{
				if (!ParseConfigurations(p.Key, p.Value, tempComponents, tag))
				{
					Debug.LogError ("NorneFen.DataSerializer.SerializeFromDict() error : ParseConfigurations() error !!!");
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Serializing, with the recorded defaults added, first builds the list of keys to fetch;
		/// each is then replaced by the stored value, and one with none valid is dropped, so a
		/// recorded default applies or the member keeps its value.
		/// </summary>
		public void SerializeFromStorage(string tag)
		{
			Dictionary<string,string> dict = new Dictionary<string, string>();
			SerializeToDict (dict, tag);
			ApplyDefaultToDict (dict, tag);
			DataStorageManager.instance.LoadDict (dict);
			// Iterates a copy of the keys because removing entries while enumerating the
			// dictionary would throw.
			foreach (var key in new List<string> (dict.Keys))
				if (dict[key] == null)
					dict.Remove (key);
			SerializeFromDict (dict, tag);
		}

		#endregion // serializable component

		#endregion // saved/default configuration interface
	}
}
