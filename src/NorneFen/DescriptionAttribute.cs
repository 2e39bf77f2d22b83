/*
 * Property attribute that attaches a description string to a serialized field.
 */
using UnityEngine;

namespace NorneFen {
	public class DescriptionAttribute : UnityEngine.PropertyAttribute {
		public string description = string.Empty;
		public DescriptionAttribute(string description) {
			this.description		= description;
		}
	}
}
