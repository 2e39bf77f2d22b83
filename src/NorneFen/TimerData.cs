/*
 * Interpolates a value linearly from startValue to endValue over a time span measured with Clock,
 * in UTC or local time depending on useUtc. Start sets the span and decides whether the timer
 * runs. A driver such as TimerManager then calls UpdateTime each frame, which advances the elapsed
 * time, remaining time and value, stops at the end, and calls Notify under the gap rules. Notify
 * runs onNotify and publishes the chosen values through DataManager. Changing a start or end field
 * resets progress through Setup.
 */
using System;
using UnityEngine;
using NorneFen.Util;

namespace NorneFen
{
	/// <summary>
	/// Timer data.
	/// </summary>
	public class TimerData : IDataContainer
	{
		private DataManager.DataClass	mDataClass;

		private DateTime	mStartTime = Clock.Now;
		private DateTime	mEndTime = DateTime.MaxValue;

		private double		mStartValue;
		private double		mEndValue;
		public bool			isActive;
		public bool			useUtc;

		public bool			notifyRemainTime;
		public bool			notifyElapsedTime;
		public bool			notifyValue;

		/// <summary>
		/// A gap of zero notifies on every update, and a positive gap notifies when the elapsed
		/// time or the value crosses a multiple of it. With the default of -1 for both,
		/// notification happens only at Start and at completion.
		/// </summary>
		public double		notifyValueGap = -1d;
		public double		notifyMSecGap = -1d;

		public EventDelegates1<TimerData>	onNotify = new EventDelegates1<TimerData>();

		private DateTime	mLastTime = Clock.Now;
		private DateTime	mNow = Clock.Now;
		private double		mLastValue;
		private double		mValue;
		private double		mTotalMilliseconds;
		private double		mElapsedMilliseconds;
		private double		mRemainMilliseconds;
		private bool		mJustStarted;

		#region IDataContainer impliment
		public DataManager.DataClass dataClass {
			get {
				if (mDataClass == null && ManagerBase<DataManager>.instance)
					mDataClass = ManagerBase<DataManager>.instance.GetDataClass(this);
				return mDataClass;
			}
		}
		public string[] dataNames {
			get { return dataClass.dataNames; }
		}
		public void UpdateData()
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this);
		}

		public void UpdateData(string dataName)
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this, dataName);
		}

		public void UpdateData(string dataName, object dataValue)
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this, dataName, dataValue);
		}

		public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration)
		{
			if (ManagerBase<DataManager>.instance)
				ManagerBase<DataManager>.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
		}
		#endregion

		public DateTime	startTime {
			get {
				return mStartTime;
			}
			set {
				// An equal value returns early so nothing resets; otherwise Setup rewinds progress
				// to the start and, if the timer is active, recalculates it against the current
				// time.
				if (mStartTime == value)
					return;

				mStartTime = value;
				Setup(isActive);
			}
		}

		public double	startValue {
			get {
				return mStartValue;
			}
			set {
				if (mStartValue == value)
					return;

				mStartValue = value;
				Setup(isActive);
			}
		}

		public DateTime	endTime {
			get {
				return mEndTime;
			}
			set {
				if (mEndTime == value)
					return;

				mEndTime = value;
				Setup(isActive);
			}
		}

		public double	endValue {
			get {
				return mEndValue;
			}
			set {
				if (mEndValue == value)
					return;

				mEndValue = value;
				Setup(isActive);
			}
		}

		public TimeSpan remainTime
		{
			get {
				// Computed from the clock on every read, unlike remainMilliseconds, which changes
				// only in UpdateTime or Setup.
				return mEndTime - (useUtc ? Clock.UtcNow : Clock.Now);
			}
		}

		public DateTime	lastTime {
			get {
				return mLastTime;
			}
		}

		public DateTime	now {
			get {
				return mNow;
			}
		}

		public double	lastValue {
			get {
				return mLastValue;
			}
		}

		[DataObservable]
		public double	value {
			get {
				return mValue;
			}
		}

		[DataObservable]
		public double	totalMilliseconds {
			get {
				return mTotalMilliseconds;
			}
		}

		[DataObservable]
		public double	elapsedMilliseconds {
			get {
				return mElapsedMilliseconds;
			}
		}

		[DataObservable]
		public double	remainMilliseconds {
			get {
				return mRemainMilliseconds;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="TimerData"/> has just started.
		/// </summary>
		/// <value><c>true</c> if just started; otherwise, <c>false</c>.</value>
		public bool		justStarted {
			get {
				return mJustStarted;
			}
		}

		public void Start(System.TimeSpan duration, double startValue, double endValue)
		{
			Start(useUtc ? Clock.UtcNow : Clock.Now, duration, startValue, endValue);
		}

		public void Start(DateTime startTime, System.TimeSpan duration, double startValue, double endValue)
		{
			mStartValue = startValue;
			mEndValue = endValue;
			Start(startTime, duration);
		}

		public void Start(System.TimeSpan duration)
		{
			Start(useUtc ? Clock.UtcNow : Clock.Now, duration);
		}

		/// <summary>
		/// Setup(true) runs UpdateTime, which acts only if the timer was already active and the new
		/// span has begun.
		/// </summary>
		public void Start(DateTime startTime, System.TimeSpan duration)
		{
			DateTime	now = useUtc ? Clock.UtcNow : Clock.Now;

			mStartTime = startTime;
			mEndTime = mStartTime.Add(duration);
			// A span that has not yet begun, or has zero or negative length, leaves the timer
			// inactive. Setup then only rewinds, and the Notify below reports the start value.
			if (now < mStartTime || mEndTime <= mStartTime)
				isActive = false;
			Setup(true);

			if (now < mStartTime || mEndTime <= mStartTime)
				Notify();
			else
			{
				// Set after Setup, so justStarted stays true until the next UpdateTime that runs
				// while active clears it.
				isActive = true;
				mJustStarted = true;
				Notify();
			}
		}

		public void Stop()
		{
			isActive = false;
		}

		public void UpdateTime()
		{
			if (!isActive)
				return;
			
			mJustStarted = false;
			mLastTime = mNow;
			mNow = useUtc ? Clock.UtcNow : Clock.Now;

			double	lastElapsedMilliseconds = mElapsedMilliseconds;
			// Elapsed time is measured from mStartTime. Example: a 10000 ms span with 2500 ms
			// elapsed, start 0 and end 100 gives factor 0.25 and value 25.
			mElapsedMilliseconds = (mNow - startTime).TotalMilliseconds;
			mRemainMilliseconds = mTotalMilliseconds - mElapsedMilliseconds;

			bool	nowDone = false;
			double	factor = mElapsedMilliseconds / mTotalMilliseconds;

			// The factor is clamped at 1 so the final value equals endValue exactly, and that
			// update marks completion.
			if (factor >= 1d)
			{
				factor = 1d;
				nowDone = true;
			}

			mLastValue = mValue;
			mValue = mStartValue + (mEndValue - mStartValue) * factor;

			// Completion always notifies and deactivates. Otherwise a zero gap notifies on every
			// update, a positive millisecond gap takes precedence, and the value gap is checked
			// only when the millisecond gap is not positive.
			if (nowDone)
			{
				isActive = false;
				Notify();
			}
			else if (notifyMSecGap == 0d || notifyValueGap == 0d)
				Notify();
			else if (notifyMSecGap > 0d)
			{
				// Notifies when the count of whole gaps changes. Example: with a gap of 1000,
				// elapsed 1900 and then 2100 give 1 and 2, so it notifies.
				if ((int)(lastElapsedMilliseconds / notifyMSecGap) != (int)(mElapsedMilliseconds / notifyMSecGap))
					Notify();
			}
			else if (notifyValueGap > 0d && (int)(mLastValue / notifyValueGap) != (int)(mValue / notifyValueGap))
				Notify();
		}

		protected void Setup(bool calcNow)
		{
			// Rewinds to the start: now and last time become startTime, elapsed is zero, remaining
			// equals the total, and the value equals startValue. totalMilliseconds is published
			// here because it changes only with the span.
			mNow = mStartTime;
			mLastTime = mNow;
			mTotalMilliseconds = (endTime - startTime).TotalMilliseconds;
			mElapsedMilliseconds = 0d;
			mRemainMilliseconds = mTotalMilliseconds;
			UpdateData("totalMilliseconds", totalMilliseconds);

			mValue = mStartValue;
			mLastValue = mValue;

			// With calcNow set, UpdateTime moves these fields to the current time at once, but
			// only while isActive.
			if (calcNow)
				UpdateTime();
		}

		protected void Notify()
		{
			// Callbacks run first; then only the values whose notify flags are set are published.
			if (onNotify != null)
				onNotify.Invoke(this);
			if (notifyRemainTime)
				UpdateData("remainMilliseconds", remainMilliseconds);
			if (notifyElapsedTime)
				UpdateData("elapsedMilliseconds", elapsedMilliseconds);
			if (notifyValue)
				UpdateData("value", value);
		}
	}
}
