/*
 * Handles an on or off request from a Toggler, returning a bool result.
 */
using UnityEngine;

namespace NorneFen
{
	public interface IToggleController
	{
		bool Toggle(bool on, Toggler toggler);
	}
}
