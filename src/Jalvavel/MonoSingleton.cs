using UnityEngine;

namespace Jalvavel
{
	/// <summary>
	/// A MonoSingleton is created on demand when the Inst static instance member is accessed.
	/// If no instance has been created yet, a new game object holding the component is created.
	/// </summary>
	public class MonoSingleton<T> : MonoBehaviour where T : Component
	{
		private static T inst;
		public static T Inst
		{
			get
			{
				if (!HasInstance)
				{
					// need to create a new instance
					GameObject instGameObject = new GameObject(typeof(T) + "_Instance", typeof(T));
					inst = instGameObject.GetComponent<T>();
				}
				return inst;
			}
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
