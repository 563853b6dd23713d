/*
 * Boot scene. It starts two singletons, then tries to read a marker file from StreamingAssets. If
 * that read fails, it requires the Android expansion file and waits for it, or quits when that is
 * impossible. After that it starts the Scanner singleton, plays the intro movie and loads "Home".
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.IO;

public class startup : MonoBehaviour
{
    private bool NeedToLoadExpansionPack = false;

    // Use this for initialization
    void Start()
    {
        Jalvavel.MonoSingleton<Home.Alerts>.InitSingleton();
        Jalvavel.MonoSingleton<BrightnessManager>.InitSingleton();
        StartCoroutine(BootSequence());
    }

    private IEnumerator BootSequence()
    {
        yield return null;
        yield return StartCoroutine(CheckNeedToLoadExpansionPack());
        if (NeedToLoadExpansionPack)
        {
            Debug.Log("Starting expansion pack load sequence...");
            if (GooglePlayDownloader.RunningOnAndroid())
            {
                string expansionFilePath = GooglePlayDownloader.GetExpansionFilePath();

                if (!string.IsNullOrEmpty(expansionFilePath))
                {
                    var mainPath = GooglePlayDownloader.GetMainOBBPath(expansionFilePath);
                    if (string.IsNullOrEmpty(mainPath))
                    {
                        GooglePlayDownloader.FetchOBB();

                        // Polls every 10 seconds with no time limit; boot continues only once a
                        // main OBB path is reported.
                        while (string.IsNullOrEmpty(GooglePlayDownloader.GetMainOBBPath(expansionFilePath)))
                        {
                            yield return new WaitForSeconds(10);
                        }
                    }
                }
                else
                {
                    Debug.LogError("Could not get OBB expansion path! Exiting.");
                    Application.Quit();
                    yield return null;
                    yield break;
                }
            }
            else
            {
                Debug.LogError("Need to load expansion pack, but not running Android!  Something is very, very wrong...");
                Application.Quit();
                yield break;
            }
        }
        Jalvavel.MonoSingleton<Scanner>.InitSingleton();
        // Plays before "Home" loads.
        Handheld.PlayFullScreenMovie("Belrafen Video App.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
        yield return null;
        SceneManager.LoadScene("Home");
    }

    private IEnumerator CheckNeedToLoadExpansionPack()
    {
        string prepend = Application.isEditor ? "file://" : string.Empty;

        using (WWW www = new WWW(prepend + Path.Combine(Application.streamingAssetsPath, "expansion_pack_check.txt")))
        {
            yield return www;
            // Any read error, including a missing file, sets the flag; a readable marker file
            // means no expansion file is needed.
            NeedToLoadExpansionPack = !string.IsNullOrEmpty(www.error);
        }
    }
}
