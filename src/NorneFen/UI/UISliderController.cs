/*
 * Maps a UISlider's 0 to 1 position onto valueRange, optionally snapped to numberOfSteps. On each
 * change it writes the mapped value into a label, and it hides a sliced foreground sprite when the
 * value is too small for its borders.
 */
using UnityEngine;

namespace NorneFen.UI
{
	[RequireComponent( typeof(UISlider) )]
	public class UISliderController : MonoBehaviour
	{
		public Vector2	valueRange = new Vector2( 0, 1 );
		public int		numberOfSteps;
		public	UILabel	labelValue;
		public	string	labelFormat = "N0";
		public	bool	hideOnSlicedSprite = true;

		private UISlider	mSlider;
		private UISprite	mForegroundSprite;

		public float value
		{
			get{
				if( numberOfSteps <= 1 )
				{
					return Mathf.Lerp( valueRange.x, valueRange.y, mSlider.value );
				}
				// Snaps to the nearest of numberOfSteps evenly spaced points. Range (0, 100), 5
				// steps and slider 0.6 give round(2.4) = 2, then 2 / 4 = 0.5, so the value is 50.
				return Mathf.Lerp( valueRange.x, valueRange.y, Mathf.Round( mSlider.value * ( numberOfSteps - 1 ) ) / ( numberOfSteps - 1 ) );
			}
			set{
				// The setter takes a slider fraction from 0 to 1, not a number in valueRange.
				mSlider.value = value;
			}
		}
	
		void Awake()
		{
			mSlider = GetComponent<UISlider>();
			mForegroundSprite = mSlider.foregroundWidget as UISprite;
			// The delegate is bound by method name, so renaming OnChangeValue stops it from being
			// called.
			mSlider.onChange.Add( new EventDelegate( this, "OnChangeValue" ) );
		}
	
		public void OnChangeValue()
		{
			if( labelValue )
			{
				labelValue.text = value.ToString( labelFormat );
			}
			if( hideOnSlicedSprite && mForegroundSprite != null && mForegroundSprite.type == UISprite.Type.Sliced )
			{
				UISpriteData sprite = mForegroundSprite.GetAtlasSprite();
				// Compares the atlas sprite's left plus right border, divided by the sprite's
				// current width, with the slider value. Borders of 10 and 10 on a width of 200
				// give 0.1, so a value of 0.05 hides the sprite.
				if( (float)( sprite.borderLeft + sprite.borderRight ) / mForegroundSprite.width < mSlider.value )
				{
					mForegroundSprite.enabled = true;
				}
				else
				{
					mForegroundSprite.enabled = false;
				}
			}
		}
	}
}
