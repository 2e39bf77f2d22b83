/*
 * Places projectObject so it appears, under projectionCamera, where mainObject appears under
 * mainCamera. Each Update takes mainObject's viewport point from mainCamera, and when showInScreen
 * is set clamps it inside the screen and tints the widgets while it is clamped. It then converts
 * the point back to world space with projectionCamera.
 */
using UnityEngine;
using NorneFen.Util;

namespace NorneFen.UI
{
	public class UIProjector : MonoBehaviour
	{
		public Camera		mainCamera;
		public Transform	mainObject;
		
		public Camera		projectionCamera;
		public Transform	projectObject;
		
		public UIWidget[]	widgets;
		
		public bool			showInScreen;
		public Color		colorOutScreen = new Color( 1, 1, 1, 0.5f );
		
		public bool			debug;
		
		public Vector2		screenOffset;
		
		Transform	mMainTransform;
		Transform	mProjectionTransform;
		
		// Update is called once per frame
		void Update ()
		{
			if( mainObject == null || projectObject == null )
			{
				return;
			}
			if( mMainTransform == null )
			{
				mMainTransform = mainCamera.transform;
			}
			if( mProjectionTransform == null )
			{
				mProjectionTransform = projectionCamera.transform;
			}
		
			// Viewport x and y run from 0 to 1 across the visible screen, and z is the distance in
			// front of mainCamera.
			Vector3 viewportPos = mainCamera.WorldToViewportPoint( mainObject.position );
			if( debug )
			{
				Debug.Log( "UIProjector : " + viewportPos.ToString() );
			}
		
			if( showInScreen )
			{
				bool onEdge = false;
				// Behind the camera the viewport point comes out mirrored, so x and y are negated
				// before the clamping.
				if( viewportPos.z < 0f )
				{
					viewportPos.x	= -viewportPos.x;
					viewportPos.y	= -viewportPos.y;
				}
				
				// With screenOffset (0.05, 0.05), an x of 1.3 becomes 0.95 and marks the point as
				// on the edge, which tints the widgets with colorOutScreen.
				if( viewportPos.x < screenOffset.x )
				{
					onEdge			= true;
					viewportPos.x	= screenOffset.x;
				}
				else if( viewportPos.x > ( 1f - screenOffset.x ) )
				{
					onEdge			= true;
					viewportPos.x	= 1f - screenOffset.x;
				}
				
				if( viewportPos.y < screenOffset.y )
				{
					onEdge			= true;
					viewportPos.y	= screenOffset.y;
				}
				else if( viewportPos.y > ( 1f - screenOffset.y ) )
				{
					onEdge			= true;
					viewportPos.y	= 1f - screenOffset.y;
				}
				
				if( widgets != null )
				{
					foreach( UIWidget widget in widgets )
					{
						widget.color = onEdge ? colorOutScreen : Color.white;
					}
				}
			}
		
			// The z from mainCamera is used as depth for the conversion. The world z is then
			// replaced by projectObject's own z, so only x and y move.
			Vector3 worldPos = projectionCamera.ViewportToWorldPoint( viewportPos );
			worldPos.z = projectObject.position.z;
			projectObject.position = worldPos;
		}
	}
}
