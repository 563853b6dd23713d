// The host's part, which the Unity player does: runs frames (Start, Update, coroutines, LateUpdate, end of
// frame), sets time, screen and input, sends OnApplicationPause and OnApplicationQuit, holds the assets handed
// to Resources, switches scenes, and resets the engine between tests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static string activeScene = "";
		static string pendingScene;

		// An exception in a script is logged, as the engine does, and thrown on to the host when this is set.
		public static bool ThrowExceptions = true;
		public static bool QuitRequested { get; internal set; }
		// The last page handed to the device's browser.
		public static string OpenedURL { get; internal set; }
		// The device's screen brightness (0..1), read and set through the Android bridge.
		public static float ScreenBrightness;
		// Called when a scene has been loaded, so that the host can build what the scene holds.
		public static event Action<string> SceneLoaded;

		static Host()
		{
			Reset();
		}

		public static void Reset(string sceneName = "")
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				go.components.ForEach(c => c.destroyed = true);
			}
			objects.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			resources.Clear();
			activeScene = sceneName;
			pendingScene = null;
			SceneLoaded = null;
			QuitRequested = false;
			OpenedURL = null;
			float brightness;
			ScreenBrightness = float.TryParse(Environment.GetEnvironmentVariable("TORDATIA_BRIGHTNESS"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out brightness) ? brightness : 1f;
			Time.time = 0;
			Time.deltaTime = 0;
			Time.frameCount = 0;
			// The screen starts at a fixed 1024 by 768 until SetScreen changes it, unlike the
			// Unity player, which reports the device's real screen size.
			Screen.width = 1024;
			Screen.height = 768;
			Input.Reset();
			PlayerPrefs.Reload();
		}

		public static void AddResource(string name, Object asset)
		{
			GameObject go = asset as GameObject;
			if (go != null)
				go.isAsset = true;
			resources[name] = asset;
		}

		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		public static void SetMouse(Vector3 position, bool buttonDown)
		{
			Input.mousePosition = position;
			Input.mouseDown = buttonDown;
		}

		public static void SetTouches(params Touch[] touches)
		{
			Input.touches = touches;
		}

		public static void Frames(int count, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < count && !QuitRequested; i++)
				Frame(deltaTime);
		}

		public static void Frame(float deltaTime = 1f / 60f)
		{
			// What the host did between frames (a click) belongs to the frame before: its Destroy calls are done.
			DestroyQueued();
			// Time moves on by exactly the deltaTime the caller passes, 1/60 s by default, not by
			// measured real time as in the Unity player, so every run sees the same times frame by
			// frame.
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.frameCount++;
			Input.BeginFrame();

			foreach (MonoBehaviour mono in LiveBehaviours())
			{
				if (!mono.started && mono.enabled && mono.gameObject.Live)
				{
					mono.started = true;
					Messages.Call(mono, "Start", null);
				}
			}
			foreach (MonoBehaviour mono in LiveBehaviours())
			{
				if (mono.started && mono.enabled && mono.gameObject.Live)
					Messages.Call(mono, "Update", null);
			}
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.Ready)
					co.Step();
			}
			foreach (MonoBehaviour mono in LiveBehaviours())
			{
				if (mono.started && mono.enabled && mono.gameObject.Live)
					Messages.Call(mono, "LateUpdate", null);
			}
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.EndOfFrameWait)
					co.Step();
			}
			coroutines.RemoveAll(co => co.done);
			EndOfFrame();
		}

		static void EndOfFrame()
		{
			DestroyQueued();
			if (pendingScene != null)
			{
				string scene = pendingScene;
				pendingScene = null;
				foreach (GameObject root in objects.Where(g => g.transform.parentRef == null && !g.keepOnLoad && !g.isAsset).ToArray())
					DestroyNow(root);
				activeScene = scene;
				Debug.Log("Loaded scene " + scene);
				if (SceneLoaded != null)
					SceneLoaded(scene);
			}
		}

		static void DestroyQueued()
		{
			while (destroyQueue.Count > 0)
			{
				Object obj = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (!obj.destroyed)
					DestroyNow(obj);
			}
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mono in LiveBehaviours())
				Messages.Call(mono, "OnApplicationPause", paused);
		}

		public static void Quit()
		{
			foreach (MonoBehaviour mono in LiveBehaviours())
				Messages.Call(mono, "OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		internal static void LoadScene(string name)
		{
			pendingScene = name;
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			return objects.Where(g => g.Live).ToArray();
		}

		internal static IEnumerable<Component> FindComponents(Type type)
		{
			return LiveObjects().SelectMany(g => g.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed)).ToArray();
		}

		static MonoBehaviour[] LiveBehaviours()
		{
			return FindComponents(typeof(MonoBehaviour)).Cast<MonoBehaviour>().ToArray();
		}

		internal static void Activate(GameObject go)
		{
			foreach (GameObject g in go.transform.Tree().ToArray())
			{
				foreach (Component comp in g.components.ToArray())
				{
					if (g.Live && !comp.destroyed)
						Awaken(comp);
				}
			}
		}

		internal static void Awaken(Component comp)
		{
			MonoBehaviour mono = comp as MonoBehaviour;
			if (mono == null)
				return;
			if (!mono.awoken)
			{
				mono.awoken = true;
				Messages.Call(mono, "Awake", null);
			}
			if (mono.enabled && mono.gameObject.Live && !mono.destroyed)
				Messages.Call(mono, "OnEnable", null);
		}

		internal static void Deactivate(List<GameObject> wereLive)
		{
			foreach (GameObject g in wereLive)
			{
				if (g.Live)
					continue;
				foreach (Component comp in g.components.ToArray())
					Disable(comp as MonoBehaviour);
			}
		}

		static void Disable(MonoBehaviour mono)
		{
			if (mono == null)
				return;
			mono.StopAllCoroutines();
			if (mono.awoken && mono.enabled)
				Messages.Call(mono, "OnDisable", null);
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component comp = obj as Component;
				if (comp == null)
				{
					obj.destroyed = true;
					return;
				}
				if (comp.gameObject.Live)
					Disable(comp as MonoBehaviour);
				else
					(comp as MonoBehaviour)?.StopAllCoroutines();
				if (comp is MonoBehaviour && ((MonoBehaviour)comp).awoken)
					Messages.Call(comp, "OnDestroy", null);
				comp.destroyed = true;
				comp.gameObject.components.Remove(comp);
				return;
			}
			GameObject[] tree = go.transform.Tree().ToArray();
			List<GameObject> live = tree.Where(g => g.Live).ToList();
			go.activeSelfFlag = false;
			Deactivate(live);
			foreach (GameObject g in tree)
			{
				foreach (Component comp in g.components.ToArray())
				{
					MonoBehaviour mono = comp as MonoBehaviour;
					if (mono != null && mono.awoken)
						Messages.Call(mono, "OnDestroy", null);
					comp.destroyed = true;
				}
				g.destroyed = true;
				objects.Remove(g);
			}
			if (go.transform.parentRef != null)
				go.transform.parentRef.children.Remove(go.transform);
		}
	}
}
