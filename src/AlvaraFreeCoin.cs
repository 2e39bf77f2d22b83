/*
 * Shows the free-coin button only when the offer-wall manager reports that offer walls are on.
 */
using UnityEngine;

public class AlvaraFreeCoin : MonoBehaviour {
	public GameObject freeButton;

	void Start () {
		bool offerWallsOn = AlvaraOffterWallManager.instance.offerWallsOn;
		Debug.Log ("offerWallsOn : "+offerWallsOn);
		freeButton.SetActive (offerWallsOn);
	}
	
}
