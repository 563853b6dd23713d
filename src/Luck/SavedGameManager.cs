using System;
using System.IO;
using System.Linq;
using UnityEngine;

using Debug = UnityEngine.Debug;

namespace Luck
{
	/// <summary>
	/// Saved game manager
	/// </summary>
	public class SavedGameManager 
	{
        /// <summary>
        /// Written first in the file. Refresh treats any other value as unreadable and empties both
        /// lists.
        /// </summary>
        private const int VERSION = 1;
        /// <summary>
        /// players holds indices into Players. playerPresets runs parallel to it, one entry per
        /// index.
        /// </summary>
        public struct Game
        {
            public Constants.GameTypes gameType;
            public string name;
            public int numSelectedPlayers;
            public int[] players;
            public string[] playerPresets;
            public DateTime date;

            public Game(Constants.GameTypes gameType, string name, int numSelectedPlayers, int[] players,
                string[] playerPresets, DateTime date)
            {
                this.gameType = gameType;
                this.name = name;
                this.numSelectedPlayers = numSelectedPlayers;
                this.players = players;
                this.playerPresets = playerPresets;
                this.date = date;
            }
        }

        public class Player
        {
            public string name;
            public string photoFile;
            public Texture2D tex;

            public Player(string name, string photoFile)
            {
                this.name = name;
                this.photoFile = photoFile;

                // An empty photoFile means no photo. tex stays null until the album callback
                // delivers bytes, and LoadImage replaces the 4x4 placeholder size.
                if (photoFile.Length > 0)
                {
                    PhotoAlbum.Instance.Load(photoFile, delegate(byte[] bytes) {
                        Texture2D tmp = new Texture2D(4, 4, TextureFormat.RGB24, false);
                        tmp.LoadImage(bytes);
                        this.tex = tmp;
                    });
                }
            }
        }

        private static Game[] mGames = new Game[0];
        private static Player[] mPlayers = new Player[0];

        static SavedGameManager ()
        {
            Refresh();
        }

		/// <summary>
		/// Every read reloads the file, so in-memory changes whose save failed are discarded here.
		/// </summary>
		public static Player[] Players
		{
			get
			{
				Refresh();
				return mPlayers;
			}
		}
		public static Game[] Games
		{
			get
			{
				Refresh();
				return mGames;
			}
		}

        /// <summary>
        /// Returns the new player's index, which is the old count.
        /// </summary>
        public static int AddPlayer(Player player)
        {
            Player[] tmp = new Player[mPlayers.Length + 1];

            for (int i = 0; i < mPlayers.Length; ++i)
            {
                tmp[i] = mPlayers[i];
            }

            tmp[mPlayers.Length] = player;
            mPlayers = tmp;
            Flush();
			return mPlayers.Length-1;
        }

        public static void DeletePlayer(int ind)
        {
            // Out-of-range indices are ignored.
            if (ind >= 0 && ind < mPlayers.Length)
            {
                Player[] tmp = new Player[mPlayers.Length-1];
                int tmpInd = 0;
                for (int i = 0; i < mPlayers.Length; ++i)
                {
                    if (i != ind)
                    {
                        tmp[tmpInd++] = mPlayers[i];
                    }
                }
                mPlayers = tmp;
                for (int g = 0; g < mGames.Length; ++g)
                {
                    // saved games refer to players by index: drop the deleted one, move the later ones down
                    int[] players = mGames[g].players;
                    // Example: deleting player 1 turns players [0,1,2] into [0,1] and drops the
                    // preset at position 1. Presets are filtered by the old indices captured
                    // above.
                    mGames[g].playerPresets = mGames[g].playerPresets.Where((pre, j) => players[j] != ind).ToArray();
                    mGames[g].players = players.Where(p => p != ind).Select(p => p > ind ? p - 1 : p).ToArray();
                }
                Flush();
            }
        }

        public static void UpdatePlayer(int ind, Player player)
        {
            // ind must be in range, because nothing checks it here.
            mPlayers[ind] = player;
            Flush();
        }

        public static void SaveGame(Game game)
        {
            // check players
            foreach (int ind in game.players)
            {
                // Invalid indices are only logged, and the game is still saved.
                if (ind >= mPlayers.Length)
                {
                    Debug.LogError("SavedGameManager: game saved with invalid player: " + ind);
                }
            }
            Game[] tmp = new Game[mGames.Length + 1];
            // The newest game goes first, so stored order runs newest to oldest.
            tmp[0] = game;
            for (int i = 0; i < mGames.Length; ++i)
            {
                tmp[i+1] = mGames[i];
            }
            mGames = tmp;
            Flush();
        }

        /// <summary>
        /// ind counts only games whose numSelectedPlayers matches, in stored order. Example: counts
        /// [2,3,2] with DeleteGame(2, 1) removes the third game. A matching game must exist, or the
        /// copy overruns the shorter array and throws.
        /// </summary>
        public static void DeleteGame(int noofPlayersSelected, int ind)
        {
            Game[] tmp = new Game[mGames.Length - 1];
            int tmpInd = 0;
            int currInd = 0;
            foreach (Game game in mGames)
            {
                if (game.numSelectedPlayers == noofPlayersSelected)
                {
                    if (ind != currInd++)
                    {
                        tmp[tmpInd++] = game;
                    }
                }
                else
                {
                    tmp[tmpInd++] = game;
                }
            }
            mGames = tmp;
            Flush();
        }

        /// <summary>
        /// Rewrites the whole file, and the field order must match Refresh exactly. Failures are
        /// only logged, and the next Refresh reverts memory to the file.
        /// </summary>
        private static void Flush()
        {
            try
            {
                using (BinaryWriter w = new BinaryWriter(File.Open(DataFileName, FileMode.Create)))
                {
                    w.Write(VERSION);
                    w.Write(mPlayers.Length);
                    foreach (Player player in mPlayers)
                    {
                        w.Write(player.name);
                        w.Write(player.photoFile);
                    }
                    w.Write(mGames.Length);
                    foreach (Game game in mGames)
                    {
                        w.Write(game.players.Length);
                        foreach (int ind in game.players)
                        {
                            w.Write(ind);
                        }
                        w.Write(game.playerPresets.Length);
                        foreach (string preset in game.playerPresets)
                        {
                            w.Write(preset);
                        }
                        w.Write((int)game.gameType);
                        w.Write(game.name);
                        w.Write(game.numSelectedPlayers);
                        // ToBinary keeps the DateTime Kind, so FromBinary restores it.
                        w.Write (game.date.ToBinary());
                    }
                    w.Flush();
                    w.Close();
                }
            }
            catch (Exception e)
            {
                Debug.LogError("SavedGameManager: save failed: " + e.Message);
            }
        }

        private static void Refresh()
        {
            try
            {
                // A missing file on first run, a short file or a version mismatch all land in the
                // catch and yield empty lists.
                using (BinaryReader r = new BinaryReader(File.Open(DataFileName, FileMode.Open)))
                {
                    int version = r.ReadInt32();
                    if (version != VERSION)
                    {
                        throw new System.Exception("SavedGameManager: version mismatch: " + version);
                    }

                    int numPlayers = r.ReadInt32();
                    mPlayers = new Player[numPlayers];
                    for (int i = 0; i < numPlayers; ++i)
                    {
                        // Each Player built here starts its photo load again on every Refresh.
                        mPlayers[i] = new Player(r.ReadString(), r.ReadString());
                    }                    

                    int numGames = r.ReadInt32();
                    mGames = new Game[numGames];
                    for (int i = 0; i < numGames; ++i)
                    {
                        int numInds = r.ReadInt32();
                        int[] players = new int[numInds];
                        for (int j = 0; j < numInds; ++j)
                        {
                            players[j] = r.ReadInt32();
                        }
                        numInds = r.ReadInt32();
                        string[] playerPresets = new string[numInds];
                        for (int j = 0; j < numInds; ++j)
                        {
                            playerPresets[j] = r.ReadString();
                        }
                        Constants.GameTypes gameType = (Constants.GameTypes)r.ReadInt32();
                        string name = r.ReadString();
                        int noofPlayersSelected = r.ReadInt32 ();
                        long timeVal = r.ReadInt64();
                        mGames[i] = new Game(gameType, name, noofPlayersSelected, 
                            players, playerPresets, DateTime.FromBinary(timeVal));
                    }

                    r.Close();
                }
            }
            catch
            {
                mPlayers = new Player[0];
                mGames = new Game[0];
            }
        }

        private static string DataFileName
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, "ozoluck.save");
            }
        }
    }
}
