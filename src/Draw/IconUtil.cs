using UnityEngine;

namespace Draw
{
	// Pixel work for images and their preview icons. Pixels are rows from the bottom, as Texture2D holds them.
	public static class IconUtil
	{
		// Decodes a PNG (or JPG) image.
		public static Color32[] GetPixelsFromImage(byte[] image, out int width, out int height)
		{
			Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			tex.LoadImage(image);
			width = tex.width;
			height = tex.height;
			Color32[] pixels = tex.GetPixels32();
			Object.Destroy(tex);
			return pixels;
		}

		// Crops the middle square out of the image.
		public static Color32[] MakeSquare(Color32[] pixels, int width, int height, out int newWidth, out int newHeight)
		{
			int size = System.Math.Min(width, height);
			int left = (width - size) / 2;
			int bottom = (height - size) / 2;

			Color32[] square = new Color32[size * size];
			for (int y = 0; y < size; ++y)
			{
				for (int x = 0; x < size; ++x)
				{
					square[y * size + x] = pixels[(bottom + y) * width + left + x];
				}
			}
			newWidth = size;
			newHeight = size;
			return square;
		}

		// Scales the image to the new size, taking the nearest pixel.
		public static Color32[] ResizeImage(Color32[] pixels, int width, int height, int newWidth, int newHeight)
		{
			Color32[] resized = new Color32[newWidth * newHeight];
			for (int y = 0; y < newHeight; ++y)
			{
				int fromY = (int)((y + 0.5f) * height / newHeight);
				for (int x = 0; x < newWidth; ++x)
				{
					int fromX = (int)((x + 0.5f) * width / newWidth);
					resized[y * newWidth + x] = pixels[fromY * width + fromX];
				}
			}
			return resized;
		}

		// Encodes the pixels as a PNG image.
		public static byte[] GetImageFromPixels(Color32[] pixels, int width, int height)
		{
			Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
			tex.SetPixels32(pixels);
			byte[] png = tex.EncodeToPNG();
			Object.Destroy(tex);
			return png;
		}
	}
}
