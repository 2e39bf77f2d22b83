/*
 * Turns a UIButtonColor into a toggle: each click flips isPushed, and the resting color is
 * pushColor while pushed and defaultColor otherwise. Hover tweens to the hover color and a
 * disabled button shows disabledColor. UpdateColor can set a color at once instead of tweening.
 */
using UnityEngine;

namespace NorneFen.UI
{
    [AddComponentMenu( "NorneFen/UI/PushButton" )]
    public class UIPushButton : UIButtonColor
    {
        public Color pushColor = Color.red;

        protected bool mIsPushed = false;

        public bool isPushed
        {
            get
            {
                return mIsPushed;
            }
            set
            {
                mIsPushed = value;
                UpdateColor( true, true );
            }
        }

        protected override void OnEnable()
        {
            // A disabled button snaps to disabledColor instead of running the base setup.
            if( isEnabled )
            {
                base.OnEnable();
            }
            else
            {
                UpdateColor( false, true );
            }
        }

        protected override void OnHover( bool isOver )
        {
            if( !isEnabled || !enabled )
            {
                return;
            }
            // Leaving hover returns to the pushed or default color, so the toggle state stays
            // visible.
            TweenColor.Begin( tweenTarget, duration, isOver ? hover : ( isPushed ? pushColor : defaultColor ) );
        }

        protected override void OnPress( bool isPressed )
        {
            if( isEnabled )
            {
                base.OnPress( isPressed );
            }
        }

        protected virtual void OnClick()
        {
            isPushed = !isPushed;
        }

        public void UpdateColor( bool shouldBeEnabled, bool immediate )
        {
            if( tweenTarget )
            {
                // Disabled takes priority over the pushed state. The tween runs for 0.15 seconds
                // unless immediate is set.
                Color c = shouldBeEnabled ? ( isPushed ? pushColor : defaultColor ) : disabledColor;
                TweenColor tc = TweenColor.Begin( tweenTarget, 0.15f, c );

                if( immediate )
                {
                    // The color takes its target at once, and the tween is stopped.
                    tc.value = c;
                    tc.enabled = false;
                }
            }
        }
    }
}
