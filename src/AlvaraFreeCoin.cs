using UnityEngine;

public class AlvaraFreeCoin : MonoBehaviour {
	public GameObject freeButton;

	void Start () {
		bool hidestatus = AlvaraOffterWallManager.instance.hidestatus;
		Debug.Log ("hidestatus : "+hidestatus);
		freeButton.SetActive (hidestatus);
	}
	
}
