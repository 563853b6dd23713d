// Stands in for the device's photo gallery picker. The picture the user picks is the file that the setting
// TORDATIA_GALLERY_IMAGE names; with none set, or no such file, the user cancelled.
using System;
using System.IO;

public static class ImagePicker
{
	const string ImageSetting = "TORDATIA_GALLERY_IMAGE";

	// Hands the picked picture's bytes to onPicked, or null when the pick is cancelled.
	public static void Pick(Action<byte[]> onPicked)
	{
		string path = Environment.GetEnvironmentVariable(ImageSetting);
		byte[] bytes = null;
		if (!string.IsNullOrEmpty(path) && File.Exists(path))
		{
			bytes = File.ReadAllBytes(path);
		}
		if (onPicked != null)
		{
			onPicked(bytes);
		}
	}
}
