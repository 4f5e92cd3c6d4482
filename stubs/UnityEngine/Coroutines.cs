// Stand-in for Unity's coroutine scheduler and yield instructions: yield null, WaitForSeconds,
// WaitForEndOfFrame, AsyncOperation, a nested IEnumerator or a Coroutine. A coroutine runs at
// once to its first yield, then resumes in the frame loop; it ends with its owner's object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float resumeAt;
		internal int yieldFrame;
		internal bool done;
	}

	internal static class Coroutines
	{
		private static readonly List<Coroutine> running = new List<Coroutine>();

		public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, routine = routine };
			co.stack.Push(routine);
			running.Add(co);
			Step(co);
			return co;
		}

		public static void Stop(MonoBehaviour owner, Coroutine co)
		{
			// The owner is not checked, so any behaviour stops the coroutine, unlike Unity, where
			// only the behaviour that started it can.
			if (co == null) return;
			co.done = true;
			running.Remove(co);
		}

		public static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in running.Where(c => c.owner == owner && c.routine == routine).ToList()) Stop(owner, co);
		}

		public static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in running.Where(c => ReferenceEquals(c.owner, owner)).ToList()) Stop(owner, co);
		}

		public static void Clear() { running.Clear(); }

		public static void Tick(bool endOfFrame)
		{
			foreach (Coroutine co in running.ToList())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					Stop(co.owner, co);
					continue;
				}
				if (Ready(co, endOfFrame)) Step(co);
			}
		}

		private static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.waitingOn;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w == null) return Time.frameCount > co.yieldFrame;
			if (w is WaitForSeconds) return Time.time >= co.resumeAt - 1e-5f;
			if (w is Coroutine other) return other.done;
			if (w is AsyncOperation op) return op.isDone;
			return Time.frameCount > co.yieldFrame;
		}

		private static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0)
					{
						Finish(co);
						return;
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				co.waitingOn = current;
				co.yieldFrame = Time.frameCount;
				if (current is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
				return;
			}
		}

		private static void Finish(Coroutine co)
		{
			co.done = true;
			running.Remove(co);
		}
	}
}
