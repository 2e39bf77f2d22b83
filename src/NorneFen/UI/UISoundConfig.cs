/*
 * Shows the on or off state of one SoundManager sound type by activating onObjects or offObjects,
 * and toggles that sound type on click.
 */
using UnityEngine;
using DC;
using NorneFen;
using NorneFen.FX;

namespace NorneFen.UI
{
	public class UISoundConfig : MonoBehaviour
	{
		public SoundType	soundType;
		public GameObject[] onObjects;
		public GameObject[] offObjects;
	
		private bool mOn;
	
		// Use this for initialization
		void Start()
		{
			UpdateUI();
		}
	
		private void UpdateUI()
		{
			// The state is read back from SoundManager, so after a click the display follows what
			// the manager reports.
			mOn = SoundManager.instance.IsSoundOn( soundType );
			foreach( GameObject go in onObjects )
			{
				go.SetActive( mOn );
			}
			foreach( GameObject go in offObjects )
			{
				go.SetActive( !mOn );
			}
		}
	
		void OnClick()
		{
			mOn = !mOn;
			SoundManager.instance.ToggleSound( soundType, mOn );
			UpdateUI();
		}
	}
}
