using System;

namespace Jalvavel
{
	/// <summary>
	/// An offshoot of the common log management system, Elog.
	/// Collects messages as they are submitted via Elog.
	/// </summary>
	internal static class ElogHub
	{
		public enum Levels
		{
			Off = 0,
			Error,
			Warning,
			Info,
			Spam
		}

		public static void SubmitMessage(Type type, Levels level, string message)
		{
			OnMessageEvents(type, level, message);
		}

		/// <summary>
		/// Starts with an empty delegate, so raising it with no subscribers does not hit null.
		/// </summary>
		private static event Action<Type, Levels, string> OnMessageEvents = delegate { };
	}
}
