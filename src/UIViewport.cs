using UnityEngine;

/// <summary>
/// Attaching this script to a child camera will make it per-pixel perfect, given the right set-up:
/// 
/// - The camera must be set to orthographic.
/// - The camera must be a child of the uiCamera.
///
/// Additionally it also makes it possible to set the camera's viewport rect using screen coordinates instead of normalized ones.
/// </summary>

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera	sourceCamera;
	public Transform	topLeft;
	public Transform	bottomRight;
	public float	fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = camera;
		
		if (sourceCamera == null)
		{
			sourceCamera = Camera.main;
		}
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 p0 = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 p1 = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Normalized viewport: x comes from the top-left corner and y from the bottom-right,
			// since screen y grows upward. E.g. p0=(100,500), p1=(300,200) on 800x600 gives
			// (0.125, 0.333, 0.25, 0.5).
			Rect rect = new Rect(p0.x / Screen.width, p1.y / Screen.height,
				(p1.x - p0.x) / Screen.width, (p0.y - p1.y) / Screen.height);

			// The orthographic size follows the viewport height, so world units per pixel match
			// the source camera.
			float bound = fullSize * rect.height;

			// Assign only on change, to avoid touching the camera every frame.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != bound) mCam.orthographicSize = bound;
		}
	}
}
