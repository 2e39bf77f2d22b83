/*
 * Plays audioClip through SoundManager when NGUI sends the hover, press or click event chosen by
 * trigger, using the set sound type, volume and pitch.
 */
using UnityEngine;
using NorneFen;
using NorneFen.FX;

namespace NorneFen.UI
{
	public class UIPlaySound : MonoBehaviour
	{
		public enum Trigger
		{
			OnClick,
			OnMouseOver,
			OnMouseOut,
			OnPress,
			OnRelease,
		}

		public AudioClip audioClip;
		public UIPlaySound.Trigger trigger;
		public SoundType soundType = SoundType.UI;
		[Range(0f,1f)]
		public float volume = 1f;
		[Range(0f,2f)]
		public float pitch = 1f;

		/// <summary>
		/// Last hover or press state, used to drop repeated events for the OnMouseOver and OnPress
		/// triggers. Only one trigger is active, so both handlers can share it.
		/// </summary>
		private bool mIsOver = false;

		void OnHover( bool isOver )
		{
			if( trigger == Trigger.OnMouseOver )
			{
				if( mIsOver == isOver ) return;
				mIsOver = isOver;
			}

			// Messages sent with SendMessage also reach disabled components, hence the explicit
			// enabled check.
			if( enabled )
			{
				if( (isOver && trigger == Trigger.OnMouseOver) ||
				    (!isOver && trigger == Trigger.OnMouseOut) )
				{
                    SoundManager.instance.PlaySound( audioClip, soundType, volume, pitch );
				}
			}
		}
		void OnPress( bool isPressed )
		{
			if( trigger == Trigger.OnPress )
			{
				// Two press-down events in a row play only once with the OnPress trigger;
				// OnRelease has no such filter.
				if( mIsOver == isPressed ) return;
				mIsOver = isPressed;
			}

			if( enabled )
			{
				if( (isPressed && trigger == Trigger.OnPress) ||
				    (!isPressed && trigger == Trigger.OnRelease) )
				{
                    SoundManager.instance.PlaySound( audioClip, soundType, volume, pitch );
				}
			}
		}
		void OnClick()
		{
			if( enabled && trigger == Trigger.OnClick )
			{
                SoundManager.instance.PlaySound( audioClip, soundType, volume, pitch );
			}
		}
	}
}
