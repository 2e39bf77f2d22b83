using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// Shows one of its pages, the one whose index is value, and hides the others; a value out of
	/// range shows none.
	/// </summary>
	public class UISpritePages : MonoBehaviour
	{
		public GameObject[] pages = new GameObject[0];

		[SerializeField]
		private int mValue;

		public int value {
			get { return mValue; }
			set {
				mValue = value;
				for (int i = 0; i < pages.Length; i++)
					pages[i].SetActive(i == mValue);
			}
		}
	}
}
