/*
 * Clears the PSALogic selection when the background is pressed, and while it is held shows a
 * finger collider that follows the last UI camera hit.
 */
using UnityEngine;
using NorneFen;

namespace PopStarArcade
{
	public class PSABackground : MonoBehaviour 
	{
		public Transform colliderFinger;
		
		void Awake()
		{
			if(colliderFinger)
				colliderFinger.gameObject.SetActive(false);
		}
		
		void OnPress(bool pressed)
		{ 
			if(pressed) {
				PSALogic.instance.ClearSelection();
			} 
			if(colliderFinger) {
				colliderFinger.gameObject.SetActive(pressed);
				// Snaps the collider to the touch point right away instead of waiting for the
				// first drag.
				OnDrag(Vector2.zero);
			}
		}

		void OnDrag(Vector2 delta)
		{
			if(colliderFinger) {
				Vector3 pos = UICamera.lastHit.point;
				pos.z = colliderFinger.position.z;
				colliderFinger.position = pos;
			}
		}
	}
}
