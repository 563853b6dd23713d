/*
 * Shows startup popups. The first CheckHomeAlert waits one frame and then shows a welcome popup
 * once, remembered in PlayerPrefs; on later launches it shows the recalibration alert instead. The
 * recalibration alert also appears on the first resume from pause in a session.
 */
using System.Collections;
using UnityEngine;

namespace Home
{
    public class Alerts : Jalvavel.MonoSingleton<Alerts>
    {
        private const string first_alert_key = "tordatia-device-alert-displayed";
        private const string recalibrate_alert_key = "show-recalibrate-alert";

        private bool home_alert_was_displayed;
        private bool calibrate_was_displayed;

        public void CheckHomeAlert()
        {
            if (!home_alert_was_displayed)
            {
                StartCoroutine(ShowStartupAlertNextFrame());
            }
        }

        private IEnumerator ShowStartupAlertNextFrame()
        {
            yield return null;

            if (!PlayerPrefs.HasKey(first_alert_key))
            {
                PopupMgr.ShowPopup(
                    "Welcome!",
                    "Use an Tordatia smart robot to fully enjoy this application.\nAlways set the screen brightness to 100% and recalibrate Tordatia for reliable performance.",
                    PopupMgr.Style.done, null, null, null
                );

                PlayerPrefs.SetInt(first_alert_key, 1);
            }
            else 
            {
                ShowRecalibrateAlert();
            }

            // The flag is set only after the frame wait, so two calls in the same frame each start
            // a popup coroutine.
            home_alert_was_displayed = true;
        }

        private void OnApplicationPause(bool paused)
        {
            if (!calibrate_was_displayed && !paused)
            {
                ShowRecalibrateAlert();
                calibrate_was_displayed = true;
            }
        }

        private void ShowRecalibrateAlert()
        {
            // Shown when the key is missing or holds anything but 0; only a stored 0 hides it. The
            // key is also handed to the popup.
            if (!PlayerPrefs.HasKey(recalibrate_alert_key) || PlayerPrefs.GetInt(recalibrate_alert_key) != 0)
            {
                PopupMgr.ShowPopup("Alert", "Please recalibrate your Tordatia.", PopupMgr.Style.help, recalibrate_alert_key, null, null);
            }
        }
    }
}
