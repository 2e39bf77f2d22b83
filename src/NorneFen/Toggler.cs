using UnityEngine;

namespace NorneFen
{
	/// <summary>
	/// Shows or hides a target object (its own object when none is set). An IToggleController on
	/// the target may take the change over, for instance to animate it.
	/// </summary>
	public class Toggler : MonoBehaviour
	{
		public GameObject target;
		public bool defaultShow = true;
		public bool debug;

		void Awake()
		{
			OnInitialize();
		}

		protected virtual void OnInitialize()
		{
			Toggle(defaultShow);
		}

		public void Toggle(bool on)
		{
			GameObject go = target ? target : gameObject;
			if (debug)
				Debug.Log("Toggler.Toggle (" + name + ") : " + on);
			foreach (IToggleController controller in go.GetComponents<IToggleController>()) {
				if (controller.Toggle(on, this))
					return;
			}
			go.SetActive(on);
		}
	}
}
