/*
 * Drives a fill sprite, plus an optional label, from a non-negative value measured against
 * `maxValue`. Every assignment to `value` clamps and redraws. `Update` moves the value by
 * `deltaPerSecond` per second.
 */
using UnityEngine;

namespace NorneFen.UI
{
    public class UIGauge : MonoBehaviour
    {
        public UISprite sprite;
        public UILabel label;
        public bool labelCeilToInt;
        public float deltaPerSecond;
        public string labelFormat = "N0";
        public float maxValue = 1f;

        private float mValue;

        /// <summary>
        /// Only the lower bound 0 is enforced here; values above `maxValue` pass through.
        /// </summary>
        public float value { get { return mValue; } set { mValue = Mathf.Max(0, value); Refresh(); } }

        public void Refresh()
        {
            // For example, a value of 30 with a `maxValue` of 120 gives a fill of 0.25.
            sprite.fillAmount = mValue / maxValue;
            if (label)
            {
                if (labelCeilToInt)
                {
                    // Rounding up means a value of 0.2 still reads "1" and the label shows "0"
                    // only at exactly 0.
                    label.text = Mathf.CeilToInt(value).ToString(labelFormat);
                }
                else
                {
                    label.text = value.ToString(labelFormat);
                }
            }
        }

        private void Update()
        {
            if (deltaPerSecond != 0)
            {
                // A negative rate drains the gauge down to 0, after which the clamp keeps it
                // there.
                value += deltaPerSecond * Time.deltaTime;
            }
        }
    }
}
