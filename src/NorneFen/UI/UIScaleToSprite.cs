/*
 * Sets this transform's scale from the size of a UISprite when enabled, in the XY plane or, with
 * useXZ, the XZ plane.
 */
using UnityEngine;
using NorneFen;

namespace NorneFen.UI
{
	public class UIScaleToSprite : MonoBehaviour
	{
		public Vector2 baseScale = new Vector2( 1, 1 );
		public UISprite sprite;
	
		public bool useXZ;
	
		protected Transform mTransform;
		protected Transform mSpriteTransform;
		
		void Awake ()
		{
			mSpriteTransform = sprite ? sprite.transform : null;
			mTransform = transform;
		}
		
		void OnEnable()
		{
			RefreshScale();
		}
	
		public void RefreshScale()
		{
			// A 64x32 sprite with baseScale (0.01, 0.01) gives (0.64, 0.32, 1), or (0.64, 1, 0.32)
			// with useXZ.
			mTransform.localScale = new Vector3( sprite.width * baseScale.x, useXZ ? 1f : sprite.height * baseScale.y, useXZ ? sprite.height * baseScale.y : 1f );
		}
	}
}
