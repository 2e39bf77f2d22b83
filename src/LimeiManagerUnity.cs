/*
 * Drives one ad SDK through ImmobManager for four ad units. Start registers each unit and shows
 * the interstitial, RequestImmobView requests the points wall, and the SDK's callbacks report
 * readiness, dismissal, score queries and score spends. A query callback stores the score in
 * coinnum and asks to spend all of it. A successful spend callback then adds coinnum to
 * FileData.coinstring and saves it.
 */
using UnityEngine;
using System;

public class LimeiManagerUnity : MonoBehaviour
{
		/// <summary>
		/// Selects which unit ImmobViewDidReceiveAd checks and shows: 1 is Banner, 2 is AdWall and
		/// 3 is FullScreen. The values 4 and the default 0 show nothing.
		/// </summary>
		private int AdType;
		/// <summary>
		/// Score from the last query callback, credited to the balance when the spend callback
		/// succeeds.
		/// </summary>
		private int coinnum;
		public static LimeiManagerUnity instance;
		static string Banner = "Banner";
		static string AdWall = "AdWall";
		static string FullScreen = "FullScreen";
		static string Interstitial = "Interstitial";
		static string BannerAdId = "YOUR_BANNER_AD_ID";//限妹
		static string AdWallAdId = "YOUR_ADWALL_AD_ID";
		static string FullScreenAdId = "YOUR_FULLSCREEN_AD_ID";
		static string InterstitialAdId = "YOUR_INTERSTITIAL_AD_ID";
	
		string labelString = "Click The Button";

		void Start ()
		{
				instance = this;
				// Each unit ID is passed with this object's name and a unit name, and later
				// ImmobManager calls use that unit name.
				ImmobManager.InitializeImmob (BannerAdId, this.name, null,Banner);
				ImmobManager.InitializeImmob (AdWallAdId, this.name, null,AdWall);
				ImmobManager.InitializeImmob (FullScreenAdId, this.name, null,FullScreen);
				ImmobManager.InitializeImmob (InterstitialAdId, this.name, null,Interstitial);
				ImmobManager.RequestImmobView(Interstitial);
				ImmobManager.ImmobAddAdViewOntoParentView (Interstitial, 0f, 0f);
		}

		/// <summary>
		/// 展示积分广告
		/// </summary>
		public void RequestImmobView ()
		{
				// Set before the request so that the readiness callback displays the wall unit.
				AdType = 2;
				ImmobManager.RequestImmobView(AdWall);
				ImmobManager.ImmobGetUDID (AdWall);
				
		}

		/// <summary>
		/// 查询积分
		/// </summary>
		public void ImmobScoreQuery ()
		{
		}

		/// <summary>
		/// 消耗积分
		/// </summary>
		/// <param name="score">Score.</param>
		public void ImmobScoreSubstract (int score)
		{
		}

		public void ImmobViewDidReceiveAd (string adunitID)
		{
				labelString = "done";
				int value = 0;
				
				// With AdType 0 or 4, value stays 0 and the else branch reports the ad as not
				// ready.
				switch (AdType) {
				case 1:
						value = ImmobManager.ImmobGetIsAdReady(Banner);
						break;
				case 2:
						value = ImmobManager.ImmobGetIsAdReady(AdWall);
						break;
				case 3:
						value = ImmobManager.ImmobGetIsAdReady (FullScreen);
						break;
				case 4:
						break;
				}

				if (value == 1) {
						labelString = "Ad Ready " + adunitID;
						switch (AdType) {
						case 1:
								ImmobManager.ImmobAddAdViewOntoParentView (Banner, 0f, 0f);
								ImmobManager.DisplayImmobView (Banner);
								break;
						case 2:
								ImmobManager.ImmobAddAdViewOntoParentView (AdWall, 0f, 0f);
								ImmobManager.DisplayImmobView (AdWall);
								break;
						case 3:
								ImmobManager.ImmobAddAdViewOntoParentView (FullScreen, 0f, 0f);
								ImmobManager.DisplayImmobView (FullScreen);
								break;
						case 4:
								break;
						}
						
						
				} else {
						labelString = "Ad Not Ready";
				}
		}

		/// <summary>
		/// Called when the ad view is dismissed.
		/// </summary>
		/// <param name="adunitID">The ad view id.</param>
		public void ImmobOnDismissScreen (string adunitID)
		{
				labelString = "ImmobOnDismissScreen " + adunitID;
		
		}
	
		/// <summary>
		/// 积分查询回调
		/// </summary>
		/// <returns>The score query.</returns>
		/// <param name="adInfo">Ad info.</param>
		public void ImmobViewQueryScore (string adInfo)
		{
				// adInfo is comma-separated, and only its first field, the score, is used.
				// int.Parse throws on a non-numeric field before coinnum is changed.
				string[] strArry = adInfo.Split(',');
				string strnum = strArry [0];
				coinnum = int.Parse (strnum);
				Debug.Log ("limei-------ImmobScoreQuery------ back -----------");
				ImmobScoreSubstract (int.Parse (strnum)); //可消耗的积分 不过必须大于0
				labelString = "Current Score: " + strnum;
		}

		/// <summary>
		/// 消耗积分回调
		/// </summary>
		/// <returns>The score substract.</returns>
		public void ImmobViewReduceScore (string adInfo)
		{
				string[] strArry = adInfo.Split(',');
				string strnum = strArry [0];
				int i = 0;
				// TryParse leaves i at 0 for a non-numeric first field, and that counts as
				// failure; only 1 means success.
				int.TryParse (strnum, out i);
				Debug.Log ("limei-------ImmobViewReduceScore-----------------" + adInfo);
				if (i == 1) {
					labelString = "Reduce Score Success";
						
						// Credits coinnum from the last query. For example, a balance of "10" and
						// coinnum 25 give "35", which is then saved.
						FileData.coinstring = (int.Parse (FileData.coinstring) + coinnum).ToString ();
						FileData.saveFile ();
						AlvaraHelper.TD_RewardCoins ("limeiofferwall", coinnum);
				} else {
						labelString = "Reduce Score Fail";
				}
		}
	
}
