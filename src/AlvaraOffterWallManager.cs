using UnityEngine;

public class AlvaraOffterWallManager : MonoBehaviour {
		public static AlvaraOffterWallManager instance;

		[HideInInspector]
		public bool hidestatus;

		[HideInInspector]
		public string[] offterwalls;




		void Start () {
		instance=this;
		FileData.loadFile();
	}




	private void getOffterWallStatus(string statustr)
	{
		string[] statuarr= statustr.Split('-');
		if (statuarr != null && statuarr.Length>0) 
		{
			if(statuarr[0]=="1"||statuarr[0].Equals("1"))
			{
				hidestatus = true;
				string walls=statuarr.Length > 1 ? statuarr[1] : null;

				if(walls!=null)
				{
					offterwalls = walls.Split(',');
				}
			}else
			{
				hidestatus=false;
			}
		}
	}


}
