// Stand-in for the TalkingData game analytics SDK: each call is printed and recorded in
// TalkingDataGA.calls instead of being sent.
using System.Collections.Generic;
using UnityEngine;

public enum AccountType { ANONYMOUS }

public static class TalkingDataGA
{
	/// <summary>Every call made, as printed: "TalkingData: OnEvent(id, {key=value})".</summary>
	public static readonly List<string> calls = new List<string>();

	/// <summary>When set, every call is recorded and then fails with this exception, as a broken SDK does.</summary>
	public static System.Exception failure;

	internal static void Record(string method, params object[] args)
	{
		HostCalls.Record(calls, "TalkingData", method, args);
		if (failure != null)
			throw failure;
	}

	public static void OnStart(string appId, string channelId) { Record("OnStart", appId, channelId); }
	public static void OnEnd() { Record("OnEnd"); }
	/// <summary>
	/// Nothing is sent anywhere in this stub: the event and its parameters are only recorded, and
	/// they throw the exception in failure when it is set.
	/// </summary>
	public static void OnEvent(string eventId, Dictionary<string, object> parameters) { Record("OnEvent", eventId, parameters); }

	/// <summary>The stand-in device's id.</summary>
	public static string GetDeviceId()
	{
		Record("GetDeviceId");
		// This stub always returns the same fixed string, unlike the TalkingData SDK, which
		// returns the id of the device it runs on.
		return "talkingdata-stand-in-device";
	}
}

public class TDGAAccount
{
	readonly string mId;

	TDGAAccount(string id) { mId = id; }

	public static TDGAAccount SetAccount(string accountId)
	{
		TalkingDataGA.Record("SetAccount", accountId);
		return new TDGAAccount(accountId);
	}

	public void SetAccountType(AccountType type) { TalkingDataGA.Record("SetAccountType", mId, type); }
}

public static class TDGAVirtualCurrency
{
	public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType)
	{
		TalkingDataGA.Record("OnChargeRequest", orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
	}

	public static void OnChargeSuccess(string orderId) { TalkingDataGA.Record("OnChargeSuccess", orderId); }
	public static void OnReward(double virtualCurrencyAmount, string reason) { TalkingDataGA.Record("OnReward", virtualCurrencyAmount, reason); }
}

public static class TDGAItem
{
	public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency) { TalkingDataGA.Record("OnPurchase", item, itemNumber, priceInVirtualCurrency); }
	public static void OnUse(string item, int itemNumber) { TalkingDataGA.Record("OnUse", item, itemNumber); }
}

public static class TDGAMission
{
	public static void OnBegin(string missionId) { TalkingDataGA.Record("OnBegin", missionId); }
	public static void OnCompleted(string missionId) { TalkingDataGA.Record("OnCompleted", missionId); }
	public static void OnFailed(string missionId, string cause) { TalkingDataGA.Record("OnFailed", missionId, cause); }
}
