/*
 * Runs a pooled popup effect. Start takes its length from the tween's transitionTime, starts the
 * TweenTransform, and Update fades every UIWidget on the object from startColor to endColor over
 * that time. When the time runs out, the object goes back to ObjectCacheManager. OnEnable re-runs
 * Start for reused copies, and SetText fills the label and picks a font.
 */
using UnityEngine;

namespace NorneFen.UI
{
    [RequireComponent( typeof( UIWidget ) )]
    public class UIPopupEffect : TweenTransform
    {
        public float duration = 1f;
        public Color startColor = Color.white;
        public Color endColor = new Color( 1f, 1f, 1f, 0f );
        public AnimationCurve colorCurve = new AnimationCurve( new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f) );

        public Vector3 endScale = new Vector3( 2f, 2f, 2f );

        public UILabel label;
        public UIFont[] fonts;

        private float mRemain;
        private Vector3 mStartScale;

        protected UIWidget[] mWidgets;

        protected override void Start()
        {
            mWidgets = GetComponents<UIWidget>();
            // The inspector value of duration is overwritten here by transitionTime.
            duration = transitionTime;
            mRemain = duration;
            base.Start();
            Begin( true );
        }

        /// <summary>
        /// A copy taken again from the cache has run Start already, so it starts its fade over here.
        /// </summary>
        void OnEnable()
        {
            if( mWidgets != null )
            {
                Start();
            }
        }

        protected override void Update()
        {
            mRemain = Mathf.Max( 0f, mRemain - Time.deltaTime );

            // The curve is read at the remaining fraction, so 1 gives startColor and 0 gives
            // endColor. With the default linear curve, half the time left gives a halfway color,
            // alpha 0.5 for the default colors.
            float alpha = colorCurve.Evaluate( mRemain / duration );
            Color curColor = Color.Lerp( endColor, startColor, alpha );
            foreach( UIWidget widget in mWidgets )
            {
                widget.color = curColor;
            }

            if( mRemain <= 0f )
            {
                ObjectCacheManager.instance.Return( gameObject );
            }
        }

        public void SetText( string text, int font )
        {
            if( !label )
            {
                return;
            }

            label.text = text;
            if( fonts != null && fonts.Length > 0 )
            {
                // An index past the end picks the last font; with 3 fonts, index 5 uses fonts[2].
                font = Mathf.Min( fonts.Length - 1, font );
                label.bitmapFont = fonts[ font ];
            }
        }
    }
}
