/*
 * A marker property attribute with no members of its own.
 */
using UnityEngine;


namespace NorneFen {
    public class SNSAttribute : PropertyAttribute {
    }
}
