using UnityEngine;

public class DMOfferWallManagerUnity :MonoBehaviour
{
		public static DMOfferWallManagerUnity instance;

		[HideInInspector]
		public int coinnum;

		void Start ()
		{
				instance = this;
		}

		private static string OfferWall = "OfferWall";
		private static string PublisherId = "YOUR_PUBLISHER_ID"; //多盟
		
		/// <summary>
		/// 消耗积分
		/// </summary>
		/// <param name="coinnum">Coinnum.</param>
		public void ConsumeWithPoint (int coinnum)
		{
			
		}

		public void CheckPoint ()
		{
			
		}

		public  void DisplayDMOfferWall ()
		{
			
		}

		///此处Unity3d 会调用多次
		// `adInfo` 返回values 第一个参数返回的积分是总积分 第二个是已消费积分
		//	@param adInfo 返回的格式 0,0
		public void offerWallDidFinishCheckPointWithTotalPoint (string adInfo)
		{
				// adInfo is "total,consumed"; the spendable amount is total minus consumed, e.g.
				// "120,20" gives 100 points to spend.
				string[] strArry = adInfo.Split(',');
				int totalPoint = 0;
				int consumed = 0;

				// TryParse leaves zero on bad text, but a string with no comma throws on
				// strArry[1] before this.
				int.TryParse (strArry [0], out totalPoint);
				int.TryParse (strArry [1], out consumed);

				int number = totalPoint - consumed;

				Debug.Log("Point:" + number);
				Debug.Log ("duomeng-------offerWallDidFinishCheckPointWithTotalPoint-----chaxu back------------" + adInfo);

				// The spend request is issued here; coins are credited only when the consume
				// callback reports state 1, with the amount asked for here (coinnum).
				coinnum = number;
				ConsumeWithPoint (number);
		}

		/// <summary>
		/// 查询失败回调 error:NSError
		/// </summary>
		/// <param name="error">Error.</param>
		public void offerWallDidFailCheckPointWithError (string error)
		{
				Debug.Log ("check point :" + error);	
		}

		/// <summary>
		/// 消耗 积分 回调
		/// </summary>
		public void offerWallDidFinishConsumePointWithStatusCode (string adInfo)
		{
				// adInfo is "state,total,consumed"; state 1 credits, 2 means not enough points,
				// anything else counts as an unknown error.
				string[] strArry = adInfo.Split(',');
				int state = 0;
				int totalPoint = 0;
				int consumed = 0;
				int.TryParse (strArry [0], out state);
				int.TryParse (strArry [1], out totalPoint);
				int.TryParse (strArry [2], out consumed);

				Debug.Log ("state:" + state + " totalPoint:" + totalPoint + " consumed:" + consumed);

				Debug.Log ("duomeng-------offerWallDidFinishConsumePointWithStatusCode-------xiaohao back----------" + adInfo);
				switch (state) {
		case 1:
				// The credited amount is the amount asked for in ConsumeWithPoint (coinnum), not the
				// total field of the callback.
				// coinstring must always hold an integer text, or int.Parse throws here and
				// nothing is saved.
				FileData.coinstring = (int.Parse (FileData.coinstring) + coinnum).ToString ();
				FileData.saveFile ();
				AlvaraHelper.TD_RewardCoins ("duomengofferwall", coinnum);
						Debug.Log ("consume sucess!");
			
						break;
				case 2:
						coinnum = 0;
						Debug.Log ("not enough point!"); //消耗积分不足
			
						break;
				default:
						coinnum = 0;
						Debug.Log ("consume unknow error!"); //消耗积分未知错误
			
						break;
				}
		}

		/// <summary>
		/// 消耗报错 error：NSError
		/// </summary>
		/// <param name="error">Error.</param>
		public void offerWallDidFailConsumePointWithError (string error)
		{
				Debug.Log ("consume point:" + error);	
		}
}
