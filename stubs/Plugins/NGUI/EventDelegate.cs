// Stands in for NGUI's EventDelegate: a method of a behaviour, named as the scene or a script sets it, with the
// objects to pass to it. Buttons run their onClick lists of them; tweens call a Callback when they finish.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	// One argument of the method: the object that is passed.
	[System.Serializable]
	public class Parameter
	{
		public Object obj;
	}

	public delegate void Callback();

	[SerializeField]
	MonoBehaviour mTarget;

	[SerializeField]
	string mMethodName;

	[SerializeField]
	Parameter[] mParameters;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;

		MethodInfo method = FindMethod();
		if (method == null)
		{
			Debug.LogError("Could not find method '" + methodName + "' on " + (target != null ? target.GetType().Name : "null"));
			mParameters = new Parameter[0];
			return;
		}

		mParameters = new Parameter[method.GetParameters().Length];
		for (int i = 0; i < mParameters.Length; ++i)
		{
			mParameters[i] = new Parameter();
		}
	}

	public Parameter[] parameters
	{
		get { return mParameters; }
	}

	// Calls the method with the parameters' objects. False when the target is gone or has no such method.
	internal bool Execute()
	{
		if (mTarget == null)
		{
			return false;
		}

		MethodInfo method = FindMethod();
		if (method == null)
		{
			return false;
		}

		ParameterInfo[] infos = method.GetParameters();
		object[] args = new object[infos.Length];
		for (int i = 0; i < infos.Length; ++i)
		{
			Object obj = (mParameters != null && i < mParameters.Length && mParameters[i] != null) ? mParameters[i].obj : null;
			if (obj != null)
			{
				args[i] = obj;
			}
			else if (infos[i].ParameterType.IsValueType)
			{
				args[i] = System.Activator.CreateInstance(infos[i].ParameterType);
			}
		}

		try
		{
			method.Invoke(mTarget, args);
		}
		catch (TargetInvocationException e)
		{
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}

	// Runs each delegate of the list in turn, as NGUI does: one that changes the list while it runs is not run twice.
	internal static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}

		// NGUI also removes one-shot delegates from the list after running them; these have no
		// one-shot flag.
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i >= list.Count)
				{
					break;
				}
				if (list[i] != del)
				{
					continue;
				}
			}
			++i;
		}
	}

	// The method of that name, public or not, on the target's type or a base type.
	MethodInfo FindMethod()
	{
		if (ReferenceEquals(mTarget, null) || string.IsNullOrEmpty(mMethodName))
		{
			return null;
		}

		for (System.Type type = mTarget.GetType(); type != null; type = type.BaseType)
		{
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (method.Name == mMethodName)
				{
					return method;
				}
			}
		}
		return null;
	}
}
