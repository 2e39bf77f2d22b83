/*
 * Fits a clipping UIPanel's clip region to the rectangle spanned by two marker transforms. Awake
 * records the panel's starting local position and clip region, and disables the component when a
 * marker is missing. Refresh restores those originals, converts both markers' world positions into
 * panel space, and sets the clip center and size from them. Update re-runs Refresh only when a
 * marker's localPosition has changed.
 */
using UnityEngine;
using NorneFen;

namespace NorneFen.UI
{
	[RequireComponent( typeof( UIPanel ) )]
	public class UIPanelViewport : MonoBehaviour
	{
		public Transform	topLeft;
		public Transform	bottomRight;
	
		private UIPanel		mPanel;
		private Transform	mTransform;
	
		private Vector3		mTopLeftPosition;
		private Vector3		mBottomRightPosition;
	
		private Vector3		mTopLeftLocalPosition;
		private Vector3		mBottomRightLocalPosition;
	
		private Vector3		mOriginPosition;
		private Vector4		mOriginClipping;
	
		void Awake ()
		{
			mPanel					= GetComponent<UIPanel>();
			mTransform				= transform;
			mOriginPosition			= mTransform.localPosition;
		
			mOriginClipping			= mPanel.baseClipRegion;
			
			// Disabling here means Update never runs with a missing marker.
			if( !topLeft || !bottomRight )
			{
				enabled = false;
				return;
			}
			Refresh();
		}
		
		// Update is called once per frame
		void Update ()
		{
			// Only changes to the markers' own localPosition are detected; moving a parent of a
			// marker does not trigger Refresh.
			if( mTopLeftLocalPosition == topLeft.localPosition 
			 && mBottomRightLocalPosition == bottomRight.localPosition )
			{
				return;
			}
	
			Refresh();
		}
	
		private void Refresh()
		{
			// Restoring the original position, clip and offset first makes every Refresh measure
			// from the same starting state.
			mTransform.localPosition	= mOriginPosition;
			mPanel.baseClipRegion		= mOriginClipping;
			mPanel.clipOffset			= Vector2.zero;
		
			mTopLeftLocalPosition		= topLeft.localPosition;
			mBottomRightLocalPosition	= bottomRight.localPosition;
		
			mTopLeftPosition			= topLeft.position;
			mBottomRightPosition		= bottomRight.position;
	
			Vector3 newTopLeftLocalPosition		= mTransform.InverseTransformPoint( mTopLeftPosition );
			Vector3 newBottomRightLocalPosition	= mTransform.InverseTransformPoint( mBottomRightPosition );
		
			Vector2 center						= mTransform.InverseTransformPoint( (mTopLeftPosition + mBottomRightPosition ) / 2f );
			Vector2 size						= newTopLeftLocalPosition - newBottomRightLocalPosition;
			
			// The x difference is negated because topLeft lies left of bottomRight. Markers at
			// local (-100, 50) and (100, -50) give size (-200, 100) and a clip of (0, 0, 200,
			// 100).
			mPanel.baseClipRegion				= new Vector4( center.x, center.y, -size.x, size.y );
		}
	}
}
