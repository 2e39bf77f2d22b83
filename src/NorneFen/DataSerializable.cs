using System;

namespace NorneFen
{
	/// <summary>
	/// Marks a field or property that DataSerializer writes and reads, optionally under tags.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
	public class DataSerializable : Attribute
	{
		public string[] tags;

		public DataSerializable(params string[] tags)
		{
			this.tags = tags;
		}

		/// <summary>
		/// An empty tag matches every member; a member without tags matches only when untagged
		/// members are included; otherwise one of its tags must equal the tag, ignoring case.
		/// </summary>
		public bool HasTag(string tag, bool includeUntagged)
		{
			if (string.IsNullOrEmpty(tag))
				return true;
			if (tags == null || tags.Length == 0)
				return includeUntagged;
			foreach (string t in tags)
				if (string.Compare(t, tag, true) == 0)
					return true;
			return false;
		}
	}
}
