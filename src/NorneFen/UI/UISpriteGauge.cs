/*
 * Draws a value from 0 to 1 as a row of sprites, each switched between a full and an empty name
 * and color.
 */
using UnityEngine;

namespace NorneFen.UI
{
	public class UISpriteGauge : MonoBehaviour
	{
		public	UISprite[]	sprites = new UISprite[ 0 ];
		
		public	string		fullName = string.Empty;
		public	Color		fullColor = Color.white;
		public	string		emptyName = string.Empty;
		public	Color		emptyColor = Color.black;

		private	float		mValue = 0f;

		public float value
		{
			get
			{
				return mValue;
			}
			set
			{
				mValue = value;
				Refresh();
			}
		}

		public void Refresh()
		{
			if( sprites.Length == 0 )
			{
				return;
			}

			float valuePerSprite = 1f / sprites.Length;
			for( int ii = 0; ii < sprites.Length; ii++ )
			{
				// Each sprite counts as full once the value reaches its midpoint. With 4 sprites
				// the thresholds are 0.125, 0.375, 0.625 and 0.875, so 0.6 fills the first two.
				bool full = value >= ( ii + 0.5f ) * valuePerSprite;
				if( full )
				{
					// An empty name leaves the spriteName unchanged, while the color is always
					// set.
					if( fullName != string.Empty )
					{
						sprites[ ii ].spriteName = fullName;
					}
					sprites[ ii ].color = fullColor;
				}
				else
				{
					if( emptyName != string.Empty )
					{
						sprites[ ii ].spriteName = emptyName;
					}
					sprites[ ii ].color = emptyColor;
				}
			}
		}
	}
}
