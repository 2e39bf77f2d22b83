/*
 * Displays one level of an achievement as a list row: assigning achievementLevel redraws every
 * toggled object, label and sprite from that level's state, and ReceiveReward claims its reward. A
 * claim starts a coroutine that plays a reward effect and waits coinDelay seconds. It then spawns
 * tweened copies of the item icon every 0.1 seconds, each with a coin effect. The owner in
 * achievements must be set before a claim, because ReceiveReward calls its AlignList to restack
 * rows afterwards. The looping receivable particle instance is kept across refreshes, so repeated
 * refreshes reuse it instead of adding copies.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NorneFen;
using NorneFen.UI;

namespace PopStarArcade
{

    public class UIAchievementLevel : MonoBehaviour
    {

        /// <summary>
        /// Must be assigned before ReceiveReward runs, which dereferences it to realign the list.
        /// </summary>
        [NonSerialized]
        public UIAchievements achievements;

        public GameFX rewardFX = new GameFX();
        public GameFX coinFX = new GameFX();
        public float coinDelay = 2.0f;

        /// <summary>
        /// RefreshLevel toggles the objects in this array and the next four by level state:
        /// accomplished, not accomplished, fully rewarded, has unclaimed rewards and just
        /// accomplished.
        /// </summary>
        public GameObject[] accomplished;
        public GameObject[] unaccomplished;
        public GameObject[] received;
        public GameObject[] receivable;
        public GameObject[] justAccomplished;

        public GameObject rewardItem;
        public GameObject receive;

        public UILabel labelName;
        public UILabel labelValue;
        public UILabel labelReward;

        public float height = 160;
        public UISprite spriteLevelOn;
        public UISprite spriteLevelOff;
        public string disabledPostfix = "_Disable";
        public UISprite spriteItem;
        public UISprite spriteFrame;

        private MissionLevel mAchievementLevel;
        /// <summary>
        /// Particle instance cloned from the level type's receivableFX and owned by this row; it is
        /// destroyed once the level stops being receivable or a reward is claimed.
        /// </summary>
        private ParticleSystem receivableInstance;

        public MissionLevel achievementLevel
        {
            get
            {
                return mAchievementLevel;
            }
            set
            {
                // Assigning a level redraws the row at once, so the value must not be null;
                // RefreshLevel dereferences it without checks.
                mAchievementLevel = value;
                RefreshLevel();
            }
        }

        protected virtual void Awake()
        {
            if (spriteFrame)
            {
                spriteFrame.gameObject.SetActive(true);
            }
        }

        protected virtual void Start()
        {

        }

        /// <summary>
        /// Every array field is iterated without null checks, while the single objects, labels and
        /// sprites are each optional and skipped when unassigned.
        /// </summary>
        public void RefreshLevel()
        {

            foreach (var obj in accomplished)
            {
                obj.SetActive(achievementLevel.accomplished);
            }

            foreach (var obj in unaccomplished)
            {
                obj.SetActive(!achievementLevel.accomplished);
            }

            foreach (var obj in received)
            {
                // Fully rewarded needs at least one accomplishment and as many rewards as
                // accomplishments; accomCount 2 with rewardedCount 2 shows these objects, while 0
                // and 0 does not.
                obj.SetActive((achievementLevel.accomCount != 0) && (achievementLevel.accomCount == achievementLevel.rewardedCount));
            }

            foreach (var obj in receivable)
            {
                // Shown while claims are outstanding; accomCount 3 with rewardedCount 1 leaves two
                // to claim.
                obj.SetActive(achievementLevel.accomCount > achievementLevel.rewardedCount);
            }

            foreach (var obj in justAccomplished)
            {
                obj.SetActive(achievementLevel.justAccomplished);
            }

            // The level type's shared receivableFX is pointed at this row's level-on sprite and
            // set to instantiate before it plays, so the clone is placed under this row.
            achievementLevel.levelType.receivableFX.parent = spriteLevelOn.transform;
            achievementLevel.levelType.receivableFX.instantiate = true;
            if (achievementLevel.receivable)
            {
                // An existing instance is kept, so only one receivable effect exists per row.
                if (!receivableInstance)
                {
                    achievementLevel.levelType.receivableFX.Play(this);
                    receivableInstance = achievementLevel.levelType.receivableFX.psInstance;
                    if (receivableInstance)
                    {
                        // Putting the particles on this row's layer makes them render with the
                        // same camera culling as the row.
                        NGUITools.SetLayer(receivableInstance.gameObject, gameObject.layer);
                    }
                    // From here on the instance is held only by this row; the shared effect no
                    // longer references it.
                    achievementLevel.levelType.receivableFX.psInstance = null;
                }
            }
            else
            {
                if (receivableInstance)
                {
                    GameObject.Destroy(receivableInstance.gameObject);
                }
            }

            if (receive)
            {
                receive.SetActive(achievementLevel.accomCount > achievementLevel.rewardedCount);
            }

            if (rewardItem)
            {
                rewardItem.SetActive(achievementLevel.reward.rewardType == MissionRewardType.Item);
            }

            if (labelName)
            {
                labelName.text = LocalizationManager.instance.Get(achievementLevel.levelName);
            }

            if (labelValue)
            {
                // The value text has up to three parts: the target value with group separators,
                // the continuity count joined by "x", and a progress suffix. With targetValue
                // 5000, targetContCount 3, targetCount 4 and count 1 it reads "5,000x3 (1/4)",
                // separators following the current culture.
                string valueString = string.Empty;
                if (!achievementLevel.hideValue && achievementLevel.targetValue > 0)
                {
                    valueString = achievementLevel.targetValue.ToString("N0");
                }

                if (achievementLevel.targetContCount > 1)
                {
                    if (!string.IsNullOrEmpty(valueString))
                        valueString += "x";
                    valueString += achievementLevel.targetContCount.ToString();
                }

                if (achievementLevel.targetCount > 1)
                {
                    valueString = valueString + " (" + achievementLevel.count.ToString("N0") + "/" + achievementLevel.targetCount.ToString("N0") + ")";
                }

                // When every part was skipped, the continuity count is shown alone; hideValue with
                // targetContCount 1 and targetCount 1 yields "1".
                if (valueString == string.Empty)
                {
                    valueString = achievementLevel.targetContCount.ToString();
                }

                // A format string is a localization key whose translation receives the value text
                // as argument {0}.
                if (string.IsNullOrEmpty(achievementLevel.mission.valueFormat))
                {
                    labelValue.text = valueString;
                }
                else
                {
                    labelValue.text = string.Format(LocalizationManager.instance.Get(achievementLevel.mission.valueFormat), valueString);
                }
            }

            if (spriteLevelOn)
            {
                spriteLevelOn.spriteName = achievementLevel.levelType.onSpriteName;
                // MakePixelPerfect resizes the sprite to the native size of the newly set sprite.
                spriteLevelOn.MakePixelPerfect();
            }

            if (spriteLevelOff)
            {
                spriteLevelOff.spriteName = achievementLevel.levelType.offSpriteName;
                spriteLevelOff.MakePixelPerfect();
            }

            // The icon and amount update only when the reward names a template GUID, and the
            // looked-up template is taken to be an ItemTemplate.
            if (!string.IsNullOrEmpty(achievementLevel.reward.rewardGuid))
            {
                if (spriteItem)
                {
                    spriteItem.spriteName = (ItemManager.instance.GetTemplateByGuid(achievementLevel.reward.rewardGuid) as ItemTemplate).shopSmallIconName;
                }

                if (labelReward)
                {
                    labelReward.text = achievementLevel.reward.rewardValue.ToString();
                }
            }
        }

        /// <summary>
        /// Parameterless entry for a real claim, usable as a UI event target.
        /// </summary>
        public void OnReceiveReward()
        {
            ReceiveReward(false);
        }

        /// <summary>
        /// With simulate true only the effect plays, for a single reward's worth of icons, and the
        /// mission manager is not called; with false the manager records the reward. The list is
        /// realigned in both cases, before the delayed icons appear.
        /// </summary>
        public void ReceiveReward(bool simulate)
        {
            if (spriteItem && achievementLevel.reward.rewardType == MissionRewardType.Item)
            {
                StartCoroutine(ProcessRewardItem(simulate));
            }
            if (!simulate)
            {
                ManagerBase<MissionManager>.instance.RewardAchievement(achievementLevel);
            }
            achievements.AlignList();
        }

        private IEnumerator ProcessRewardItem(bool simulate)
        {
            // Simulated claims show rewardValue icons; real ones multiply it by the unclaimed
            // count, so accomCount 3, rewardedCount 1 and rewardValue 5 give 10 icons. The counts
            // are read before RewardAchievement runs, because a coroutine executes up to its first
            // yield inside StartCoroutine.
            int rewardCount = simulate ? (int)achievementLevel.reward.rewardValue : (achievementLevel.accomCount - achievementLevel.rewardedCount) * (int)achievementLevel.reward.rewardValue;

            // The receivable effect is removed so the claim effect takes its place.
            if (receivableInstance)
            {
                GameObject.Destroy(receivableInstance.gameObject);
                receivableInstance = null;
            }
            rewardFX.Play(this);
            if (rewardFX.psInstance)
            {
                NGUITools.SetLayer(rewardFX.psInstance.gameObject, gameObject.layer);
            }
            yield return new WaitForSeconds(coinDelay);
            for (int i = 0; i < rewardCount; ++i)
            {
                // Each icon copy comes from the object cache and destroys itself once its tweens
                // finish.
                UISprite clone = ManagerBase<ObjectCacheManager>.instance.Instantiate<UISprite>(spriteItem);
                UITweener[] tweeners = clone.GetComponents<UITweener>();

                // Lifetime starts at 0.5 seconds and grows to the longest tween; tweens of 0.3 and
                // 0.8 seconds give 0.8.
                float duration = 0.5f;
                clone.SetAnchor(null);
                clone.ResetAnchors();
                foreach (var tweener in tweeners)
                {
                    duration = Mathf.Max(duration, tweener.duration);

                    tweener.enabled = true;
                    // Restarting from the beginning makes a reused cached copy replay its tweens
                    // in full.
                    tweener.ResetToBeginning();
                    tweener.PlayForward();
                }
                AutoDestructor ad = clone.gameObject.AddComponent<AutoDestructor>();
                ad.delay = duration;
                coinFX.parent = spriteItem.transform;
                coinFX.Play(this);
                if (coinFX.psInstance)
                {
                    NGUITools.SetLayer(coinFX.psInstance.gameObject, gameObject.layer);
                }

                // Icons are spaced 0.1 seconds apart, so 10 icons take about one second after the
                // coinDelay wait.
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
