using UnityEngine;

namespace Luck
{
	// A picture chosen from the device's photo gallery.
	public static class ProfilePicture
	{
		// the picture's bytes, or null when the choice was cancelled
		public delegate void OnImageSelectedDelegate(byte[] image);

		// Asks the gallery for a picture. The button, camera and title place and name the gallery's window
		// where the device shows one.
		public static void SelectImage(OnImageSelectedDelegate onSelected, GameObject button, Camera camera, string title)
		{
			ImagePicker.Pick(bytes => onSelected(bytes));
		}

		public static Texture2D GetProfileTexture(byte[] image)
		{
			Texture2D tex = new Texture2D(256, 256, TextureFormat.ARGB32, false);
			tex.LoadImage(image);
			return tex;
		}
	}
}
