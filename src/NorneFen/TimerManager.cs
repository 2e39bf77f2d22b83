using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorneFen
{
	/// <summary>
	/// Timer manager.
	/// </summary>
	public class TimerManager : ManagerBase<TimerManager>
	{
		public string	setTimeURL;
		public bool		systemTimeOnDummyClient = true;
		public int		setTimeMinutes = 10;

		protected HashSet<TimerData>	mTimers = new HashSet<TimerData>();

		protected override void Awake()
		{
			// With the flag set, syncing waits until the client type changes to a non-"Dummy" one;
			// otherwise it starts now unless the client is "Dummy".
			if (systemTimeOnDummyClient)
				NorneFen.Network.NetworkManager.instance.onChangedClientType.Add(OnChangedClientType);
			else if (NorneFen.Network.NetworkManager.instance.clientType != "Dummy")
				StartCoroutine(ProcessSetTime());

			base.Awake();
		}

		protected virtual void OnDestroy()
		{
			if (NorneFen.Network.NetworkManager.instance)
				NorneFen.Network.NetworkManager.instance.onChangedClientType.Remove(OnChangedClientType);
		}

		private void OnChangedClientType()
		{
			if (NorneFen.Network.NetworkManager.instance.clientType != "Dummy")
			{
				// Stops any earlier sync loop so only one keeps polling.
				StopAllCoroutines();

				StartCoroutine(ProcessSetTime());
			}
		}

		/// <summary>
		/// Registers the timer.
		/// Do not register your timer data on your awake method!
		/// </summary>
		/// <param name="timer">Timer.</param>
		public void RegisterTimer(TimerData timer)
		{
			// The set already ignores duplicates, so registering twice is harmless.
			if (!mTimers.Contains(timer))
				mTimers.Add(timer);
		}

		public void UnregisterTimer(TimerData timer)
		{
			mTimers.Remove(timer);
		}

		protected virtual void Update()
		{
			// Timers are updated every frame, from a copy, so a notify callback may register or
			// unregister timers.
			foreach (var timer in new List<TimerData>(mTimers))
				if (timer != null)		timer.UpdateTime();
		}

		private IEnumerator ProcessSetTime()
		{
			// With no URL set, Clock stays on system time.
			if (string.IsNullOrEmpty(setTimeURL))
				yield break;

			while(true)
			{
				using (WWW	www = new WWW(setTimeURL))
				{
					yield return www;

					DateTime	utcTime;
					// Quotation marks are removed before parsing; a reply that does not parse
					// keeps the previous sync and retries next cycle.
					if (DateTime.TryParse(www.text.Replace("\"", string.Empty), out utcTime))
						Clock.Init(utcTime.ToUniversalTime());
				}

				// Resyncs every setTimeMinutes, 10 minutes by default.
				yield return new WaitForSeconds(setTimeMinutes * 60);
			}
		}
	}
}
