/*
 * An instance with isClone false spawns cloneCount copies of itself at Start. Each copy with
 * isClone true moves to a random local position and a uniform random scale every frame. The
 * spawning instance itself stays put.
 */
using UnityEngine;
using NorneFen.Util;

namespace NorneFen {
	public class RandomTransform : MonoBehaviour {
		public Vector2		moveRangeX = new Vector2(-100.0F, 100.0F);
		public Vector2		moveRangeY = new Vector2(-100.0F, 100.0F);
		public Vector2		moveRangeZ = new Vector2(-100.0F, 100.0F);
		public Vector2		scaleRange = new Vector2(0.1F, 10.0F);
		public bool			rotateRandom = false;
		public int			cloneCount = 100;
		public bool			isClone = false;
		
		private Transform	mTransform;
		
		void Start() {
			mTransform = transform;
			
			if (!isClone) {
				// The flag is true only during the cloning loop and restored afterwards, so the
				// spawning instance keeps isClone false and never moves in Update.
				isClone = true;
				
				for (int i = 0; i < cloneCount; i++) {
					Generic.Instantiate(this);
				}
				
				isClone = false;
			}
		}
		
		void Update() {
			if (!isClone) {
				return;
			}
			
			Vector3		pos;
			
			pos.x = UnityEngine.Random.Range(moveRangeX.x, moveRangeX.y);
			pos.y = UnityEngine.Random.Range(moveRangeY.x, moveRangeY.y);
			pos.z = UnityEngine.Random.Range(moveRangeZ.x, moveRangeZ.y);
			
			mTransform.localPosition = pos;
			
			Vector3 vscale = new Vector3(1.0F, 1.0F, 1.0F);
			vscale *= UnityEngine.Random.Range(scaleRange.x, scaleRange.y);
			mTransform.localScale = vscale;
		}
	}
}
