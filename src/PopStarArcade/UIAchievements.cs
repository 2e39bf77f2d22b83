/*
 * Builds a vertical list of achievement rows from the mission manager, cloning a hidden template
 * row for each achievement and stacking the clones downward by each row's height. RefreshList
 * destroys and rebuilds every row, while AlignList keeps the existing rows and only restacks them
 * after each realigns itself. When the list is destroyed during play, every level's
 * justAccomplished flag is cleared, so those levels are no longer marked the next time.
 */
using System.Collections.Generic;

using UnityEngine;

using NorneFen.Network;
using NorneFen;

namespace PopStarArcade
{
    public class UIAchievements : MonoBehaviour
    {
        public UIAchievement achievement;

        private List<UIAchievement> mAchievements = new List<UIAchievement>();

        protected virtual void Start()
        {
            // The template stays inactive and serves only as the clone source; its own y position
            // sets where the first row starts.
            achievement.gameObject.SetActive(false);

            RefreshList();
        }

        protected virtual void OnDestroy()
        {
            // Skipped outside play mode or once the mission manager is gone, since its
            // achievements are read below.
            if (!Application.isPlaying || !ManagerBase<MissionManager>.instance)
                return;

            foreach (var ac in ManagerBase<MissionManager>.instance.achievements)
            {
                foreach (var level in ac.missionLevels)
                {
                    level.justAccomplished = false;
                }
            }
        }

        public void RefreshList()
        {
            foreach (var ach in mAchievements)
            {
                GameObject.Destroy(ach.gameObject);
            }
            mAchievements.Clear();
            // curY is the distance below the template's y; a template at y -20 with rows of height
            // 100 places rows at -20, -120 and -220.
            float curY = -achievement.transform.localPosition.y;
            foreach (var ac in ManagerBase<MissionManager>.instance.achievements)
            {
                // Play-count achievements are left out when the network client type is "Dummy".
                if ((ac.missionType == MissionType.PlayGame || ac.missionType == MissionType.ContPlayGame) && ManagerBase<NetworkManager>.instance.clientType == "Dummy")
                {
                    continue;
                }
                UIAchievement a = NorneFen.Util.Generic.Instantiate<UIAchievement>(achievement);
                a.achievements = this;
                a.gameObject.SetActive(true);

                a.achievement = ac;

                Vector3 v = a.transform.localPosition;
                v.y = -curY;
                a.transform.localPosition = v;
                curY += a.height;

                mAchievements.Add(a);
            }
        }

        public void AlignList()
        {
            float curY = -achievement.transform.localPosition.y;
            foreach (var ach in mAchievements)
            {
                // Each row realigns before its height is read, so a changed height moves every row
                // below it.
                ach.AlignAchievement();
                Vector3 v = ach.transform.localPosition;
                v.y = -curY;
                ach.transform.localPosition = v;
                curY += ach.height;
            }
        }
    }
}
