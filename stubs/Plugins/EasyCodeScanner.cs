// Stands in for the EasyCodeScanner plug-in, the device's camera code scanner. The camera's picture is the PNG
// file that the setting TORDATIA_SCAN_IMAGE names: on the frame after launchScanner, the code in it is decoded with
// ZXing.Net and its text sent with OnScannerMessage. With no picture, or no code in it, the scanner closes: OnScannerEvent("EVENT_CLOSED").
using System;
using System.IO;
using StbImageSharp;
using UnityEngine;
using ZXing;

public static class EasyCodeScanner
{
	const string ImageSetting = "TORDATIA_SCAN_IMAGE";

	// the text of a scanned code
	public static event Action<string> OnScannerMessage;

	// what the scanner did, such as "EVENT_CLOSED"
	public static event Action<string> OnScannerEvent;

	// The plug-in readies the device's camera here; this camera is a file and needs no readying.
	public static void Initialize()
	{
	}

	// Scans one code. As on the device, the camera's window opens now and answers later (on the next frame), so a
	// scan can be waiting; showUI, message, symbols and forceLandscape dress the window, which shows nothing here.
	public static void launchScanner(bool showUI, string message, int symbols, bool forceLandscape)
	{
		if (window == null)
		{
			window = new GameObject("EasyCodeScanner", typeof(ScannerWindow));
		}
	}

	static GameObject window;

	// The camera's window: it reads the picture once, answers and closes.
	class ScannerWindow : MonoBehaviour
	{
		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		void Update()
		{
			Destroy(gameObject);
			string text = Decode(Environment.GetEnvironmentVariable(ImageSetting));
			if (text != null)
			{
				if (OnScannerMessage != null)
				{
					OnScannerMessage(text);
				}
			}
			else if (OnScannerEvent != null)
			{
				OnScannerEvent("EVENT_CLOSED");
			}
		}
	}

	// The text of the code in the picture, or null.
	static string Decode(string path)
	{
		if (string.IsNullOrEmpty(path) || !File.Exists(path))
		{
			return null;
		}

		ImageResult image;
		try
		{
			image = ImageResult.FromMemory(File.ReadAllBytes(path), ColorComponents.RedGreenBlueAlpha);
		}
		catch (Exception e)
		{
			Debug.LogError("The scanner could not read the picture " + path + ": " + e.Message);
			return null;
		}

		BarcodeReaderGeneric reader = new BarcodeReaderGeneric();
		reader.Options.TryHarder = true;

		LuminanceSource source = new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
		Result result = reader.Decode(source);
		return (result != null) ? result.Text : null;
	}
}
