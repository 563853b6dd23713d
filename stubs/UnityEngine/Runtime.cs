// Stand-in for the Unity engine's runtime services: Time, Screen, Input and Touch (set by Host), Application,
// Debug (standard output), attributes, and the device side: the intro movie player.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		internal static int frameCount { get; set; }
	}

	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
		/// <summary>
		/// The dpi is fixed at 132 in this stub, unlike Unity, which reports the screen's own
		/// value.
		/// </summary>
		public static float dpi { get { return 132f; } }
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static bool mouseDown;
		static bool mouseDownNow;

		public static Vector3 mousePosition { get; internal set; }
		public static Touch[] touches { get; internal set; }
		public static bool multiTouchEnabled { get; set; }
		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		public static bool GetMouseButton(int button)
		{
			// Only button 0 can read as pressed here; for any other button this stub always gives
			// false, unlike Unity, which also tracks the right and middle buttons.
			return button == 0 && mouseDownNow;
		}

		internal static void BeginFrame()
		{
			mouseDownNow = mouseDown;
		}

		internal static void Reset()
		{
			mouseDown = mouseDownNow = false;
			mousePosition = Vector3.zero;
			touches = new Touch[0];
		}
	}

	public enum RuntimePlatform
	{
		LinuxPlayer,
		IPhonePlayer,
		Android
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// The platform is fixed in this stub, unlike Unity, which reports the platform the player
		/// runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("TORDATIA_DATA");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tordatia");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Host.QuitRequested = true;
		}

		// The device's browser: the page is recorded and logged.
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
			Host.OpenedURL = url;
		}
	}

	public interface ILogger
	{
		void Log(string tag, object message);
		void LogWarning(string tag, object message);
		void LogError(string tag, object message);
	}

	public static class Debug
	{
		class Logger : ILogger
		{
			public void Log(string tag, object message) { Write("", tag + ": " + message); }
			public void LogWarning(string tag, object message) { Write("Warning: ", tag + ": " + message); }
			public void LogError(string tag, object message) { Write("Error: ", tag + ": " + message); }
		}

		public static ILogger unityLogger { get; } = new Logger();

		static void Write(string kind, object message)
		{
			Console.Out.WriteLine(kind + message);
		}

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		internal static void LogException(Exception exception) { Write("Exception: ", exception); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class MultilineAttribute : Attribute
	{
	}

	public enum FullScreenMovieControlMode
	{
		Full,
		Minimal,
		CancelOnInput,
		Hidden
	}

	// The device's movie player: the intro movie is logged, nothing plays.
	public static class Handheld
	{
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			Debug.Log("PlayFullScreenMovie " + path);
		}
	}
}
