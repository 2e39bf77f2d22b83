// Stand-in for the offer-wall plugin's Android connectivity check (OffterWallManagerPlugin).
using UnityEngine;

public static class OffterWallManagerPlugin
{
	public static bool isConnectionInternet()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
