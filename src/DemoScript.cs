/*
 * Debug panel that draws four buttons, one for each offer-wall manager component on this
 * GameObject, and enables only the component whose button was clicked.
 */
using UnityEngine;

public class DemoScript : MonoBehaviour
{
		DianRuManagerUnity dianru;
		DMOfferWallManagerUnity dmofferWall;
		LimeiManagerUnity limei;
		YouMiManagerUnity youmi;

		// Use this for initialization
		void Start ()
		{  
				dianru = GetComponent<DianRuManagerUnity > ();
				dmofferWall = GetComponent<DMOfferWallManagerUnity > ();
				limei = GetComponent<LimeiManagerUnity > ();
				youmi = GetComponent<YouMiManagerUnity > ();
		}

		void OnGUI ()
		{
				GUILayout.BeginVertical ();
			
				if (GUILayout.Button ("dianru")) {
						enabledHide (dianru);
				}
				GUILayout.Space (10);
				if (GUILayout.Button ("dmofferWall")) {
						enabledHide (dmofferWall);
				}
				GUILayout.Space (10);
		  
				if (GUILayout.Button ("limei")) {
						enabledHide (limei);
				}
				GUILayout.Space (10);
				if (GUILayout.Button ("youmi")) {
						enabledHide (youmi);
				}
				GUILayout.Space (10);
				GUILayout.EndVertical ();
		}

		/// <summary>
		/// All four are disabled first and the chosen one is enabled last, so exactly one stays
		/// enabled. Each GetComponent lookup in Start must have found its component, or the first
		/// assignment here throws.
		/// </summary>
		void enabledHide (MonoBehaviour mono)
		{
				dianru.enabled = false;
				dmofferWall.enabled = false;
				limei.enabled = false;
				youmi.enabled = false;
				mono.enabled = true;
		}
}
