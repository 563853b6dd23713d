using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Jalvavel
{
	/// <summary>
	/// Small helpers shared by the Jalvavel classes and the game scripts.
	/// </summary>
	public static class Util
	{
		public static T[] ToArray<T>(IEnumerable<T> items)
		{
			return new List<T>(items).ToArray();
		}

		public static IEnumerable<T> Combine<T>(IEnumerable<T> first, IEnumerable<T> second)
		{
			foreach (T item in first)
			{
				yield return item;
			}
			foreach (T item in second)
			{
				yield return item;
			}
		}

		// Coroutine: starts the thread and waits, a frame at a time, until it has ended.
		public static IEnumerator start_and_wait_for_thread(Thread thread)
		{
			thread.Start();
			while (thread.IsAlive)
			{
				yield return null;
			}
		}

		// Seconds since 1970-01-01 UTC.
		public static uint unix_timestamp()
		{
			return (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}
	}
}
