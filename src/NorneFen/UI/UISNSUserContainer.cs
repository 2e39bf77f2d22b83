/*
 * Gathers several SNS users behind one clickable icon whose label shows "+" and the user count. A
 * click unfolds the users from a template into a square board around the icon with a bounce tween.
 * A second click folds them back and returns them to ObjectCacheManager. UnFold and Fold also
 * shift the icon in z and resize its collider, and each undoes the other.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen.SNS;
using NorneFen.Util;

namespace NorneFen.UI
{
	[RequireComponent(typeof(BoxCollider))]
	public class UISNSUserContainer : UISNSUser
	{
		public UISNSUser	template;
		public GameObject	labelContainer;

		BoxCollider		mCollider;

		bool			mFolded = true;

		/// <summary>
		/// A duplicate id is ignored, so the count shown stays the number of distinct ids.
		/// </summary>
		HashSet<string>		mUserIDs = new HashSet<string>();
		List<UISNSUser>		mUsers = new List<UISNSUser>();
		Vector3				mColliderSize;
		Bounds				mTemplateBounds;

		#region MonoBehaviour event methods
		protected override void Awake()
		{
			mCollider = GetComponent<BoxCollider>();
			mColliderSize = mCollider.size;

			base.Awake();
		}

		protected virtual void Start()
		{
			if (mUserIDs.Count == 0 && labelContainer)
				labelContainer.SetActive(false);
		}
		#endregion

		public void AddUser(string id)
		{
			mUserIDs.Add(id);

			if (labelContainer)	labelContainer.SetActive(true);
			if (label)			label.text = "+" + mUserIDs.Count;
		}

		public void RemoveUser(string id)
		{
			mUserIDs.Remove(id);

			if (mUserIDs.Count == 0 && labelContainer)
				labelContainer.SetActive(false);

			if (label)			label.text = "+" + mUserIDs.Count;
		}

		public void Fold()
		{
			mFolded = true;
			mCollider.size = mColliderSize;

			StartCoroutine(ProcessFold());
		}

		IEnumerator ProcessFold()
		{
			// The users folded now; an UnFold during the wait fills a new list of its own.
			List<UISNSUser>	users = mUsers;
			mUsers = new List<UISNSUser>();

			foreach (var user in users)
				iTween.MoveTo(user.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 0.3f, "easeType", iTween.EaseType.easeInBack));

			yield return new WaitForSeconds(0.3f);

			foreach (var user in users)
				ManagerBase<ObjectCacheManager>.instance.Return(user.gameObject);

			// The label comes back only if no UnFold happened during the wait.
			if (labelContainer && mFolded)		labelContainer.SetActive(true);

			transform.localPosition += new Vector3(0f, 0f, 2f);
		}

		public void UnFold()
		{
			if (!template)
				return;

			mFolded = false;

			template.gameObject.SetActive(true);
			// The template is active just long enough to measure its widget bounds, and their size
			// sets the spacing between cells.
			mTemplateBounds = NGUIMath.CalculateAbsoluteWidgetBounds(template.transform);
			template.gameObject.SetActive(false);

			Vector3	center = transform.position;
			float	localZ = template.transform.localPosition.z;
			// One extra cell is kept for the icon at the centre, and the width is made odd so that
			// a centre cell exists. Example: 3 users give ceil(sqrt 4) = 2, raised to 3, with
			// middle 1.
			int		boardWidth = Mathf.CeilToInt(Mathf.Sqrt(mUserIDs.Count + 1));
			if (boardWidth % 2 == 0)	boardWidth++;

			int		middle = boardWidth / 2;
			var		boardUsed = new bool[boardWidth, boardWidth];

			foreach (var id in mUserIDs)
			{
				float	distance = float.MaxValue;
				int		cellX = 0;
				int		cellY = 0;

				for (int i = 0; i < boardWidth; i++)
					for (int j = 0; j < boardWidth; j++)
					{
						if (i == middle && j == middle)	continue;
						if (boardUsed[i, j])			continue;

						// Each user takes the free cell nearest the centre. The small term on the
						// vertical offset breaks ties toward the middle row, so with middle 1 the
						// first picks are (0,1), then (2,1), then (1,0).
						float	d = new Vector2(i - middle, j - middle).magnitude + Mathf.Abs(j - middle) * 0.01f;
						if (d < distance)
						{
							distance = d;
							cellX = i;
							cellY = j;
						}
					}

				boardUsed[cellX, cellY] = true;

				UISNSUser	user = Generic.Instantiate<UISNSUser>(template, transform);
				user.friend = ManagerBase<SNSManager>.instance.GetFriend(id);
				user.transform.localPosition = Vector3.zero;

				// The cell offset is applied in world space around the icon and then converted to
				// local space, keeping the template's own z.
				Vector3	position = transform.InverseTransformPoint(center + new Vector3(mTemplateBounds.size.x * (cellX - middle), mTemplateBounds.size.y * (cellY - middle), 0f));
				position.z = localZ;

				iTween.MoveTo(user.gameObject, iTween.Hash("position", position, "islocal", true, "time", 0.3f, "easeType", iTween.EaseType.easeOutBounce));

				mUsers.Add(user);
			}

			// Moves the open board 2 units toward negative z and enlarges the collider in
			// proportion to the board width; Fold and ProcessFold undo both.
			transform.localPosition -= new Vector3(0f, 0f, 2f);
			mCollider.size = mColliderSize * boardWidth * 2f;

			if (labelContainer)		labelContainer.SetActive(false);
		}

		void OnClick()
		{
			if (mFolded)
				UnFold();
			else
				Fold();
		}
	}
}
