// Stand-in for the device side that the scripts reach through the Android Java bridge: the activity
// (com.unity3d.player.UnityPlayer.currentActivity, getWindow, runOnUiThread) and the brightness plug-in
// (com.lanvilix.brightnesscontroller.BrightnessController GetBrightness / SetBrightness), which hold the
// screen's brightness in Host.ScreenBrightness.

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args)
		{
		}

		public T Call<T>(string methodName, params object[] args)
		{
			if (methodName == "getWindow")
				return (T)(object)new AndroidJavaObject("android.view.Window");
			return default(T);
		}

		public void Call(string methodName, params object[] args)
		{
			if (methodName == "runOnUiThread")
				((AndroidJavaRunnable)args[0])();
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			if (methodName == "GetBrightness")
				return (T)(object)Host.ScreenBrightness;
			return default(T);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			if (methodName == "SetBrightness")
				Host.ScreenBrightness = (float)args[2];
		}

		public T GetStatic<T>(string fieldName)
		{
			if (fieldName == "currentActivity")
				return (T)(object)new AndroidJavaObject("android.app.Activity");
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
