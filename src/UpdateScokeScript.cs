using UnityEngine;

public class UpdateScokeScript : MonoBehaviour
{
		/// <summary>
		/// Holds no behaviour; Start and OnGUI are empty.
		/// </summary>
		string text = string.Empty;

		// Use this for initialization
		void Start ()
		{
		}

		void OnGUI ()
		{
		}
}
