// Stands in for the EasyCodeScanner plug-in, the device's camera code scanner. The camera's picture is the PNG
// file that the setting TORDATIA_SCAN_IMAGE names: launchScanner decodes the code in it with ZXing.Net and sends
// its text with OnScannerMessage. With no picture, or no code in it, the scanner closes: OnScannerEvent("EVENT_CLOSED").
using System;
using System.Collections.Generic;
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

	// The kinds of code that the plug-in's `symbols` number names (ZBar's symbol types); -1 or another number: all.
	static readonly Dictionary<int, BarcodeFormat> symbolFormats = new Dictionary<int, BarcodeFormat>
	{
		{ 8, BarcodeFormat.EAN_8 },
		{ 9, BarcodeFormat.UPC_E },
		{ 12, BarcodeFormat.UPC_A },
		{ 13, BarcodeFormat.EAN_13 },
		{ 25, BarcodeFormat.ITF },
		{ 34, BarcodeFormat.RSS_14 },
		{ 35, BarcodeFormat.RSS_EXPANDED },
		{ 39, BarcodeFormat.CODE_39 },
		{ 57, BarcodeFormat.PDF_417 },
		{ 64, BarcodeFormat.QR_CODE },
		{ 93, BarcodeFormat.CODE_93 },
		{ 128, BarcodeFormat.CODE_128 },
	};

	// The plug-in readies the device's camera here; this camera is a file and needs no readying.
	public static void Initialize()
	{
	}

	// Scans one code of the kind `symbols` names. showUI, message and forceLandscape dress the camera's window,
	// which there is none of here.
	public static void launchScanner(bool showUI, string message, int symbols, bool forceLandscape)
	{
		string text = Decode(Environment.GetEnvironmentVariable(ImageSetting), symbols);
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

	// The text of the code in the picture, or null.
	static string Decode(string path, int symbols)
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
		BarcodeFormat format;
		if (symbolFormats.TryGetValue(symbols, out format))
		{
			reader.Options.PossibleFormats = new List<BarcodeFormat> { format };
		}

		LuminanceSource source = new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
		Result result = reader.Decode(source);
		return (result != null) ? result.Text : null;
	}
}
