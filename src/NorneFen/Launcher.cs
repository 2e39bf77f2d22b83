using UnityEngine;

namespace NorneFen {	
	/// <summary>
	/// Spawns objectToLaunch beside itself once each time it is enabled, then can return itself to
	/// the object cache.
	/// </summary>
	public class Launcher : MonoBehaviour {
		public Toggler	toggler;
		public bool		destroyAfterLaunch = true;
		
		public GameObject	objectToLaunch;		// initialized from inspector
		
		bool			mLaunched = false;
		
		protected virtual void OnLaunched(GameObject launched) {
			
		}
		
		protected virtual void Launch() {
			if (gameObject.activeInHierarchy && objectToLaunch) {
				GameObject new_obj = ManagerBase<ObjectCacheManager>.instance.Instantiate(objectToLaunch, transform.parent, true);
				NGUITools.SetLayer(new_obj, gameObject.layer);
				
				OnLaunched(new_obj);
			}
			
			// Runs even when nothing was spawned, so an inactive or empty launcher still goes back
			// to the cache.
			if (destroyAfterLaunch) {
				ManagerBase<ObjectCacheManager>.instance.Return(gameObject);
			}
		}
		
		protected virtual void OnEnable() {
			// Guards against launching twice before the next disable.
			if (mLaunched) {
				return;
			}
			
			// Set before Launch, whose return to the cache disables this launcher and so clears
			// the flag for its next use.
			mLaunched = true;
			
			Launch();
		}
		
		protected virtual void OnDisable() {
			// Reset here so a pooled instance launches again when reused.
			mLaunched = false;
		}
	}
}
