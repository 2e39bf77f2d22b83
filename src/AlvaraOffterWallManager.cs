/*
 * Holds the offer-wall on/off flag and the wall list for other components, which read them through
 * the static instance set in Start.
 */
using UnityEngine;

public class AlvaraOffterWallManager : MonoBehaviour {
		public static AlvaraOffterWallManager instance;

		[HideInInspector]
		public bool offerWallsOn;

		[HideInInspector]
		public string[] offerwalls;




		void Start () {
		instance=this;
		FileData.loadFile();
	}




	private void getOffterWallStatus(string statustr)
	{
		// "1-a,b" turns walls on with the list a and b. "1" turns them on and keeps the previous
		// list. Any other first part turns them off and leaves the list as it was.
		string[] statuarr= statustr.Split('-');
		if (statuarr != null && statuarr.Length>0) 
		{
			if(statuarr[0]=="1"||statuarr[0].Equals("1"))
			{
				offerWallsOn = true;
				string walls=statuarr.Length > 1 ? statuarr[1] : null;

				if(walls!=null)
				{
					offerwalls = walls.Split(',');
				}
			}else
			{
				offerWallsOn=false;
			}
		}
	}


}
