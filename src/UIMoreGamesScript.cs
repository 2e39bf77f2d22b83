using UnityEngine;

/// <summary>
/// Forwards NGUI clicks on this object to AlvaraHelper.OnClickMoreGame.
/// </summary>
public class UIMoreGamesScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	void OnClick () {
		
        AlvaraHelper.OnClickMoreGame ();
	}
}
