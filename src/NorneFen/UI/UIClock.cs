/*
 * Writes Clock.Now into a UILabel every frame, using displayFormat when it is set. Awake takes the
 * label from the same object if none is assigned, and hides the object outside debug builds when
 * onlyDevelopment is set.
 */
using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// UI clock.
	/// </summary>
	public class UIClock : MonoBehaviour
	{
		public UILabel	labelClock;
		public bool		onlyDevelopment;

		/// <summary>
		/// Display date time format.
		/// </summary>
		public string	displayFormat;

		protected virtual void Awake()
		{
			if (!labelClock)
				labelClock = GetComponent<UILabel>();

			if (onlyDevelopment && !Debug.isDebugBuild)
				gameObject.SetActive(false);
		}

		protected virtual void Update()
		{
			if (string.IsNullOrEmpty(displayFormat))
				labelClock.text = Clock.Now.ToString();
			else
				labelClock.text = Clock.Now.ToString(displayFormat);
		}
	}
}
