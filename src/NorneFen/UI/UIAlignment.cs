using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// Lays the active children out in a row or a column, spacing apart and centred on this
	/// object; inactive children leave no gap.
	/// </summary>
	public class UIAlignment : MonoBehaviour
	{
		public bool vertical;
		public float spacing = 100f;

		public void RefreshAlignment()
		{
			int count = 0;
			foreach (Transform child in transform)
				if (child.gameObject.activeSelf)
					count++;

			int index = 0;
			foreach (Transform child in transform)
			{
				if (!child.gameObject.activeSelf)
					continue;
				float offset = (index++ - (count - 1) * 0.5f) * spacing;
				Vector3 p = child.localPosition;
				child.localPosition = vertical ? new Vector3(p.x, -offset, p.z) : new Vector3(offset, p.y, p.z);
			}
		}
	}
}
