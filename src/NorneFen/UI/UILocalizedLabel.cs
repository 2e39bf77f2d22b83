using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// Shows the localised text of its key on the label of its object.
	/// </summary>
	[RequireComponent(typeof(UILabel))]
	public class UILocalizedLabel : MonoBehaviour
	{
		[SerializeField]
		private string mKey = string.Empty;

		public string key {
			get { return mKey; }
			set {
				mKey = value;
				GetComponent<UILabel>().text = LocalizationManager.instance.Get(value);
			}
		}

		/// <summary>
		/// A key set in the inspector shows from the start.
		/// </summary>
		void Start()
		{
			if (!string.IsNullOrEmpty(mKey))
				key = mKey;
		}
	}
}
