/*
 * A popup that names a just-achieved mission and shows the "on" sprite of its accomplished level.
 * duration and hideDuration come from the iTweenDebut on the same object, or 0 if there is none.
 */
using NorneFen;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace PopStarArcade
{
	public class UIAchievementAlert : MonoBehaviour
	{
		public UILabel labelName;

		public UISprite spriteLevel;

		private iTweenDebut mDebut;

		private MissionData mAchievement;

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

		public float duration
		{
			get
			{
				// Total visible time is the show delay plus the show duration, so 0.5 + 2 gives
				// 2.5.
				return (!mDebut) ? 0f : (mDebut.showTime + mDebut.showDuration);
			}
		}

		public float hideDuration
		{
			get
			{
				return (!mDebut) ? 0f : mDebut.hideDuration;
			}
		}

		private void Awake()
		{
			mDebut = GetComponent<iTweenDebut>();
		}

		public void RefreshAchievement()
		{
			if (labelName)
			{
				labelName.text = LocalizationManager.instance.Get(achievement.missionName);
			}
			if (spriteLevel)
			{
				MissionLevel missionLevel = null;
				for (int i = 0; i < achievement.missionLevels.Count; i++)
				{
					MissionLevel level = achievement.missionLevels[i];
					// Later matches overwrite earlier ones, so the last level flagged
					// justAccomplished is the one shown.
					if (level.justAccomplished)
					{
						missionLevel = level;
					}
				}
				// At least one level must be flagged, since missionLevel is null otherwise.
				spriteLevel.spriteName = missionLevel.levelType.onSpriteName;
			}
		}
	}
}
