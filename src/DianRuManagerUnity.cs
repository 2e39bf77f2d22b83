using UnityEngine;
public class DianRuManagerUnity : MonoBehaviour
{

		static string appid = "YOUR_APP_ID";//点入

		[HideInInspector]
		public int coinnum;
		public static DianRuManagerUnity instance;

		void Start ()
		{
				instance = this;
		}

		/// <summary>
		/// 展示点入广告
		/// </summary>
		public void DisplayDianRuAdWall ()
		{

		}

		/// <summary>
		/// 查询点入积分
		/// </summary>
		public void DQueryPoint ()
		{
				 
		}

		/// <summary>
		/// 点入消耗积分
		/// </summary>
		/// <param name="coinnum">Coinnum.</param>
		public void DSpendPoint (int coinnum)
		{

		}
		/// <summary>
		/// 点入积分查询回调
		/// </summary>
		/// <param name="point">String.</param>
		public void didReceiveGetScoreResult (string point)
		{
				Debug.Log ("dianru-----------didReceiveGetScoreResult-----huidiao------------" + point);
				if (point != null) {
						// int.Parse throws on text that is not a number; a null point skips the
						// spend.
						coinnum = int.Parse (point);
						DSpendPoint (int.Parse (point)); 
				}
				
		}
		/// <summary>
		/// 点入 积分消耗回调
		/// </summary>
		/// <param name="issuccess">Issuccess.</param>
		public void didReceiveSpendScoreResult (string issuccess)
		{
				Debug.Log ("dianru-----------didReceiveSpendScoreResult-----huidiao------------" + issuccess);
				// Adds the points the last query reported (coinnum).
				if (issuccess == "true") {
						FileData.coinstring = (int.Parse (FileData.coinstring) + coinnum).ToString ();
						FileData.saveFile (); 
				}
		}
}
