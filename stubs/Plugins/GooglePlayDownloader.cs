// Stands in for the GooglePlayDownloader plug-in, Android's expansion file (OBB) downloader. It answers as the
// platform is: this player is not Android, so there is no expansion storage, no OBB path and nothing to fetch.
using UnityEngine;

public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid()
	{
		return Application.platform == RuntimePlatform.Android;
	}

	// The folder of the expansion files on the device's external storage; null off Android.
	public static string GetExpansionFilePath()
	{
		return null;
	}

	// The main expansion file under that folder, when it has been downloaded; null off Android.
	public static string GetMainOBBPath(string expansionFilePath)
	{
		return null;
	}

	// Starts Android's download of the expansion files; off Android there is nothing to download.
	public static void FetchOBB()
	{
	}
}
