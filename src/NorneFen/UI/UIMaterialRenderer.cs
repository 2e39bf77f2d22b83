using UnityEngine;
using NorneFen;

namespace NorneFen.UI
{
	/// <summary>
	/// Runs in edit mode but only applies the panel material while playing.
	/// </summary>
	[ExecuteInEditMode][RequireComponent( typeof( Renderer ) )]
	public class UIMaterialRenderer : MonoBehaviour
	{
		public UIPanel	panel;
		public int		offset;
	
		protected Renderer mRenderer;
	
		// Use this for initialization
		void Start ()
		{
			mRenderer = renderer;
		}
		
		// Update is called once per frame
		void Update ()
		{
			if( !Application.isPlaying )
			{
				return;
			}
			if( panel )
			{	
				Util.Generic.SetUIMaterial( mRenderer, panel, offset );
			}
		}
	}
}
