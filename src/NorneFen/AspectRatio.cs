/*
 * In edit mode only, keeps the camera's aspect at aspectRatio, which Start first copies from the
 * camera.
 */
using UnityEngine;

namespace NorneFen {
	[RequireComponent(typeof(Camera))]
	[ExecuteInEditMode]
	public class AspectRatio : MonoBehaviour {
		protected Camera	mCamera;
		
		public float		aspectRatio;
		
		void Start () {
			mCamera = camera;
			aspectRatio = mCamera.aspect;
		}
		
		void Update () {
			if (Application.isPlaying) {
				return;
			}
			mCamera.aspect = aspectRatio;
		}
	}
}
