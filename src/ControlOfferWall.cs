using UnityEngine;
using NorneFen;
/// <summary>
/// index picks an entry in the configured offer wall list; an index beyond the list, and names
/// matching none of the four known walls, do nothing.
/// </summary>
public class ControlOfferWall : MonoBehaviour {
	public int index;
	
	void OnClick ()
	{
		string[] offerAdTypes;

		offerAdTypes = AlvaraOffterWallManager.instance.offerwalls;

		Debug.Log ("offerwalls : " + offerAdTypes);
		if (offerAdTypes == null || index >= offerAdTypes.Length)
			return;
		if (offerAdTypes [index] == "duomeng") {

			DMOfferWallManagerUnity.instance.DisplayDMOfferWall ();

		} else if (offerAdTypes [index] == "dianru") {
		
			DianRuManagerUnity.instance.DisplayDianRuAdWall ();

		} else if (offerAdTypes [index] == "limei") {
			
			LimeiManagerUnity.instance.RequestImmobView ();
			
		} else if (offerAdTypes [index] == "youmi") {
			
			YouMiManagerUnity.instance.OpenWall ();
			
		}



	}

}
