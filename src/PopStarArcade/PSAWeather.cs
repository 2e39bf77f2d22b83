/*
 * Flies a weather object to a target with iTween, swapping its idle particles for flight
 * particles. After moveTime, it stops the flight particles and hands the object back to the object
 * cache. Touching it plays a touch effect.
 */
using UnityEngine;
using System.Collections;

namespace PopStarArcade {
public class PSAWeather : MonoBehaviour {
	public Transform targetTransform;
	public ParticleSystem normalFX;
	public ParticleSystem flyFX;

	public GameFX touchFX = new GameFX();
	public iTween.EaseType moveType = iTween.EaseType.easeOutQuart;
	public float moveTime = 1.0f;

	protected Transform mTransform;
	protected virtual void Awake() {
		mTransform = transform;
	}

	public void Play() {
		// Hosted on GameFXManager, so the coroutine does not depend on this object staying active.
		GameFXManager.instance.StartCoroutine(ProcessPlay());
	}

	IEnumerator ProcessPlay() {
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", targetTransform.position,
			"time", moveTime,
			"easetype", moveType.ToString()
		));
		if (normalFX) {
			normalFX.Stop(true);
			// Clearing removes particles already emitted, including those in child systems, so no
			// idle particles remain during the flight.
			normalFX.Clear(true);
		}
		if (flyFX) {
			flyFX.Play(true);
		}
		// Waits as long as the tween, so the object is returned when the move ends.
		yield return new WaitForSeconds(moveTime);
		if (flyFX) {
			flyFX.Stop(true);
		}
		// The object is handed back to NorneFen.ObjectCacheManager instead of being destroyed, so
		// it may be reused.
		NorneFen.ManagerBase<NorneFen.ObjectCacheManager>.instance.Return(gameObject);
	}

	public void OnTouch() {
		touchFX.Play(this);
	}
}
}
