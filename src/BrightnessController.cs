using UnityEngine;

public class BrightnessController : MonoBehaviour
{
    private static AndroidJavaObject activity = null;
    private static AndroidJavaObject window = null;
    private static AndroidJavaObject class_ = null;

    public static void Initialize()
    {
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        window = activity.Call<AndroidJavaObject>("getWindow");

        class_ = new AndroidJavaObject("com.lanvilix.brightnesscontroller.BrightnessController");
    }

    public static float GetBrightness()
    {
        return class_.CallStatic<float>("GetBrightness", activity);
    }

    public static void SetBrightness(float value)
    {
        activity.Call("runOnUiThread", new AndroidJavaRunnable(() => class_.CallStatic("SetBrightness", activity, window, value)));
    }
}
