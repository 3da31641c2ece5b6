// Stand-in for the Unity engine: coroutines (Coroutine, YieldInstruction, WaitForSeconds) and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal static readonly List<Coroutine> All = new List<Coroutine>();

		readonly MonoBehaviour mOwner;
		readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		Coroutine mWaitFor;
		float mResumeTime;
		int mResumeFrame;
		internal bool mDone;

		Coroutine(MonoBehaviour owner, IEnumerator routine) { mOwner = owner; mStack.Push(routine); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.mGameObject.Live)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(owner, routine);
			All.Add(co);
			co.Advance();
			return co;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in All) if (co.mOwner == owner) co.mDone = true;
			All.RemoveAll(co => co.mDone);
		}

		// Called once per frame after Update: resumes every coroutine whose wait is over.
		internal static void ResumeAll()
		{
			foreach (Coroutine co in All.ToArray())
			{
				if (co.mDone) continue;
				if (!co.mOwner.mGameObject.Live) { co.mDone = true; continue; }
				if (co.mWaitFor != null || Time.frameCount < co.mResumeFrame || Time.time < co.mResumeTime - 1e-4f) continue;
				co.Advance();
			}
			All.RemoveAll(co => co.mDone);
		}

		void Advance()
		{
			mWaitFor = null;
			while (mStack.Count > 0 && !mDone)
			{
				IEnumerator top = mStack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogError(e.ToString()); mStack.Clear(); break; }
				if (!more) { mStack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { mStack.Push(nested); continue; }
				if (y is Coroutine c && !c.mDone) { mWaitFor = c; return; }
				if (y is Coroutine) continue;
				mResumeFrame = Time.frameCount + 1;
				mResumeTime = y is WaitForSeconds w ? Time.time + w.mSeconds : 0f;
				return;
			}
			mDone = true;
			foreach (Coroutine co in All.ToArray())
				if (co.mWaitFor == this && !co.mDone && co.mOwner.mGameObject.Live) co.Advance();
		}
	}
}
