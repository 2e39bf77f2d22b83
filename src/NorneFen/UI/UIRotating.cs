/*
 * Spins this transform about its z axis, one full turn every rotationDuration seconds.
 */
using UnityEngine;

namespace NorneFen.UI
{
	public class UIRotating : MonoBehaviour {
		
		public float rotationDuration = 2.0f;
		private Transform mTransform;
		
		private float mRotationTime = 0.0f;
		private float mDegreeZ = 0.0f;
		
		// Use this for initialization
		void Start () {
			mTransform = transform;
		}
		
		// Update is called once per frame
		void Update () {
			
			mRotationTime += Time.deltaTime;
			
			if( mRotationTime >= rotationDuration ) {
				mRotationTime -= rotationDuration;
			}
			
			// The angle falls from 360 to 0 over each period; with a duration of 2, at 0.5 seconds
			// it is 270 degrees.
			mDegreeZ = Mathf.Lerp( 360, 0, mRotationTime / rotationDuration );
			
			mTransform.localRotation = Quaternion.Euler( new Vector3( 0f, 0f, mDegreeZ ) );
		}
	}
}
