/*
 * Keeps this transform's world rotation independent of its parent. When rotator is set it copies
 * rotator's rotation; otherwise it cancels each frame's change in parent rotation. With neither a
 * rotator nor a parent at Start, it disables itself.
 */
using UnityEngine;

namespace NorneFen.Util {
	public class AbsoluteRotator : MonoBehaviour {
		public Transform		rotator;
		
		private Transform		mTransform;
		private Quaternion		mParentRotation;
		
		void Start() {
			mTransform = transform;
			
			if (!rotator) {
				if (!mTransform.parent) {
					this.enabled = false;
					return;
				}
				
				mParentRotation = mTransform.parent.rotation;
			}
		}
		
		void LateUpdate() {
			if (rotator) {
				mTransform.rotation = rotator.rotation;
			} else {
				Quaternion current = mTransform.parent.rotation;
				mTransform.rotation = mParentRotation * Quaternion.Inverse(current) * mTransform.rotation;
				mParentRotation = current;			
			}
		}
	}
}
