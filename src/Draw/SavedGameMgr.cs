/*
 * Saves and loads drawings as binary .game files under the app's persistent data folder, each
 * named "<timestamp>-<name>". Saving writes the shapes on a worker thread, then passes any
 * background image to PhotoAlbum under the same base name and writes a 64×64 PNG thumbnail into a
 * previews folder. Loading fetches the photo first and then reads the file on a worker thread.
 * Both run as coroutines that end by calling the caller's delegate. GetGameInfo lists saved files
 * by parsing their names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Jalvavel;

namespace Draw {
  public class SavedGameMgr : MonoSingleton<SavedGameMgr> {
    /// <summary>
    /// Written first in every file, and Load rejects any file whose stored version differs.
    /// </summary>
    const int VERSION = 2;
    /// <summary>
    /// Splitting uses a limit of 2, so a name that contains '-' stays whole: "123-my-pic" gives
    /// timestamp 123 and name "my-pic".
    /// </summary>
    static char[] Splitter = { '-' };

    // call continuation
    public delegate void OnLoadDelegate(Game game);
    // call continuation
    public delegate void OnSaveDelegate();

    /// <summary>
    /// Stored as an int in the file, so existing members must keep their numbers.
    /// </summary>
    public enum GameTypes {
      FreeStyle = 1,
      Playground = 2
    }

    // Data of a single shape
    public struct CodeObject {
      public string code;
      public bool flashing;
      public Vector3 position;
      public Quaternion orientation;

      public CodeObject(string code, bool flashing, Vector3 position, Quaternion orientation) {
        this.code = code;
        this.flashing = flashing;
        this.position = position;
        this.orientation = orientation;
      }
    }

    public class Game {
      public GameTypes gameType;
      public int playgroundNum;
      public CodeObject[] codeObjects;
      public byte[] backgroundImage;

      public Game(GameTypes gameType, int playgroundNum, CodeObject[] codeObjects, byte[] backgroundImage) {
        this.gameType = gameType;
        this.playgroundNum = playgroundNum;
        this.codeObjects = codeObjects;
        this.backgroundImage = backgroundImage;
      }
    }

    // info about the saved game, not the whole game
    public struct FileInfo {
      public string name;
      public uint timestamp;

      public FileInfo(string name, uint timestamp) {
        this.name = name;
        this.timestamp = timestamp;
      }
    }

    // The root path of all our saved data on this device
    static string RootPath {
      get {
        return Path.Combine(Application.persistentDataPath, "ozodraw");
      }
    }

    // The sub-path of the saved-game preview thumbnails
    static string PreviewPath {
      get { return Path.Combine(RootPath, "previews"); }
    }

    // Get the info about all the saved games
    public static FileInfo[] GetGameInfo() {
      try {
        // Matches only top-level .game files, so thumbnails in the previews subfolder are not
        // listed.
        string[] filePaths = Directory.GetFiles(RootPath, "*.game");
        // Sorts paths in reverse string order. Because names begin with the timestamp, timestamps
        // of the same digit count come out newest first.
        Array.Sort(filePaths, new FileCompare());

        FileInfo[] allFileInfo = new FileInfo[filePaths.Length];
        for (int i = 0; i < filePaths.Length; ++i) {
          allFileInfo[i] = GetFileInfoFromFilePath(filePaths[i]);
        }
        return allFileInfo;
      } catch {
        Debug.LogWarning("SavedGameMgr: could not get file info.");
        return new FileInfo[0];
      }
    }

    // Class that orders files in reverse alphabetical order (date-name)
    class FileCompare : IComparer<string> {
      public int Compare(string x, string y) {
        return -String.Compare(x, y);
      }
    }

    static string MakeFileName(string name, uint timestamp) {
      // The timestamp comes first, so a '-' inside the name cannot break the split in
      // GetFileInfoFromFilePath.
      return timestamp.ToString() + "-" + name;
    }

    // The full path of the save file of the given file info
    static string MakeSaveFilePath(string name, uint timestamp) {
      string fileName = MakeFileName(name, timestamp);
      return Path.Combine(RootPath, fileName + ".game");
    }

    // The full path of an optional saved-game preview thumbnail
    static string MakePreviewPath(string name, uint timestamp) {
      string fileName = MakeFileName(name, timestamp);
      return Path.Combine(PreviewPath, fileName + ".png");    
    }

    // The full path of the optional saved-game preview thumbnail
    public static string GetThumbnailPreviewPath(FileInfo fileInfo) {
      return MakePreviewPath(fileInfo.name, fileInfo.timestamp);
    }

    static FileInfo GetFileInfoFromFilePath(string path) {
      string name = Path.GetFileNameWithoutExtension(path);
      string[] nameTimestamp = name.Split(Splitter, 2);
      // Index 0 holds the timestamp and index 1 the name. A file name without '-' or with a
      // non-numeric prefix throws here, and GetGameInfo then returns an empty list.
      return new FileInfo(nameTimestamp[1], uint.Parse(nameTimestamp[0]));
    }

    // Load a game, from the given file info
    public void Load(FileInfo fileInfo, OnLoadDelegate onLoad) {
      StartCoroutine(LoadGameCoroutine(fileInfo, onLoad));
    }

    /// <summary>
    /// The photo is fetched before the thread starts, because the thread captures backgroundImage
    /// when it builds the Game.
    /// </summary>
    IEnumerator LoadGameCoroutine(FileInfo fileInfo, OnLoadDelegate onLoad) {

      // Get the background image, if any
      bool doneWithPhoto = false;
      byte[] backgroundImage = null;
      MonoSingleton<PhotoAlbum>.Instance.Load(MakeFileName(fileInfo.name, fileInfo.timestamp) + ".png", (byte[] photoAlbumImage) => {
        backgroundImage = photoAlbumImage;
        doneWithPhoto = true;
      });

      // wait til we have the photo
      while (doneWithPhoto == false) {
        yield return null; 
      }

      // put load on different thread
      string path = MakeSaveFilePath(fileInfo.name, fileInfo.timestamp);
      Game game = null;
      string error = null;
      // game and error are written by the worker and read only after the wait below returns.
      Thread thread = new Thread(

      // thread function
      () => {
        try {
          using (BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open))) {
            // Field order must match SaveGameCoroutine: version, count, then for each shape its
            // code, flag, three position doubles and four rotation doubles, then the game type and
            // playground number.
            int version = reader.ReadInt32();
            if (version != VERSION) {
              throw new Exception("SavedGameMgr: version mismatch: "+version);
            }
            CodeObject[] codeObjects = new CodeObject[reader.ReadInt32()];
            for (int i = 0; i < codeObjects.Length; ++i) {
              codeObjects[i] = new CodeObject(
                reader.ReadString(),
                reader.ReadBoolean(),
                new Vector3((float)reader.ReadDouble(), (float)reader.ReadDouble(), (float)reader.ReadDouble()),
                new Quaternion((float)reader.ReadDouble(), (float)reader.ReadDouble(), (float)reader.ReadDouble(), (float)reader.ReadDouble()));
            }
            game = new Game(
              (GameTypes)reader.ReadInt32(),
              reader.ReadInt32(),
              codeObjects,
              backgroundImage);
          }
        } catch (Exception e) {
          error = "Load exception: "+e;
        }
      });

      // wait for thread complete
      yield return StartCoroutine(Util.start_and_wait_for_thread(thread));

      if (error != null) Debug.LogWarning(error);

      // Also called after a failure, with game still null.
      onLoad(game);
    }

    // Save the game, giving it a name
    public void Save(string name, Game game, OnSaveDelegate onSave) {
      StartCoroutine(SaveGameCoroutine(name, game, onSave));
    }

    IEnumerator SaveGameCoroutine(string name, Game game, OnSaveDelegate onSave) {
      // Created here so the first save has a folder to write into.
      Directory.CreateDirectory(RootPath);

      uint timestamp = Util.unix_timestamp();

      // put save on different thread
      string path = MakeSaveFilePath(name, timestamp);
      string error = null;
      Thread thread = new Thread(

      // thread function
      () => {
        try {
          using (BinaryWriter writer = new BinaryWriter(File.Open(path, FileMode.Create))) {
            writer.Write(VERSION);
            writer.Write(game.codeObjects.Length);
            foreach (CodeObject codeObject in game.codeObjects) {
              writer.Write(codeObject.code);
              writer.Write(codeObject.flashing);
              // Floats are widened to doubles here and narrowed back to floats on load.
              writer.Write((double)codeObject.position.x);
              writer.Write((double)codeObject.position.y);
              writer.Write((double)codeObject.position.z);
              writer.Write((double)codeObject.orientation.x);
              writer.Write((double)codeObject.orientation.y);
              writer.Write((double)codeObject.orientation.z);
              writer.Write((double)codeObject.orientation.w);
            }
            writer.Write((int)game.gameType);
            writer.Write(game.playgroundNum);
            writer.Flush();
          }
        } catch (Exception e) {
          error = "Save exception: "+e;
        }
      });

      // wait for thread complete
      yield return StartCoroutine(Util.start_and_wait_for_thread(thread));

      if (error != null) Debug.LogWarning(error);

      // Save the optional background image, when the game was saved
      if (error == null && game.backgroundImage != null) {

        bool backgroundImageSaved = false;
        // The filename passed to the callback is ignored, since only completion matters.
        MonoSingleton<PhotoAlbum>.Instance.Save(MakeFileName(name, timestamp) + ".png", game.backgroundImage, (string filename) => {
          backgroundImageSaved = true;
        });
        while (backgroundImageSaved == false) {
          yield return null;
        }

        // Create an optional thumbnail preview of the background image
        int width, height;
        // Decodes the image, makes it square, scales it to 64×64 and re-encodes it. For example,
        // 800×600 is first made square and then scaled to 64×64.
        Color32[] colors = IconUtil.GetPixelsFromImage(game.backgroundImage, out width, out height);
        colors = IconUtil.MakeSquare(colors, width, height, out width, out height);
        colors = IconUtil.ResizeImage(colors, width, height, 64, 64);
        byte[] data = IconUtil.GetImageFromPixels(colors, 64, 64);
        Directory.CreateDirectory(PreviewPath);
        // Written on the main thread, unlike the game file.
        File.WriteAllBytes(MakePreviewPath(name, timestamp), data);
      }

      // continue
      onSave();
    }

    // Delete a saved game of the given info
    public static void DeleteFile(FileInfo file) {
      var path = MakeSaveFilePath(file.name, file.timestamp);
      var previewPath = MakePreviewPath(file.name, file.timestamp);
      // Only the game file and thumbnail are removed, and the image stored through PhotoAlbum
      // stays.
      File.Delete(path);
      File.Delete(previewPath);
    }
  }
}
