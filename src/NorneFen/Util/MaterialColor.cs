/*
 * Animates one named color on this renderer's material instance from fromColor to toColor over
 * duration seconds, shaped by animationCurve. Each enable restarts at fromColor. At the end it
 * either wraps around when looping or sets toColor and disables itself, so enabling it again
 * replays the animation.
 */
using UnityEngine;

namespace NorneFen.Util {
	public class MaterialColor : MonoBehaviour {
		public Color			fromColor = Color.white;
		public Color			toColor = Color.black;
		
		public string			materialColorName;
		public AnimationCurve	animationCurve = new AnimationCurve();
		public float			duration = 1.0F;
		public bool				loop = false;
		
		float					mElapsedTime = 0.0F;
		
		protected Material		mMaterial;
		
		void Awake() {
			if (!renderer) {
				enabled = false;
				return;
			}
			
			mMaterial = renderer.material;
		}
		
		void OnEnable() {
			if (!renderer) {
				enabled = false;
				return;
			}
			
			mElapsedTime = 0.0F;
			
			mMaterial.SetColor(materialColorName, fromColor);
		}

		void Update() {
			if (!mMaterial) {
				return;
			}
			
			mElapsedTime += Time.deltaTime;
			
			if (mElapsedTime >= duration) {
				if (loop) {
					// Wrapping keeps the overshoot, e.g. duration 1 with 1.25 elapsed resumes at
					// 0.25 rather than 0.
					mElapsedTime = mElapsedTime % duration;
					mMaterial.SetColor(materialColorName, Color.Lerp(fromColor, toColor, animationCurve.Evaluate(mElapsedTime / duration)));
				} else {
					mMaterial.SetColor(materialColorName, toColor);
					
					enabled = false;
				}
			} else {
				mMaterial.SetColor(materialColorName, Color.Lerp(fromColor, toColor, animationCurve.Evaluate(mElapsedTime / duration)));
			}
		}
	}
}
