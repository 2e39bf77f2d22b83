using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace NorneFen.Logic
{
	/// <summary>
	/// What a parent logic knows of a sub-logic registered for one of its statuses.
	/// </summary>
	public abstract class LogicStatusBase : DataContainer
	{
		/// <summary>
		/// Invoked with this logic on every status change.
		/// </summary>
		public EventDelegates1<LogicStatusBase> onChangeStatusBase = new EventDelegates1<LogicStatusBase>();

		protected LogicStatusBase mParentLogic;

		public abstract bool isActive { get; }

		public abstract void EnterLogic();

		/// <summary>
		/// Ends this logic; a parent that runs it as a sub-logic then moves on.
		/// </summary>
		public virtual void EndProcessing()
		{
			LogicStatusBase parent = mParentLogic;
			mParentLogic = null;
			OnEndLogic();
			if (parent)
				parent.OnSubLogicEnded(this);
		}

		protected abstract void OnEndLogic();

		protected abstract void OnSubLogicEnded(LogicStatusBase subLogic);

		internal void SetParentLogic(LogicStatusBase parent)
		{
			mParentLogic = parent;
		}
	}

	/// <summary>
	/// A state machine over the enum S. Entering a status calls OnLeave&lt;old&gt;, then
	/// OnEnter&lt;new&gt;, then runs the coroutine Process&lt;new&gt; and, when it ends, enters
	/// GetNextStatus (the next enum value unless overridden; a status that maps to itself stays).
	/// The hooks are found by name. A status entered from inside a hook stops the running process
	/// and wins. A status with a registered sub-logic runs it and moves on when it ends.
	/// </summary>
	public class LogicStatusBase<S> : LogicStatusBase
		where S : struct, IComparable, IConvertible, IFormattable
	{
		const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public EventDelegates2<S, S> onChangeStatus = new EventDelegates2<S, S>();

		private S mStatus;
		private bool mActive;
		private bool mEntered;
		private int mGeneration;
		private Coroutine mProcess;
		private LogicStatusBase<S> mReplacement;
		private readonly Dictionary<S, LogicStatusBase> mSubLogics = new Dictionary<S, LogicStatusBase>();

		public S status {
			get { return mReplacement ? mReplacement.status : mStatus; }
		}

		public override bool isActive {
			get { return mReplacement ? mReplacement.isActive : mActive; }
		}

		protected virtual void Awake()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void Update()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		/// <summary>
		/// A prefab hands its calls on to the live copy that replaced it.
		/// </summary>
		public void SetReplacement(LogicStatusBase<S> replacement)
		{
			mReplacement = replacement;
		}

		public void RegisterSubLogic(S status, LogicStatusBase subLogic)
		{
			mSubLogics[status] = subLogic;
		}

		public override void EnterLogic()
		{
			if (mReplacement) {
				mReplacement.EnterLogic();
				return;
			}
			mActive = true;
			OnEnterLogic();
		}

		public virtual void OnEnterLogic()
		{
			EnterStatus(default(S));
		}

		protected override void OnEndLogic()
		{
			mActive = false;
			mGeneration++;
			if (mProcess != null)
				StopCoroutine(mProcess);
			mProcess = null;
		}

		public virtual S GetNextStatus(S status)
		{
			Array values = Enum.GetValues(typeof(S));
			int index = Array.IndexOf(values, status);
			return index >= 0 && index + 1 < values.Length ? (S)values.GetValue(index + 1) : status;
		}

		public void EnterStatus(S next)
		{
			if (mReplacement) {
				mReplacement.EnterStatus(next);
				return;
			}
			mActive = true;
			int generation = ++mGeneration;
			if (mProcess != null)
				StopCoroutine(mProcess);
			mProcess = null;

			S prev = mStatus;
			if (mEntered)
				CallHook("OnLeave" + prev);
			if (generation != mGeneration)
				return;

			mStatus = next;
			mEntered = true;
			onChangeStatus.Invoke(prev, next);
			onChangeStatusBase.Invoke(this);
			if (generation != mGeneration)
				return;

			CallHook("OnEnter" + next);
			if (generation != mGeneration || !gameObject.activeInHierarchy)
				return;

			// The process may run through to later statuses at once; only a current one is kept.
			Coroutine process = StartCoroutine(RunStatus(generation, next));
			if (generation == mGeneration)
				mProcess = process;
		}

		IEnumerator RunStatus(int generation, S current)
		{
			IEnumerator process = CallHook("Process" + current) as IEnumerator;
			if (process != null) {
				while (process.MoveNext())
					yield return process.Current;
			}
			if (generation != mGeneration)
				yield break;

			LogicStatusBase subLogic;
			if (mSubLogics.TryGetValue(current, out subLogic) && subLogic) {
				subLogic.SetParentLogic(this);
				subLogic.EnterLogic();
				yield break;
			}
			Advance(generation, current);
		}

		void Advance(int generation, S current)
		{
			mProcess = null;
			S next = GetNextStatus(current);
			if (generation == mGeneration && !next.Equals(current))
				EnterStatus(next);
		}

		protected override void OnSubLogicEnded(LogicStatusBase subLogic)
		{
			LogicStatusBase registered;
			if (mSubLogics.TryGetValue(mStatus, out registered) && registered == subLogic)
				Advance(mGeneration, mStatus);
		}

		object CallHook(string name)
		{
			for (Type t = GetType(); t != null && t != typeof(LogicStatusBase); t = t.BaseType) {
				MethodInfo method = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
				if (method == null)
					continue;
				try {
					return method.Invoke(this, null);
				} catch (TargetInvocationException e) {
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
			return null;
		}
	}
}
