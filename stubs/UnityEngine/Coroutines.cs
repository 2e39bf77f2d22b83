// Stand-in for the Unity engine (UnityEngine): coroutines and the things they wait on. A
// coroutine runs to its first yield at once and resumes on null (next frame), WaitForSeconds
// (simulated seconds), WWW and AsyncOperation (when done), a Coroutine (when it ends), a nested
// IEnumerator, or WaitForEndOfFrame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Progress is only ever 0 or 1 in this stub; Unity reports values in between, and stops at
		/// 0.9 while allowSceneActivation is false.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public bool allowSceneActivation = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		object mWait;
		int mWaitFrame;
		float mWaitUntil;

		internal void Wait(object instruction)
		{
			mWait = instruction;
			mWaitFrame = Time.frameCount;
			if (instruction is WaitForSeconds w)
				mWaitUntil = Time.time + w.seconds;
		}

		internal bool Ready(bool endOfFrame)
		{
			if (mWait is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame || Time.frameCount <= mWaitFrame)
				return false;
			if (mWait is WaitForSeconds)
				return Time.time >= mWaitUntil - 1e-4f;
			if (mWait is Coroutine c)
				return c.done;
			if (mWait is WWW www)
				return www.isDone;
			if (mWait is AsyncOperation op)
				return op.isDone;
			return true;
		}
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> sRunning = new List<Coroutine>();

		internal static void Clear() { sRunning.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			c.stack.Push(routine);
			sRunning.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in sRunning.ToArray())
				if (c.owner == (object)owner && match(c))
				{
					c.done = true;
					sRunning.Remove(c);
				}
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					moved = false;
					c.stack.Clear();
				}
				if (c.done)
					return;
				if (!moved)
				{
					if (c.stack.Count > 0)
						c.stack.Pop();
					if (c.stack.Count == 0)
					{
						c.done = true;
						sRunning.Remove(c);
						return;
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				c.Wait(current);
				return;
			}
		}

		internal static void Tick(bool endOfFrame)
		{
			foreach (Coroutine c in sRunning.ToArray())
				if (!c.done && c.owner && c.Ready(endOfFrame))
					Advance(c);
		}
	}
}
