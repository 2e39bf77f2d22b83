using UnityEngine;
using System;

namespace NorneFen
{
	/// <summary>
	/// Clock.
	/// Real time clock.
	/// </summary>
	public class Clock
	{
		/// <summary>
		/// Until Init runs, Now and UtcNow fall back to the system clock.
		/// </summary>
		private static bool		mInit = false;
		private static DateTime	mSyncUtcTime;
		private static TimeSpan	mUtcToLocal;
		private static float	mSyncUnityTime;

		/// <summary>
		/// Gets a value indicating whether this <see cref="Clock"/> is system time.
		/// </summary>
		/// <value><c>true</c> if is system time; otherwise, <c>false</c>.</value>
		public static bool isSystemTime { get { return !mInit; } }

		/// <summary>
		/// Gets the now date time in local time.
		/// </summary>
		/// <value>The now.</value>
		public static DateTime Now
		{
			get {
				if (mInit)
				{
					// Elapsed time is measured with realtimeSinceStartup, which timeScale does not
					// affect, and added to the synced UTC value at millisecond precision.
					float	deltaTime = Time.realtimeSinceStartup - mSyncUnityTime;
					int		seconds = (int)deltaTime;
					return mSyncUtcTime.Add(new TimeSpan(
						0, 0, 0, seconds, (int)((deltaTime - seconds) * 1000f))).Add(mUtcToLocal);
				}
				return DateTime.Now;
			}
		}

		/// <summary>
		/// Gets the now date time in UTC.
		/// </summary>
		/// <value>The now.</value>
		public static DateTime UtcNow
		{
			get {
				if (mInit)
				{
					float	deltaTime = Time.realtimeSinceStartup - mSyncUnityTime;
					int		seconds = (int)deltaTime;
					return mSyncUtcTime.Add(new TimeSpan(
						0, 0, 0, seconds, (int)((deltaTime - seconds) * 1000f)));
				}
				return DateTime.UtcNow;
			}
		}

		/// <summary>
		/// Inits with UTC time.
		/// </summary>
		/// <param name="utcNow">Utc now.</param>
		public static void Init(DateTime utcNow)
		{
			mInit = true;
			mSyncUtcTime = utcNow;
			mSyncUnityTime = Time.realtimeSinceStartup;
			// The local offset is sampled once at sync time, so a later zone change takes effect
			// only at the next Init.
			mUtcToLocal = DateTime.Now - DateTime.UtcNow;
		}
	}
}
