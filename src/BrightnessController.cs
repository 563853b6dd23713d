/*
 * Wraps an Android Java plugin for screen brightness. Initialize looks up the current activity,
 * its window and the plugin object, and GetBrightness and SetBrightness then reuse them, so
 * Initialize must run first.
 */
using UnityEngine;

public class BrightnessController : MonoBehaviour
{
    private static AndroidJavaObject activity = null;
    private static AndroidJavaObject window = null;
    private static AndroidJavaObject brightnessPlugin = null;

    public static void Initialize()
    {
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        window = activity.Call<AndroidJavaObject>("getWindow");

        brightnessPlugin = new AndroidJavaObject("com.lanvilix.brightnesscontroller.BrightnessController");
    }

    public static float GetBrightness()
    {
        return brightnessPlugin.CallStatic<float>("GetBrightness", activity);
    }

    public static void SetBrightness(float value)
    {
        // Window changes belong on Android's UI thread, so the set is posted with runOnUiThread
        // and takes effect later, not before this method returns.
        activity.Call("runOnUiThread", new AndroidJavaRunnable(() => brightnessPlugin.CallStatic("SetBrightness", activity, window, value)));
    }
}
