/*
 * Shows the pending offer-wall coin balance from FileData.coinstring. On Start and then every 30
 * seconds, it asks all four offer-wall managers to query points; their callbacks add credited
 * coins to that balance. A click moves the balance into the game's coin item.
 */
using UnityEngine;
using NorneFen;
using PopStarArcade;
using System.Collections;

public class GetCoin :MonoBehaviour
{
		public UILabel offerwallCoinNum;
		
		float f_time;

		void Start ()
		{
				offerwallCoinNum.text = FileData.coinstring;
				StartCoroutine (getCoinNum ());
		}

		void OnClick ()
		{
				NorneFen.ItemTemplate template = PopStarArcade.ItemManager.instance.GetRandomItemTemplate (ItemType.Coin);
				int currentCount = PopStarArcade.ItemManager.instance.CountItem (template);
				// The pending balance is added on top of the current coin count, then zeroed and
				// saved so the same coins are not credited twice.
				PopStarArcade.ItemManager.instance.SetItemCount (template, int.Parse (FileData.coinstring) + currentCount);
				FileData.coinstring = "0";
				FileData.saveFile ();
		}

		void Update ()
		{
				f_time += Time.deltaTime;
				// f_time accumulates frame time, and resetting it to zero drops any overshoot past
				// 30 seconds.
				if (f_time >= 30) {
						StartCoroutine (getCoinNum ());
						f_time = 0;
				}
		}

		IEnumerator getCoinNum ()
		{
				bool isconnection = OffterWallManagerPlugin.isConnectionInternet ();
				Debug.Log ("isconnection : " + isconnection);
				if (isconnection) {
						Debug.Log ("Get Coin.......");
						Debug.Log ("DianRuManagerUnity.......");
						DianRuManagerUnity.instance.DQueryPoint ();
						Debug.Log ("DMOfferWallManagerUnity.......");
						DMOfferWallManagerUnity.instance.CheckPoint ();
						Debug.Log ("LimeiManagerUnity.......");
						LimeiManagerUnity.instance.ImmobScoreQuery ();
						Debug.Log ("YouMiManagerUnity.......");
						YouMiManagerUnity.instance.QueryPoint ();
						// The label takes the balance as it is before the one-second wait. Later
						// changes show on the next round.
						offerwallCoinNum.text = FileData.coinstring;
						yield return new WaitForSeconds (1);
						Debug.Log ("FileData.coinstring  :  " + FileData.coinstring);
						FileData.saveFile ();
				}
		}
} 
