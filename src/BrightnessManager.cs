/*
 * Keeps the screen at 0.5 brightness or more while the app runs. On start, a lower reading is
 * raised to 0.5 and the original is kept so it can be put back on pause or quit. Each frame the
 * brightness is polled, and a reading that differs from the last known value counts as an outside
 * change. That change cancels the restore and calls onChangeFromOutside, whose own handler shows a
 * recalibration notice.
 */
using UnityEngine;
using Jalvavel;

public class BrightnessManager : MonoSingleton<BrightnessManager>
{
    public delegate void OnChangeFromOutsideDelegate(float value);

    private const float threshold = 0.5f;
    private const float notificationDuration = 5;

    private bool restoreOnExit = false;
    private float originalValue = 0;

    private float lastValue = 0;
    // the raise is posted to the UI thread; until it applies, the screen still reads the original value
    private bool raisePending = false;

    public OnChangeFromOutsideDelegate onChangeFromOutside;

    void Start()
    {
        BrightnessController.Initialize();

        float value = BrightnessController.GetBrightness();
        if (value < threshold)
        {
            BrightnessController.SetBrightness(threshold);

            this.restoreOnExit = true;
            this.originalValue = value;
            this.raisePending = true;

            this.lastValue = threshold;
        }
        else
        {
            this.lastValue = value;
        }

        this.onChangeFromOutside += ChangedFromOutside;
    }

    void ChangedFromOutside(float value)
    {
        Notifications.Show("Screen brightness settings have changed\nPlease recalibrate your Tordatia", notificationDuration);
    }

    void Update()
    {
        float value = BrightnessController.GetBrightness();
        // Skips frames until the posted raise lands. With an original of 0.3, readings of 0.3 are
        // ignored; once 0.5 appears it matches lastValue, so nothing fires.
        if (this.raisePending && value == this.originalValue)
        {
            return;
        }
        this.raisePending = false;
        if (value != lastValue)
        {
            this.lastValue = value;
            this.restoreOnExit = false;

            if (this.onChangeFromOutside != null)
            {
                this.onChangeFromOutside(value);
            }
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (this.restoreOnExit)
        {
            if (paused)
            {
                // lastValue follows the restored original, so the next reading isn't taken for an
                // outside change.
                BrightnessController.SetBrightness(this.originalValue);
                this.lastValue = this.originalValue;
            }
            else if (BrightnessController.GetBrightness() == this.originalValue)
            {
                BrightnessController.SetBrightness(threshold);
                this.lastValue = threshold;
                this.raisePending = true;
            }
        }
    }

    void OnApplicationQuit()
    {
        if (this.restoreOnExit)
        {
            BrightnessController.SetBrightness(this.originalValue);
        }
    }
}
