/*
 * Plays a one-shot "fly" effect. Over `duration`, the object moves to `target` through iTween
 * while any `TweenColor` or `TweenScale` on it restarts, and the start sounds play. After
 * `duration`, it stops the move, snaps back to its local origin, plays the end sounds and can
 * punch-scale the target. `ProcessPlay` wraps this for pooled use: it takes a clone of a template
 * from `ObjectCacheManager`, plays it, polls `isPlaying` each frame and returns the clone once the
 * flag clears.
 */
using UnityEngine;
using System;
using System.Collections;

namespace NorneFen.UI
{
    public class UIFlyTo : MonoBehaviour
    {
        public UISprite sprite;
        public Transform target;
        public float duration;
        public iTween.EaseType moveEaseType = iTween.EaseType.easeInOutExpo;
        public AudioClip[] audioStart = new AudioClip[0];
        public AudioClip[] audioEnd = new AudioClip[0];
        public bool punchTarget;
        public Vector3 punchTargetAmount = new Vector3(.5f, .5f, .5f);
        public float punchTargetTime = 0.2f;

        protected Transform mTransform;
        private bool mIsPlaying;

        public bool isPlaying { get { return mIsPlaying; } }

        /// <summary>
        /// Meant to be run as a coroutine by the caller. A null or empty `spriteName` keeps the
        /// template's sprite.
        /// </summary>
        public static IEnumerator ProcessPlay(UIFlyTo template, string spriteName)
        {
            UIFlyTo clone = ObjectCacheManager.instance.Instantiate(template);
            clone.gameObject.SetActive(true);
            if (clone.sprite && !String.IsNullOrEmpty(spriteName))
            {
                clone.sprite.spriteName = spriteName;
            }
            clone.Play();
            while (clone.isPlaying)
            {
                yield return null;
            }
            ObjectCacheManager.instance.Return(clone.gameObject);
        }

        protected virtual void Awake()
        {
            mTransform = transform;
        }

        protected virtual void OnDisable()
        {
            // The iTween stop only runs in play mode.
            if (!Application.isPlaying)
            {
                return;
            }
            iTween.Stop(gameObject);
        }

        public void Play()
        {
            StartCoroutine(ProcessFly());
        }

        private IEnumerator ProcessFly()
        {
            // Raised before any effect starts, so `ProcessPlay` keeps waiting until the end of
            // this coroutine.
            mIsPlaying = true;

            // Resets alpha and scale so a reused clone starts fully visible at unit scale,
            // whatever a previous run's tweens left behind.
            sprite.alpha = 1f;
            mTransform.localScale = new Vector3(1f, 1f, 1f);

            if (target)
            {
                // Targets the world position of `target`. Without a target, the object stays in
                // place while only the tweens and sounds run.
                iTween.MoveTo(gameObject, iTween.Hash("position", target.position, "time", duration, "easetype", moveEaseType.ToString()));                
            }
            TweenColor tweenColor = GetComponent<TweenColor>();
            if (tweenColor)
            {
                tweenColor.duration = duration;
                // Rewinding before enabling makes each play start from the tween's beginning
                // rather than from where the last play ended.
                tweenColor.ResetToBeginning();
                tweenColor.enabled = true;
            }
            TweenScale tweenScale = GetComponent<TweenScale>();
            if (tweenScale)
            {
                tweenScale.duration = duration;
                tweenScale.ResetToBeginning();
                tweenScale.enabled = true;
            }
            foreach (AudioClip audioClip in audioStart)
            {
                FX.SoundManager.instance.PlaySound(audioClip, FX.SoundType.FX);
            }
            
            // The move and both tweens all use this `duration`, so this wait ends together with
            // them.
            yield return new WaitForSeconds(duration);

            iTween.Stop(gameObject);
            yield return null;
            // After the move is stopped and a frame has passed, the object is put back at its
            // parent's origin, ready for the next play.
            mTransform.localPosition = Vector3.zero;

            foreach (AudioClip audioClip in audioEnd)
            {
                FX.SoundManager.instance.PlaySound(audioClip, FX.SoundType.FX);
            }
            if (punchTarget && target)
            {
                iTween.PunchScale(target.gameObject, punchTargetAmount, punchTargetTime);
            }

            // The end sounds and the punch are only started, not awaited, so the clone can be
            // returned while they still run.
            mIsPlaying = false;
        }
    }
}
