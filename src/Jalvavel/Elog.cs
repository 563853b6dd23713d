using System;
using UnityEngine;

// elog: this is a highly configurable logging system.
// Configuration is within the "elog" node of the xml config resource.
// Filtering of logs are done with categories, with levels associated to them.
// To add a new category, use Elog with a new type.

// full example: 
// (in config)
// <elog TestClass="spam" />
// (in code)
// Elog<TestClass>.Info("msg");
// will output: "TestClass: msg" in the console
// will put msg into the ElogHub for any observers.

namespace Jalvavel
{
	/// <summary>
	/// Each T has its own static level and prepend, resolved on first use.
	/// </summary>
	internal static class Elog<T>
	{
		public enum Levels
		{
			Unknown = 0,
			Off,
			Error,
			Warning,
			Info,
			Spam
		}

		public static Levels Level
		{
			get
			{
				// Unknown is the field's default value, so the first read does the lookup. A
				// missing or unparsable setting leaves Error.
				if (level == Levels.Unknown)
				{
					level = Levels.Error;
					string logLevelString = GetLogLevelString();
					if (string.IsNullOrEmpty(logLevelString))
					{
						// no level specified for this type of logging.
						Debug.LogWarning("Unspecified elog level: " + logLevelString + ", for " + typeof(T));
					}
					else
					{
						try
						{
							// Case-insensitive, so "spam" and "SPAM" both work. Enum.Parse also
							// accepts numeric strings.
							level = (Levels)Enum.Parse(typeof(Levels), logLevelString, true);
						}
						catch
						{
							// level isn't in the enum.
							Debug.LogError("Unknown elog level: " + logLevelString + ", for " + typeof(T));
						}
					}

					SetupPrepend();
				}
				return level;
			}
			set
			{
				level = value;
				SetupPrepend();
				Debug.LogWarning("Forced elog level: " + value + ", for " + typeof(T));
			}
		}

		private static readonly string[] prependColors = { "cyan", "blue", "darkblue", "magenta", "green", "lightblue", "lime", "maroon", "navy", "olive", "orange", "purple", "red", "teal", "white", "yellow" };

		public static void Spam(object msg)
		{
			// Higher enum values are more verbose, so this passes only at the Spam level.
			if (Level >= Levels.Spam)
			{
				if (Application.isEditor)
				{
					Debug.Log(prepend + msg);
				}
				else
				{
					Debug.unityLogger.Log(prepend, msg);
				}
				Propagate(Levels.Spam, msg);
			}
		}

		public static void Info(object msg)
		{
			if (Level >= Levels.Info)
			{
				if (Application.isEditor)
				{
					Debug.Log(prepend + msg);
				}
				else
				{
					Debug.unityLogger.Log(prepend, msg);
				}
				Propagate(Levels.Info, msg);
			}
		}

		public static void Warning(object msg)
		{
			if (Level >= Levels.Warning)
			{
				if (Application.isEditor)
				{
					Debug.LogWarning(prepend + msg);
				}
				else
				{
					Debug.unityLogger.LogWarning(prepend, msg);
				}
				Propagate(Levels.Warning, msg);
			}
		}

		public static void Error(object msg)
		{
			if (Level >= Levels.Error)
			{
				if (Application.isEditor)
				{
					Debug.LogError(prepend + msg);
				}
				else
				{
					Debug.unityLogger.LogError(prepend, msg);
				}
				Propagate(Levels.Error, msg);
			}
		}

		private static int StringToNum(string str)
		{
		    int result = 0;
			foreach (char c in str)
			{
				result += c;
			}
			return result;
		}

		private static void Propagate(Levels msgLevel, object msg)
		{
			ElogHub.SubmitMessage(typeof(T), ToHubLevel(msgLevel), Convert.ToString(msg));
		}

		private static ElogHub.Levels ToHubLevel(Levels level)
		{
			switch (level)
			{
			case Levels.Off:
				{
					return ElogHub.Levels.Off;
				}
			case Levels.Error:
				{
					return ElogHub.Levels.Error;
				}
			case Levels.Warning:
				{
					return ElogHub.Levels.Warning;
				}
			case Levels.Info:
				{
					return ElogHub.Levels.Info;
				}
			case Levels.Spam:
				{
					return ElogHub.Levels.Spam;
				}
			}
			Debug.LogError("Unhandled elog type: " + level);
			return ElogHub.Levels.Error;
		}

		private static Levels level;
		private static string prepend;

		#region Configuration

		private static string GetLogLevelString()
		{
			Config.INode root = Config.Root.Child("elog");

			// The attribute key is compared case-insensitively with the full type name, including
			// its namespace.
			string logConfigKey = typeof(T).ToString().ToLower();
			foreach (string key in root.Attributes)
			{
				if (key.ToLower() == logConfigKey)
				{
					return root.Str(key);
				}
			}

			return string.Empty;
		}

		private static void SetupPrepend()
		{
		    if(Application.isEditor)
		    {
				// The color comes from the sum of char codes mod 16, so a type always gets the
				// same color. Example: "AB" is 65 + 66 = 131, and 131 % 16 = 3 gives "magenta".
				string prependColor = prependColors[StringToNum(typeof(T).ToString())%prependColors.Length];
		        prepend = "<i><color=" + prependColor + ">" + typeof(T) + "</color></i>: ";
		    }
		    else
		    {
		        // Outside the editor the type name is passed as the log tag, without markup.
		        prepend = typeof(T).ToString();
		    }
		}
		#endregion
	}
}
