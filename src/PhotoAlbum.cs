using System.IO;
using UnityEngine;

// The app's photos: files in the "photos" folder of the app's data folder.
public class PhotoAlbum : Jalvavel.MonoSingleton<PhotoAlbum>
{
	public delegate void OnSaveDelegate(string filename);
	// the photo's bytes, or null when there is no such photo
	public delegate void OnLoadDelegate(byte[] bytes);

	static string AlbumPath
	{
		get
		{
			return Path.Combine(Application.persistentDataPath, "photos");
		}
	}

	public void Save(string filename, byte[] bytes, OnSaveDelegate onSave)
	{
		Directory.CreateDirectory(AlbumPath);
		File.WriteAllBytes(Path.Combine(AlbumPath, filename), bytes);
		onSave(filename);
	}

	public void Load(string filename, OnLoadDelegate onLoad)
	{
		string path = Path.Combine(AlbumPath, filename);
		onLoad(File.Exists(path) ? File.ReadAllBytes(path) : null);
	}
}
