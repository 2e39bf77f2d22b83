/*
 * Shows the average frame rate in the `UILabel` on the same object, recalculated every
 * `updateInterval` seconds. In non-debug builds the object switches itself off unless
 * `showReleaseBuild` is set.
 */
using UnityEngine;

namespace NorneFen.UI
{
    public class UIFramesPerSecond : MonoBehaviour
    {
        public float updateInterval = 0.5F;

        public bool showReleaseBuild;
        public string format = "N0";

        private float mAccum;
        private int mFrames;
        private float mTimeLeft;
        private UILabel mFPSLabel;

        // Use this for initialization
        private void Start()
        {
            // Deactivating the whole GameObject stops `Update` from running at all in such builds.
            if (!showReleaseBuild && !Debug.isDebugBuild)
            {
                gameObject.SetActive(false);
                return;
            }

            mFPSLabel = GetComponent<UILabel>();
            mTimeLeft = updateInterval;
        }

        // Update is called once per frame
        private void Update()
        {
            if (!showReleaseBuild && !Debug.isDebugBuild)
            {
                return;
            }

            if (!mFPSLabel)
            {
                return;
            }

            mTimeLeft -= Time.deltaTime;
            // Each frame adds its instantaneous rate scaled by `timeScale`. For example, 30 frames
            // at 60 fps with `timeScale` 1 add up to 1800, and 1800/30 shows "60".
            mAccum += Time.timeScale / Time.deltaTime;
            ++mFrames;

            // Interval ended - update label FPS
            if (mTimeLeft < 0)
            {
                mFPSLabel.text = string.Empty + (mAccum / mFrames).ToString(format);
                // The counters restart for the next interval.
                mTimeLeft = updateInterval;
                mAccum = 0.0F;
                mFrames = 0;
            }
        }
    }
}
