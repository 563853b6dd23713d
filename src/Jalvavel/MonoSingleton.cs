using UnityEngine;

namespace Jalvavel
{
	/// <summary>
	/// A MonoSingleton is created on demand when the Instance static member is accessed.
	/// If no instance has been created yet, a new game object holding the component is created.
	/// </summary>
	public class MonoSingleton<T> : MonoBehaviour where T : Component
	{
		private static T inst;
		public static T Instance
		{
			get
			{
				// inst is assigned only here, so a T component added to the scene some other way
				// is not found and a second one is created.
				if (!HasInstance)
				{
					// need to create a new instance
					GameObject instGameObject = new GameObject(typeof(T) + "_Instance", typeof(T));
					inst = instGameObject.GetComponent<T>();
				}
				return inst;
			}
		}

		/// <summary>
		/// Creates the instance now and keeps it across scene loads.
		/// </summary>
		public static void InitSingleton()
		{
			// Accessing Instance creates the object first if needed, then marks it to survive
			// scene loads.
			DontDestroyOnLoad(Instance.gameObject);
		}

		public static bool HasInstance
		{
			get
			{
				return inst != null;
			}
		}
	}
}
