// Stand-in for the Unity engine's renderer side: Texture, Texture2D and RenderTexture hold pixels (PNG through
// StbImageSharp / StbImageWriteSharp), Graphics.Blit copies, GL.Clear clears; Camera is orthographic and draws
// nothing; Shader, Material, Mesh and the renderers keep what they are given.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5
	}

	public enum RenderTextureFormat
	{
		ARGB32
	}

	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}

	public class Texture : Object
	{
		internal Color32[] pixels;

		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode { get; set; }

		internal void Allocate(int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color32[w * h];
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format = TextureFormat.ARGB32, bool mipChain = false)
		{
			Allocate(width, height);
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])pixels.Clone();
		}

		public void SetPixels32(Color32[] colors)
		{
			Array.Copy(colors, pixels, pixels.Length);
		}

		// Rows are bottom-up, as in the engine.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0)
				return false;
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			Allocate(image.Width, image.Height);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int i = ((height - 1 - y) * width + x) * 4;
					pixels[y * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
				}
			}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			byte[] data = new byte[width * height * 4];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					int i = ((height - 1 - y) * width + x) * 4;
					data[i] = c.r;
					data[i + 1] = c.g;
					data[i + 2] = c.b;
					data[i + 3] = c.a;
				}
			}
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
			// With no active RenderTexture nothing is read here, whereas Unity then reads from the
			// screen.
			RenderTexture from = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
					if (from != null && sx < from.width && sy < from.height && dx < width && dy < height)
						pixels[dy * width + dx] = from.pixels[sy * from.width + sx];
				}
			}
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			Allocate(width, height);
		}
	}

	public static class Graphics
	{
		// Copies the source's pixels, scaled to the destination; a material's shader draws nothing more.
		public static void Blit(Texture source, RenderTexture dest, Material mat = null)
		{
			for (int y = 0; y < dest.height; y++)
			{
				for (int x = 0; x < dest.width; x++)
					dest.pixels[y * dest.width + x] = source.pixels[(y * source.height / dest.height) * source.width + x * source.width / dest.width];
			}
		}
	}

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
		{
			// With no active RenderTexture nothing is cleared here, whereas Unity then clears the
			// screen. There is no depth buffer, so clearDepth has no effect.
			if (clearColor && RenderTexture.active != null)
				Array.Fill(RenderTexture.active.pixels, (Color32)backgroundColor);
		}
	}

	// A placeholder shader: the renderer draws nothing.
	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, while Unity's Shader.Find returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		public Material(Shader shader)
		{
		}

		public Color color { get; set; }

		public void SetTexture(string name, Texture value)
		{
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
		public int[] triangles { get; set; }

		public void Clear()
		{
			vertices = null;
			triangles = null;
		}

		public void RecalculateBounds()
		{
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class Renderer : Component
	{
		public Material material { get; set; }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		public RenderTexture targetTexture { get; set; }

		public static Camera main
		{
			get
			{
				GameObject tagged = GameObject.FindGameObjectWithTag("MainCamera");
				return tagged != null ? tagged.GetComponent<Camera>() : Object.FindObjectOfType<Camera>();
			}
		}

		/// <summary>
		/// These conversions always treat the camera as orthographic, with orthographicSize as half
		/// the screen height in world units. Unity uses a perspective projection for a perspective
		/// camera.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unit = orthographicSize / (Screen.height / 2f);
			Vector3 offset = new Vector3((position.x - Screen.width / 2f) * unit, (position.y - Screen.height / 2f) * unit, position.z);
			return transform.position + transform.rotation * offset;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			float unit = orthographicSize / (Screen.height / 2f);
			Vector3 offset = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(offset.x / unit + Screen.width / 2f, offset.y / unit + Screen.height / 2f, offset.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
		}

		// The renderer draws nothing into the target.
		public void Render()
		{
		}
	}
}
