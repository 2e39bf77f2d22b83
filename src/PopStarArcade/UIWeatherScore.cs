/*
 * Animates a pooled "+score" label that flies from a start position to target, and credits the
 * score when it lands. Play activates the object and starts ProcessPlay. ProcessPlay counts itself
 * in playingInstances, scales the label up from half size while moving it for moveDuration, and
 * fades it out during the last fadeDuration. It then returns the object to ObjectCacheManager,
 * plays the sound and adds the score to GameFXManager.weatherScore.
 */
using UnityEngine;
using System.Collections;
using NorneFen;
using NorneFen.FX;

namespace PopStarArcade {
	public class UIWeatherScore : MonoBehaviour {
		public static int playingInstances = 0;
		public iTween.EaseType easeType = iTween.EaseType.linear;
		public UILabel labelScore;
		public float scoreVolume = 0.7f;
		public Transform target;
		public AudioClip audioScore = null;
		public float moveDuration = 1.0f;
		public float fadeDuration = 0.2f;
		
		private Transform mTransform;
		
		void Awake() {
			// Falls back to a UILabel on the same object when none is assigned.
			if (!labelScore) {
				labelScore = this.GetComponent<UILabel>();
			}
			mTransform = this.transform;
		}

		public void Play(Vector3 position, int score) {
			this.gameObject.SetActive(true);
			StartCoroutine(ProcessPlay(position, score));
		}
		
		private IEnumerator ProcessPlay(Vector3 position, int score) {
			playingInstances++;
			
			this.gameObject.SetActive(true);
			mTransform.position = position;
			// Scale and colour are reset because a reused label keeps the zero alpha left by its
			// previous fade.
			mTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			labelScore.text = "+" + score.ToString();
			labelScore.color = Color.white;
			
			iTween.ScaleFrom(this.gameObject,
			                 iTween.Hash("scale", new Vector3(0.5f, 0.5f, 0.5f), "time", moveDuration, "islocal", true));
			iTween.MoveTo(this.gameObject, iTween.Hash(
				"position", target.position, "time", moveDuration, "islocal", false, "easetype", easeType.ToString()));
			// With the defaults of 1.0 and 0.2, the label moves for 0.8 seconds, then fades over
			// the final 0.2 while the move finishes.
			yield return new WaitForSeconds(moveDuration - fadeDuration);

			TweenColor tweenColor = TweenColor.Begin(this.gameObject, fadeDuration, new Color(1, 1, 1, 0));
			yield return new WaitForSeconds(fadeDuration);
			// The colour tween component is removed so it does not carry over into the next reuse.
			Destroy(tweenColor);
			
			ManagerBase<ObjectCacheManager>.instance.Return(this.gameObject);
			
			if (audioScore)
				ManagerBase<SoundManager>.instance.PlaySound(audioScore, SoundType.FX, scoreVolume);
			
			GameFXManager.instance.weatherScore += score;

			playingInstances--;
		}
	}
}
