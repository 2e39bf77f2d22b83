using UnityEngine;

public class YouMiManagerUnity : MonoBehaviour
{
				
		/// <summary>
		/// Set in Start; GetCoin calls QueryPoint through it, so this component must exist and have
		/// started first.
		/// </summary>
		public static YouMiManagerUnity instance;

		string appid = "YOUR_APP_ID";

		string appkey = "YOUR_APP_KEY";

		[HideInInspector]
		public int  coinnum;

		void Start ()
		{
				instance = this;
		}

		/// <summary>
		/// 打开积分墙
		/// </summary>
		public void OpenWall ()
		{

		}

		/// <summary>
		/// 查询积分
		/// </summary>
		public void QueryPoint ()
		{
				
		}

		/// <summary>
		/// 消耗积分
		/// </summary>
		/// <param name="coinnum">Coinnum.</param>
		public void SpendPoint (int coinnum)
		{

		}
}
