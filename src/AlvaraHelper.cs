/*
 * Connects the game to native Android billing and to TalkingData analytics. Start fills two static
 * price tables. buyProduct reads them to log a charge request, then asks the Android activity,
 * through AndroidCall, to handle the purchase. PurchaseCallBack receives the outcome, credits the
 * product through BillingManager and re-enables the dialog input that buyProduct locked. The TD_
 * methods wrap analytics calls and log any exception instead of rethrowing it. One PlayerPrefs
 * flag links OnGameStart, SetMusicEnable and finishGameExit. mChannel, set by TD_StareWithChannel,
 * tags analytics sessions and decides whether OnGameExit hands the exit to the activity.
 */
using UnityEngine;
using NorneFen.UI;
using NorneFen.Billing;
using NorneFen.Util;
using NorneFen.GGame;
using System;
using System.Collections.Generic;
using NorneFen;
using NorneFen.FX;
using UnityEngine.SocialPlatforms;

public class AlvaraHelper : MonoBehaviour
{
    public static AlvaraHelper Instance;

    /// <summary>
    /// Real-money amount for each product ID, reported with the currency code CNY in the charge
    /// request; filled in Start.
    /// </summary>
    static Dictionary<string, double> currencyAmount;
    /// <summary>
    /// Virtual coins granted for each product ID, reported alongside the money amount.
    /// </summary>
    private static Dictionary<string, double> virtualCurrencyAmount;

    public static string currentProduct;

    /// <summary>
    /// Order ID of the latest buyProduct call. PurchaseCallBack reports success against it, so a
    /// second purchase started before the first returns overwrites it.
    /// </summary>
    private static string mOrderId;

    /// <summary>
    /// Guards TD_Login so the analytics account is set once per process.
    /// </summary>
    private static bool isLogin = false;

    /// <summary>
    /// Channel tag used until TD_StareWithChannel stores the real one.
    /// </summary>
    private static string mChannel = "unknow";

    private static Dictionary<string, int> fr;

	/// <summary>
	/// PlayerPrefs key that holds 1 after SetMusicEnable has run and 0 after finishGameExit;
	/// OnGameStart calls the activity only when the key is missing or 0.
	/// </summary>
	private static string hasGetCMCCSound = "hasGetCMCCSound";

    void Start()
    {
        AlvaraHelper.Instance = this;

        // The tables are static but are built here, so buyProduct fails on a null table if it runs
        // before any instance has started.
        currencyAmount = new Dictionary<string, double>();
        virtualCurrencyAmount = new Dictionary<string, double>();

        currencyAmount.Add("com.popstar2.psaitem.coin.1", 2);
        currencyAmount.Add("com.popstar2.psaitem.coin.2", 4);
        currencyAmount.Add("com.popstar2.psaitem.coin.3", 6);
        currencyAmount.Add("com.popstar2.psaitem.coin.4", 10);
        currencyAmount.Add("com.popstar2.psaitem.coin.5", 20);
        currencyAmount.Add("com.popstar2.psaitem.coin.6", 30);

        virtualCurrencyAmount.Add("com.popstar2.psaitem.coin.1", 30);
        virtualCurrencyAmount.Add("com.popstar2.psaitem.coin.2", 66);
        virtualCurrencyAmount.Add("com.popstar2.psaitem.coin.3", 108);
        virtualCurrencyAmount.Add("com.popstar2.psaitem.coin.4", 195);
        virtualCurrencyAmount.Add("com.popstar2.psaitem.coin.5", 420);
        virtualCurrencyAmount.Add("com.popstar2.psaitem.coin.6", 675);
    }

    /// <summary>
    /// 调用计费
    /// </summary>
    /// <param name="ProductID"></param>
    public static void buyProduct(string ProductID)
    {
		// Disables input on an open purchase dialog until PurchaseCallBack passes true; if no
		// dialog is open, nothing is locked.
		LockingOrReleaseOperation (false);

        double currency = 0;
        // An unknown ID leaves both amounts at 0, and the charge is still logged and the Android
        // request still sent. For the third coin pack the amounts are 6 and 108, and the label
        // becomes "6" followed by the fixed suffix.
        currencyAmount.TryGetValue(ProductID, out currency);

        double vCurrency = 0;
        virtualCurrencyAmount.TryGetValue(ProductID, out vCurrency);

        currentProduct = currency.ToString() + "元计费点";

        mOrderId = getOrderId();
        try
        {
            TDGAVirtualCurrency.OnChargeRequest(mOrderId, currentProduct, currency, "CNY", vCurrency, "内购");
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }

        // The outcome arrives later through PurchaseCallBack, not as a return value.
        AndroidCall("handlePurchase", ProductID);
    }
	
	internal static void LockingOrReleaseOperation(bool status){
		// FindObjectOfType returns the first active dialog of that type, or null if there is none.
		PopStarArcade.UIDlgPurchaseItem dialog = FindObjectOfType<PopStarArcade.UIDlgPurchaseItem> ();
		if (dialog)
						dialog.GetComponent<UICamera> ().enabled = status;
	}



    public static void AndroidCall(string funcName, string arg)
    {
        try
        {
            // Gets the running activity through UnityPlayer and calls a Java method by name with
            // one string argument. Any failure, such as the method not existing, is only logged.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call(funcName, arg);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// 计费返回
    /// </summary>
    /// <param name="productID"></param>
    public void PurchaseCallBack(string productID)
    {
        Debug.Log("PurchaseCallBack=" + productID);

        // The strings "0" and "1" are failure codes and are logged as a cancelled purchase. Any
        // other value is treated as the purchased product ID.
        if (productID == "0")
        {
            TD_Event("购买金币", currentProduct, false);
        }
        else if (productID == "1")
        {
            TD_Event("购买金币", currentProduct, false);
        }
        else
        {
            TD_Event("购买金币", currentProduct, true);

            ManagerBase<BillingManager>.instance.OnProductPurchased(productID);

            try
            {
                TDGAVirtualCurrency.OnChargeSuccess(mOrderId);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
		// Runs for every outcome, so the dialog input locked by buyProduct is restored whenever a
		// callback arrives.
		LockingOrReleaseOperation (true);
    }


    public void handleFunction(string func)
    {
        Debug.Log("handleFunction=" + func);
        // Maps a command name to a static method; unknown names are only logged.
        switch (func)
        {
            case "TD_Start":
                TD_Start();
                break;
            case "TD_End":
                TD_End();
                break;
			case "finishGameExit":
				finishGameExit();
				break;
            default:
                Debug.Log("No Such Func:" + func);
                break;
        }
    }

    public void TD_StareWithChannel(string channel)
    {
        Debug.Log("TD_Start,channel=" + channel);
        // Stored before the session starts, so TD_Start and OnGameExit later see the same channel.
        mChannel = channel;
        try
        {
            TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", mChannel);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
        TD_Login();
    }

	public static void TD_Start()
    {
        Debug.Log("TD_Start");
        try
        {
            // Uses the channel stored last, which is "unknow" if TD_StareWithChannel never ran.
            TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", mChannel);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
        TD_Login();
    }


    public static void TD_Login()
    {
		// isLogin is set only after SetAccount succeeds, so a failed attempt is retried at the
		// next session start.
		if (isLogin)
			return;
        try
        {
            TDGAAccount account = TDGAAccount.SetAccount(TalkingDataGA.GetDeviceId());
            account.SetAccountType(AccountType.ANONYMOUS);
            isLogin = true;
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }


    public static void TD_End()
    {
        Debug.Log("TD_End");
        try
        {
            TalkingDataGA.OnEnd();
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }
    /**
     * 单点点击事件
     * event_id 事件ID
     * event_name 事件描述
     * true  click OK
     * false click no
     */
    public static void TD_Event(string event_id, string event_name, bool isOK)
    {

        Dictionary<string, object> map = new Dictionary<string, object>();
        // The event carries a single key, event_name, whose value is the confirm or cancel label.
        // Reports for one event_id are therefore split by name.
        string isSure = isOK ? "确认" : "取消";
        map.Add(event_name, isSure);

        try
        {
            TalkingDataGA.OnEvent(event_id, map);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
        Debug.Log("TD_Event:" + event_id + ", " + event_name + ", " + isSure);
    }

    public static void TD_RewardCoins(string missionName, double coins)
    {

        // The reward reason is the localized text for the mission key, not the key itself.
        String reason = LocalizationManager.instance.Get(missionName);

        try
        {
            TDGAVirtualCurrency.OnReward(coins, reason);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }

    }


    public static void TD_OnUse(string itemName,double price)
    {

        try
        {
            // Records one unit as bought at price and then one unit as used, so every item use
            // also counts as a purchase.
            TDGAItem.OnPurchase(itemName, 1, price);
            TDGAItem.OnUse(itemName, 1);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }

    }






    public static void TD_MissionBegin(string missionId)
    {
        Debug.Log("TD_MissionBegin=" + missionId);
        try
        {
            TDGAMission.OnBegin(missionId);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }


    public static void TD_MissionEnd(string missionId, bool isComplete, string cause = "分数不足")
    {
        Debug.Log("TD_MissionEnd=" + missionId + "," + isComplete + ", " + cause);
        try
        {
            if (isComplete)
            {
                TDGAMission.OnCompleted(missionId);
            }
            else
            {
                TDGAMission.OnFailed(missionId, cause);
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    public static string getOrderId()
    {

        // Seventeen digits of local time down to milliseconds, followed by an unpadded random
        // number from 0 to 999, giving 18 to 20 characters. Two calls in the same millisecond can
        // still produce the same ID.
        return System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + UnityEngine.Random.Range(0, 1000);
    }

	public static void OnGameStart()
	{
        // On first launch the key is missing, so the activity is called. After SetMusicEnable
        // stores 1, later launches skip the call until finishGameExit resets the key to 0.
        if ((!PlayerPrefs.HasKey(hasGetCMCCSound)) || (PlayerPrefs.GetInt(hasGetCMCCSound)==0))
        {
            AndroidCall("onGameStart", string.Empty);
        }
	}

    public void SetMusicEnable(string arg)
    {
		Debug.Log ("SetMusicEnable:"+arg);
        bool state=false;
        // Only the exact string "false" turns sound off. Anything else, including "False" or an
        // empty string, turns it on.
        if (arg == "false")
        {
            state = false;
        }
        else
        {
            state = true;
        }
		// The same state is applied to all four sound types.
		ManagerBase<SoundManager>.instance.ToggleSound(SoundType.BGM, state);
		ManagerBase<SoundManager>.instance.ToggleSound(SoundType.FX, state);
		ManagerBase<SoundManager>.instance.ToggleSound(SoundType.Ambience, state);
		ManagerBase<SoundManager>.instance.ToggleSound(SoundType.UI, state);
        PlayerPrefs.SetInt(hasGetCMCCSound, 1);
    }

	public static bool OnGameExit()
	{
		// Only for this channel does the activity take over the exit and the method return true;
		// for any other channel the caller gets false and handles the exit itself.
		if (mChannel == "zy001") {
			AndroidCall ("onGameExit", string.Empty);
			return true;
		}
		return false;
	}

	public static void finishGameExit()
	{
		Debug.Log ("TD_End:finishGameExit");
        // Resetting the flag makes OnGameStart call the activity again on the next launch.
        // handleFunction routes "finishGameExit" here.
        PlayerPrefs.SetInt(hasGetCMCCSound, 0);
		TD_End ();
		Application.Quit();
	}

	public static  void OnClickMoreGame()
	{
		AndroidCall ("onMoreGame", string.Empty);
	}
}
