// Stand-in for the Unity engine's coroutines and yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
		internal string methodName;
		internal bool done;
		object waitingFor;
		float resumeTime;
		int resumeFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			routines.Push(routine);
		}

		internal bool Runs(IEnumerator routine)
		{
			return routines.Contains(routine);
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		internal bool EndOfFrameWait
		{
			get { return !done && waitingFor is WaitForEndOfFrame; }
		}

		internal bool Ready
		{
			get
			{
				if (done)
					return false;
				if (waitingFor is WaitForEndOfFrame)
					return false;
				if (waitingFor is WaitForSeconds)
					return Time.frameCount > resumeFrame && Time.time >= resumeTime;
				if (waitingFor is Coroutine)
					return ((Coroutine)waitingFor).done;
				return Time.frameCount > resumeFrame;
			}
		}

		internal void Step()
		{
			while (!done)
			{
				IEnumerator routine = routines.Peek();
				bool more = routine.MoveNext();
				if (done)
					return;
				if (!more)
				{
					routines.Pop();
					if (routines.Count == 0)
					{
						Stop();
						return;
					}
					continue;
				}
				waitingFor = routine.Current;
				if (waitingFor is IEnumerator)
				{
					routines.Push((IEnumerator)waitingFor);
					continue;
				}
				if (waitingFor is WaitForSeconds)
					resumeTime = Time.time + ((WaitForSeconds)waitingFor).seconds;
				resumeFrame = Time.frameCount;
				return;
			}
		}
	}
}
