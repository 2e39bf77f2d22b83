/*
 * A collapsible achievement row that shows a localized name and a receivable count and, when
 * opened, a description plus one cloned level row per mission level, stacked downward. Setting
 * achievement rebuilds the row; ToggleOpen flips the open state, rebuilds, then asks the owning
 * achievements list to realign. AlignAchievement redoes the same layout but reuses the level rows
 * already built. The height property, which is mHeight plus a margin, is what the list reads to
 * stack rows, and achievements must be assigned before ToggleOpen is used.
 */
using System;
using System.Collections.Generic;
using NorneFen;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace PopStarArcade
{
	public class UIAchievement : MonoBehaviour
	{
		/// <summary>
		/// Assigned from outside rather than serialized; ToggleOpen uses it to realign the list,
		/// and it is handed on to every cloned level row.
		/// </summary>
		[NonSerialized]
		public UIAchievements achievements;

		/// <summary>
		/// Template row: it is hidden in Awake and cloned once per mission level, and its local y
		/// marks where the first level row starts.
		/// </summary>
		public UIAchievementLevel achievementLevel;

		public UILabel labelName;

		public UILabel labelDesc;

		public UILabel labelReceivable;

		public GameObject objectReceivable;

		public UISprite spriteFrame;

		public float heightMargin = 30f;

		public float closedHeight = 60f;

		/// <summary>
		/// Clones owned by this row; RefreshAchievement destroys and recreates them, while
		/// AlignAchievement only repositions them.
		/// </summary>
		private List<UIAchievementLevel> mLevels = new List<UIAchievementLevel>();

		private float mHeight;

		private bool mOpened;

		private MissionData mAchievement;

		public float height
		{
			get
			{
				// With the defaults, a closed row reports 60 + 30 = 90.
				return mHeight + heightMargin;
			}
		}

		public MissionData achievement
		{
			get
			{
				return mAchievement;
			}
			set
			{
				mAchievement = value;
				RefreshAchievement();
			}
		}

		protected virtual void Awake()
		{
			achievementLevel.gameObject.SetActive(false);
		}

		protected virtual void Start()
		{
		}

		public void ToggleOpen()
		{
			mOpened = !mOpened;
			RefreshAchievement();
			// The list is realigned after the rebuild because opening or closing changes this
			// row's height.
			achievements.AlignList();
		}

		public void RefreshAchievement()
		{
			if (labelName)
			{
				labelName.text = LocalizationManager.instance.Get(achievement.missionName);
			}
			// Old clones are destroyed first so that repeated refreshes do not pile up duplicate
			// rows.
			foreach (UIAchievementLevel levelRow in mLevels)
			{
				UnityEngine.Object.Destroy(levelRow.gameObject);
			}
			mLevels.Clear();
			if (labelReceivable)
			{
				int receivableCount = achievement.receivableCount;
				if (objectReceivable)
				{
					objectReceivable.SetActive(receivableCount > 0);
				}
				labelReceivable.text = receivableCount.ToString("N0");
			}
			if (mOpened)
			{
				// The starting height is the distance from the row's origin down to the template,
				// so a template at y = -80 starts mHeight at 80.
				mHeight = 0f - achievementLevel.transform.localPosition.y;
				if (labelDesc)
				{
					labelDesc.text = LocalizationManager.instance.Get(achievement.missionDesc);
					if (string.IsNullOrEmpty(labelDesc.text))
					{
						// With an empty description the label's height is taken back, so the level
						// rows move up into its space.
						mHeight -= labelDesc.height;
						labelDesc.gameObject.SetActive(false);
					}
					else
					{
						labelDesc.gameObject.SetActive(true);
					}
				}
				foreach (MissionLevel missionLevel in achievement.missionLevels)
				{
					UIAchievementLevel levelRow = NorneFen.Util.Generic.Instantiate(achievementLevel);
					levelRow.achievements = achievements;
					levelRow.gameObject.SetActive(true);
					levelRow.achievementLevel = missionLevel;
					Vector3 localPosition = levelRow.transform.localPosition;
					// Each row is placed at -mHeight before mHeight grows by that row's height.
					// Starting at 80 with rows 50 high, they land at -80, -130 and -180, and
					// mHeight ends at 230.
					localPosition.y = 0f - mHeight;
					levelRow.transform.localPosition = localPosition;
					mHeight += levelRow.height;
					mLevels.Add(levelRow);
				}
			}
			else
			{
				mHeight = closedHeight;
				if (labelDesc)
				{
					labelDesc.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Unlike RefreshAchievement, this keeps the existing level rows and leaves the name label
		/// alone. It only refreshes and restacks the rows in mLevels, so it lays out nothing if the
		/// row was opened without a rebuild.
		/// </summary>
		public void AlignAchievement()
		{
			if (labelReceivable)
			{
				int receivableCount = achievement.receivableCount;
				if (objectReceivable)
				{
					objectReceivable.SetActive(receivableCount > 0);
				}
				labelReceivable.text = receivableCount.ToString("N0");
			}
			if (mOpened)
			{
				mHeight = 0f - achievementLevel.transform.localPosition.y;
				if (labelDesc)
				{
					labelDesc.text = LocalizationManager.instance.Get(achievement.missionDesc);
					if (string.IsNullOrEmpty(labelDesc.text))
					{
						mHeight -= labelDesc.height;
						labelDesc.gameObject.SetActive(false);
					}
					else
					{
						labelDesc.gameObject.SetActive(true);
					}
				}
				foreach (UIAchievementLevel levelRow in mLevels)
				{
					levelRow.RefreshLevel();
					Vector3 localPosition = levelRow.transform.localPosition;
					localPosition.y = 0f - mHeight;
					levelRow.transform.localPosition = localPosition;
					mHeight += levelRow.height;
				}
			}
			else
			{
				mHeight = closedHeight;
				if (labelDesc)
				{
					labelDesc.gameObject.SetActive(false);
				}
			}
		}
	}
}
