using UnityEngine;
using UnityEngine.SceneManagement;

// The start: does the host's part for the first scene, which holds one object with `startup`,
// and runs frames until the scene "Home" is loaded or the app quits.
public static class Program
{
	public static int Main()
	{
		Host.ThrowExceptions = false;
		new GameObject("startup", typeof(startup));
		for (int frame = 0; frame < 600 && !Host.QuitRequested; frame++)
		{
			Host.Frame();
			if (SceneManager.GetActiveScene().name == "Home")
			{
				Debug.Log("Boot done: scene Home is loaded");
				return 0;
			}
		}
		Debug.LogError("Boot did not reach Home");
		return 1;
	}
}
