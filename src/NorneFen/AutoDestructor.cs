using UnityEngine;
using System.Collections;

namespace NorneFen
{
	/// <summary>
	/// Destroys its object delay seconds after it starts.
	/// </summary>
	public class AutoDestructor : MonoBehaviour
	{
		public float delay;

		IEnumerator Start()
		{
			yield return new WaitForSeconds(delay);
			Destroy(gameObject);
		}
	}
}
