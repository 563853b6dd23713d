// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): objects live in the scene that Host runs; messages are called by name as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		internal bool pendingDestroy;
		string objectName;

		public virtual string name
		{
			get { return objectName ?? ""; }
			set { objectName = value; }
		}

		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object other)
		{
			if (other == null)
				return IsNull(this);
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static void Destroy(Object obj)
		{
			if (IsNull(obj) || obj.pendingDestroy)
				return;
			obj.pendingDestroy = true;
			Host.destroyQueue.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// A target below the root marks its whole root here, while Unity logs a warning for a
			// target that is not a root object.
			if (go != null)
				go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Instantiate(original, null);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate(original, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			Component comp = original as Component;
			GameObject source = comp != null ? comp.gameObject : (GameObject)original;
			GameObject copy = Cloner.Clone(source, parent);
			if (comp == null)
				return copy;
			return copy.components[source.components.IndexOf(comp)];
		}

		public static Object FindObjectOfType(Type type)
		{
			return Host.FindComponents(type).FirstOrDefault();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Component> found = Host.FindComponents(type).ToList();
			Array array = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				array.SetValue(found[i], i);
			return (Object[])array;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return (T[])FindObjectsOfType(typeof(T));
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool keepOnLoad;
		internal bool isAsset;
		Transform trans;

		/// <summary>
		/// Any string is accepted as a tag in this stub, while Unity throws when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// No range check here, while Unity rejects a layer outside 0 to 31 with an error.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			trans = new Transform();
			trans.gameObjectRef = this;
			this.components.Add(trans);
			Host.objects.Add(this);
			foreach (Type type in components)
				AddComponent(type);
		}

		public Transform transform { get { return trans; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfFlag; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = trans; t != null; t = t.parentRef)
				{
					if (!t.gameObjectRef.activeSelfFlag)
						return false;
				}
				return true;
			}
		}

		internal bool InScene
		{
			get { return !destroyed && !transform.root.gameObject.isAsset; }
		}

		internal bool Live
		{
			get { return InScene && activeInHierarchy; }
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value)
				return;
			List<GameObject> before = transform.Tree().Where(g => g.Live).ToList();
			activeSelfFlag = value;
			if (value)
				Host.Activate(this);
			else
				Host.Deactivate(before);
		}

		internal Component AddComponent(Type type)
		{
			Component comp = Cloner.Create(type);
			comp.gameObjectRef = this;
			components.Add(comp);
			if (Live)
				Host.Awaken(comp);
			return comp;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return transform.Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy)
				return;
			bool received = false;
			foreach (Component comp in components.ToArray())
			{
				if (comp is MonoBehaviour && !comp.destroyed)
					received |= Messages.Call(comp, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}

		public static GameObject Find(string name)
		{
			// The name is compared whole, so a path with '/' finds nothing here, while Unity's
			// GameObject.Find follows such a path through the hierarchy.
			return Host.LiveObjects().FirstOrDefault(g => g.name == name);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// An undefined tag gives null here, and an empty array in FindGameObjectsWithTag,
			// while Unity throws for a tag that is not defined.
			return Host.LiveObjects().FirstOrDefault(g => g.tag == tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Host.LiveObjects().Where(g => g.tag == tag).ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject gameObjectRef;

		public GameObject gameObject { get { return gameObjectRef; } }
		public Transform transform { get { return gameObjectRef.transform; } }

		public override string name
		{
			get { return gameObjectRef.name; }
			set { gameObjectRef.name = value; }
		}

		public string tag
		{
			get { return gameObjectRef.tag; }
			set { gameObjectRef.tag = value; }
		}

		public T GetComponent<T>()
		{
			return gameObjectRef.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return gameObjectRef.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return gameObjectRef.GetComponentsInChildren<T>();
		}
	}

	public class Behaviour : Component
	{
		internal bool disabled;

		public bool enabled
		{
			get { return !disabled; }
			set
			{
				if (disabled != value)
					return;
				disabled = !value;
				if (this is MonoBehaviour && gameObjectRef.Live && awoken)
					Messages.Call(this, value ? "OnEnable" : "OnDisable", null);
			}
		}

		internal bool awoken;
		internal bool started;
	}

	public class MonoBehaviour : Behaviour
	{
		List<Coroutine> coroutineList;

		internal List<Coroutine> coroutines
		{
			get { return coroutineList ?? (coroutineList = new List<Coroutine>()); }
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.Live)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			coroutines.Add(co);
			Host.coroutines.Add(co);
			co.Step();
			return co;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			// With no zero-argument method of that name, Find gives null and the Invoke call
			// throws in this stub, while Unity logs that the coroutine couldn't be started.
			IEnumerator routine = (IEnumerator)Messages.Find(GetType(), methodName, 0).Invoke(this, null);
			Coroutine co = StartCoroutine(routine);
			if (co != null)
				co.methodName = methodName;
			return co;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.Runs(routine))
					co.Stop();
			}
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.methodName == methodName)
					co.Stop();
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
				co.Stop();
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	// Finds and calls the engine's messages (Awake, Start, Update, OnClick, ...) by name, public or not.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		public static MethodInfo Find(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			MethodInfo found;
			if (cache.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
			}
			cache[key] = found;
			return found;
		}

		public static bool Call(Component target, string name, object arg)
		{
			MethodInfo method = arg != null ? Find(target.GetType(), name, 1) : null;
			object[] args = null;
			if (method != null)
				args = new[] { arg };
			else
			{
				method = Find(target.GetType(), name, 0);
				if (method == null)
				{
					method = Find(target.GetType(), name, 1);
					args = new object[] { null };
					if (method != null && method.GetParameters()[0].ParameterType.IsValueType)
						args[0] = Activator.CreateInstance(method.GetParameters()[0].ParameterType);
				}
			}
			if (method == null)
				return false;
			try
			{
				object result = method.Invoke(target, args);
				if (result is IEnumerator routine && target is MonoBehaviour mono)
					mono.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				// Unity only logs an exception thrown inside a message, while this stub also
				// rethrows it to the caller when Host.ThrowExceptions is set.
				if (Host.ThrowExceptions)
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}
	}
}
