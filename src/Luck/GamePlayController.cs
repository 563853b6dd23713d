/*
 * Runs a luck-game screen: on enable it reads the player count and game type from PlayerPrefs,
 * resets the panels, shows the player ring for that count, and builds a Player component for each
 * saved player, whose photos load asynchronously. CellPlayerDict maps each player cell to its
 * assigned Player. SaveGame writes that map out, and the load and preset methods fill it back in.
 * Starting a game hides the configuration objects, shows the selected maze graphics with rotating
 * rings, and shuffles the avatars; stopping puts them back where the shuffle found them. Double
 * play swaps in a fixed six-player layout and keeps the earlier selection in the prior fields so
 * BackoutDoublePlay can restore it. Arrays that hold one entry per player count are indexed by
 * count minus 2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Luck
{
	/// <summary>
	/// Unity calls OnEnable, Start and OnDisable on this component; the public methods are entry
	/// points for UI events and other scripts.
	/// </summary>
	public class GamePlayController : MonoBehaviour
	{
		#region SERIALIZABLE_FIELDS

		[SerializeField]
		private GameObject[] playersArr;
		[SerializeField]
		private GameObject doublePlayPlayers;
		[SerializeField]
		private GameObject[] OutsArr;
		[SerializeField]
		private GameObject[] EquillebriumOutArr;
		[SerializeField]
		private GameObject Vortex;
		[SerializeField]
		private GameObject Equilebrium;
		[SerializeField]
		private GameObject mazePanel;
		[SerializeField]
		private GameObject TimeMachine;
		[SerializeField]
		private GameObject DoublePlay;
		[SerializeField]
		private GameObject startGameBtn;
		[SerializeField]
		private GameObject stopGameBtn;
		[SerializeField]
		private GameObject[] activeInMenus;  // to be enabled during: Home, Load, Configure panels
		[SerializeField]
		private GameObject[] activeInGame;   // to be enabled during the game
		[SerializeField]
		private GameObject[] disableOnStart;  // to be disabled while a game is in progress
		[SerializeField]
		private GameObject vortexStart;
		[SerializeField]
		private GameObject equilibriumStart;
		[SerializeField]
		private GameObject timeMachineStart;
		[SerializeField]
		private UIScrollView loadGametable;
		[SerializeField]
		private GameObject referenceCell;
		[SerializeField]
		private UIInput saveGameLabel;
		[SerializeField]
		private GameObject[] preloadedGames; // one entry per # of players, starting at 2 players
		[SerializeField]
		private GameObject loadGamePanel;

		#endregion SERIALIZABLE_FIELDS

		#region MUTUAL_VARIABLES

		public Texture2D defaultTexture;
		/// <summary>
		/// OnGameStart sets this, while OnGamePlayStop and OnDisable clear it; ShufflePlayers
		/// checks it each round to stop early.
		/// </summary>
		public bool belrafenLuckGameInProgress;

		#endregion MUTUAL_VARIABLES

		#region PRIVATE_VARIABLES

		// Inspector controlled
		[SerializeField]
		private float playerFadeSpeed = 0.5f;
		/// <summary>
		/// Sets the number of shuffle rounds. Each round waits roughly three times playerFadeSpeed,
		/// so 3 rounds at 0.5 s take about 4.5 s.
		/// </summary>
		[SerializeField]
		private int playerFadeCount = 3;

		private Constants.GameTypes currSelectedGame = Constants.GameTypes.Vortex;
		/// <summary>
		/// OnEnable overwrites both defaults from PlayerPrefs.
		/// </summary>
		private int noofPlayersSelected = 8;

		// private variables
		private GameObject currMazePanel;
		/// <summary>
		/// Holds the start panel faded out by OnGameStart and faded back in by OnGamePlayStop.
		/// </summary>
		private GameObject currentStart;
		/// <summary>
		/// Set through ClickedPlayer; ShowPlayerName and ShowPlayerImage act on its parent, which
		/// is the cell.
		/// </summary>
		private GameObject clickedPlayer;
		private List<Player> playersList;
		private List<Player> assignedPlayersList;
		/// <summary>
		/// Points to the visible player root, whose children are the cells that get shuffled,
		/// loaded and restored.
		/// </summary>
		private GameObject enabledPlayer;
		/// <summary>
		/// Maps a cell to the Player shown in it; created lazily by CellPlayerDict.
		/// </summary>
		private Dictionary<GameObject, Player> cellPlayerDict;

		private Vector3 camInitialPos;

		[SerializeField]
		private UIButton toDoublePlay;
		[SerializeField]
		private UIButton fromDoublePlay;

		/// <summary>
		/// This snapshot serves two purposes: BackoutDoublePlay restores from it, and
		/// EnableSelectedPlayers compares against it to decide whether to reset labels.
		/// </summary>
		private Constants.GameTypes priorSelectedGame;
		private int priorPlayers;
		private GameObject priorEnabledPlayer;
		[SerializeField]
		private UIScrollView scrollView;

		/// <summary>
		/// ShufflePlayers fills these in child order before the first swap, and OnGamePlayStop
		/// reads them back. They stay null until a shuffle runs with assigned players.
		/// </summary>
		private Vector3[] default_positions;
		private Vector3[] default_rotations;

		#endregion PRIVATE_VARIABLES


		#region LIFECYCLE_METHODS


		void OnEnable()
		{
			Resources.UnloadUnusedAssets();

			// PlayerPrefs.GetInt returns 0 for a missing key, which gives EnableSelectedPlayers an
			// index of -2. No ring then matches, so all are deactivated and enabledPlayer keeps
			// its previous value.
			noofPlayersSelected = PlayerPrefs.GetInt("Private-LuckGame-Players");
			currSelectedGame = (Constants.GameTypes)PlayerPrefs.GetInt("Private-LuckGame-GameType");

			// The order matters: the reset clears the cell map and panels, the ring choice sets
			// enabledPlayer, and only then are the Player components built.
			InitialSettings();
			EnableSelectedPlayers();
			PopulatePlayersList();

			// capture current start game object (needed for animation)
			switch (currSelectedGame)
			{
				case Constants.GameTypes.Equilibrium:
					currentStart = equilibriumStart;
					break;
				case Constants.GameTypes.TimeMachine:
					currentStart = timeMachineStart;
					break;
				case Constants.GameTypes.Vortex:
					currentStart = vortexStart;
					break;
			}

			if (currentStart != null)
			{
				currentStart.SetActive(true);
				// need to set the alpha to 1, so the animation to fade-out works
				currentStart.GetComponent<UIPanel>().alpha = 1;
			}
		}

		// Start is called when the object has been enabled and is active
		public void Start()
		{
			// The help dialog is shown only when a Draw.Help object exists in the scene.
			var help = FindObjectOfType<Draw.Help>();
			if (help)
			{
				help.HelpDialogIfOn(gameObject);
			}
		}


		// Disable - is called when the script is disabled (or object is destroyed).
		void OnDisable()
		{
			// The disableOnStart objects are restored only when a game was running; unlike
			// OnGamePlayStop, this loop skips null entries.
			if (belrafenLuckGameInProgress)
			{
				belrafenLuckGameInProgress = false;
				foreach (GameObject obj in disableOnStart)
				{
					if (obj != null)
					{
						obj.SetActive(true);
					}
				}
			}

			this.BackoutDoublePlay();
			// Passing false activates activeInMenus and deactivates activeInGame.
			toggleActive(false);
		}


		// Reset the user interface to initial settings, make sure that all
		// game animations and graphics are hidden.
		// 
		private void InitialSettings()
		{
			// show only panels the pertain to "selecting a game" state
			toggleActive(true);

			// Clearing the map keeps cells assigned in an earlier session out of SaveGame.
			CellPlayerDict.Clear();

			Equilebrium.SetActive(false);
			Vortex.SetActive(false);
			TimeMachine.SetActive(false);

			doublePlayPlayers.SetActive(false);
			startGameBtn.SetActive(true);
			stopGameBtn.SetActive(false);

			// Starting at alpha 0 lets the later PlayFadeIn calls fade the maze in from invisible.
			mazePanel.GetComponent<UIPanel>().alpha = 0;

			for (int i = 0; i < OutsArr.Length; i++)
			{
				OutsArr[i].SetActive(false);
			}

			// These need to be active before the double play game can be started
			toDoublePlay.gameObject.SetActive(true);
			fromDoublePlay.gameObject.SetActive(false);
		}


		// enables and disables groups of game objects that need to be hidden for either
		// game configuration (inGame == false) or for game play (inGame == true)
		private void toggleActive(bool inGame)
		{
			// in menus
			foreach (GameObject obj in activeInMenus)
			{
				obj.SetActive(!inGame);
			}

			// in game
			foreach (GameObject obj in activeInGame)
			{
				obj.SetActive(inGame);
			}
		}

		#endregion LIFECYCLE_METHODS


		#region PUBLIC_METHODS


		// OnGameStart is called when a luck game starts
		public void OnGameStart()
		{
			// This must be set before ShufflePlayers starts, because the coroutine reads it after
			// each fade-out.
			belrafenLuckGameInProgress = true;


			foreach (GameObject obj in disableOnStart)
			{
				obj.SetActive(false);
			}

			// activate game graphics based on user-selected game
			switch (currSelectedGame)
			{
				case Constants.GameTypes.Vortex:
					OnVortexGamePlay();
					break;
				case Constants.GameTypes.Equilibrium:
					OnEquilibriumGamePlay();
					break;
				case Constants.GameTypes.TimeMachine:
					OnTimeMachineGamePlay();
					break;
			}

			// shuffle player positions
			StartCoroutine(ShufflePlayers());


			// fade out configuration - but not if the game is doubleplay
			if (currSelectedGame != Constants.GameTypes.DoublePlay)
			{
				StartCoroutine(currentStart.GetComponent<AnimationController>().PlayFadeOut(null));
			}
		}

		// OnGamePlayStop is called when a luck game is stopped
		// mid-way through a game
		public void OnGamePlayStop()
		{
			// Clearing the flag makes a running ShufflePlayers fade the avatars back in and leave
			// at its next check.
			belrafenLuckGameInProgress = false;

			foreach (GameObject obj in disableOnStart)
			{
				obj.SetActive(true);
			}

			// only fade back in the game configuration if the game is not doubleplay
			if (currSelectedGame != Constants.GameTypes.DoublePlay)
			{
				StartCoroutine(mazePanel.GetComponent<AnimationController>().PlayFadeOut(null));
				StartCoroutine(currentStart.GetComponent<AnimationController>().PlayFadeIn(null));
			}

			// Child i lines up with default_positions[i] because both come from the same
			// enabledPlayer in child order; the length checks skip any extra children.
			int childCount = enabledPlayer.transform.childCount;
			for (int i = 0; i < childCount; i++)
			{
				GameObject gObj = enabledPlayer.transform.GetChild(i).gameObject;
				if (default_positions != null && default_rotations != null)
				{
					if (default_positions.Length > i)
					{
						gObj.gameObject.transform.position = default_positions[i];
					}

					if (default_rotations.Length > i)
					{
						gObj.gameObject.transform.localEulerAngles = default_rotations[i];
					}
				}
			}
		}

		/// <summary>
		/// Takes a snapshot of the selection, hides every ring and start panel, then shows the
		/// double-play layout with blank labels and default images. Start and stop are hidden, so
		/// the double-play game never goes through OnGameStart from these buttons.
		/// </summary>
		public void SelectDoublePlay()
		{

			priorEnabledPlayer = enabledPlayer; // remember this so we can restore it when we leave doubleplay
			priorPlayers = this.noofPlayersSelected;
			// The snapshot reads the property before the field is overwritten below.
			priorSelectedGame = CurrSelectedGame;

			toDoublePlay.gameObject.SetActive(false);
			fromDoublePlay.gameObject.SetActive(true);

			foreach (GameObject players in playersArr)
			{
				players.SetActive(false);
			}
			Vortex.SetActive(false);
			vortexStart.SetActive(false);
			Equilebrium.SetActive(false);
			equilibriumStart.SetActive(false);
			TimeMachine.SetActive(false);
			timeMachineStart.SetActive(false);

			DoublePlay.SetActive(true);
			doublePlayPlayers.SetActive(true);

			for (int j = 0; j < OutsArr.Length; j++)
			{
				OutsArr[j].SetActive(false);
			}

			UILabel[] labels = doublePlayPlayers.GetComponentsInChildren<UILabel>();
			foreach (UILabel lb in labels)
			{
				lb.text = String.Empty;
			}

			ImageClip[] sprites = doublePlayPlayers.GetComponentsInChildren<ImageClip>();
			foreach (ImageClip sprite in sprites)
			{
				sprite.main = defaultTexture;
			}

			// The field is written directly, so the setter's start-panel switching does not run;
			// currentStart stays the start panel of the prior game.
			currSelectedGame = Constants.GameTypes.DoublePlay;
			enabledPlayer = doublePlayPlayers;
			noofPlayersSelected = 6;

			AnimationController anm = mazePanel.GetComponent<AnimationController>();
			StartCoroutine(anm.PlayFadeIn(null));

			startGameBtn.SetActive(false);
			stopGameBtn.SetActive(false);
		}

		/// <summary>
		/// Does nothing unless double play is active. OnDisable calls it on every disable, so
		/// leaving the screen in double play restores the earlier setup.
		/// </summary>
		public void BackoutDoublePlay()
		{
			if (CurrSelectedGame == Constants.GameTypes.DoublePlay)
			{
				doublePlayPlayers.SetActive(false);

				DoublePlay.SetActive(false);

				enabledPlayer = priorEnabledPlayer;
				noofPlayersSelected = priorPlayers;
				// The field is restored directly, and the switch below reactivates the matching
				// start panel.
				currSelectedGame = priorSelectedGame;

				toDoublePlay.gameObject.SetActive(true);
				fromDoublePlay.gameObject.SetActive(false);

				// Relies on priorPlayers being a valid count; for example, 4 players reactivate
				// playersArr[2].
				playersArr[noofPlayersSelected - 2].SetActive(true);

				switch (CurrSelectedGame)
				{
					case Constants.GameTypes.Equilibrium:
						equilibriumStart.SetActive(true);
						break;
					case Constants.GameTypes.TimeMachine:
						timeMachineStart.SetActive(true);
						break;
					case Constants.GameTypes.Vortex:
						vortexStart.SetActive(true);
						break;
				}

				startGameBtn.SetActive(true);
			}
		}

		/// <summary>
		/// With 4 players this activates playersArr[2] and deactivates the rest. Labels are reset
		/// only when the count or game type differs from the last call, so reopening with the same
		/// selection keeps the names shown.
		/// </summary>
		void EnableSelectedPlayers()
		{
			// Double play returns early without updating the prior snapshot.
			if (noofPlayersSelected == 6 && CurrSelectedGame == Constants.GameTypes.DoublePlay)
			{
				enabledPlayer = doublePlayPlayers;
				return;
			}
			else
			{
				int playersArrIndex = noofPlayersSelected - 2;

				for (int i = 0; i < playersArr.Length; i++)
				{
					if (i == playersArrIndex)
					{
						playersArr[i].SetActive(true);
						enabledPlayer = playersArr[i];

						if (priorPlayers != this.noofPlayersSelected || priorSelectedGame != CurrSelectedGame)
						{
							// reset player names when # of players or game type changes
							DisablePlayerLabels(playersArr[i]);
						}
					}
					else
					{
						playersArr[i].SetActive(false);
					}
				}

				priorPlayers = this.noofPlayersSelected;
				priorSelectedGame = CurrSelectedGame;
			}
		}

		/// <summary>
		/// Hides each cell's name label and shows the default texture; every child must have a
		/// "LabelSp" child with at least one child of its own.
		/// </summary>
		void DisablePlayerLabels(GameObject gObj)
		{
			int childCount = gObj.transform.childCount;
			for (int i = 0; i < childCount; i++)
			{
				gObj.transform.GetChild(i).Find("LabelSp").GetChild(0).gameObject.SetActive(false);
				gObj.transform.GetChild(i).GetComponentInChildren<ImageClip>().main = defaultTexture;
			}
		}

		/// <summary>
		/// Each Id is the player's index as a string. SaveGame later parses these ids as ints;
		/// negative ids come only from Player components on preset objects.
		/// </summary>
		public void PopulatePlayersList()
		{
			this.playersList = new List<Player>(SavedGameManager.Players.Length);
			for (int i = 0; i < SavedGameManager.Players.Length; i++)
			{
				var player = gameObject.AddComponent<Player>();
				player.Id = i.ToString();
				player.PlayerName = SavedGameManager.Players[i].name;
				player.Picture = null;
				player.Preselect = "-";

				this.playersList.Add(player);
				// Picture may still be null when this loop ends; the coroutine assigns it either
				// right away or when the photo callback runs.
				StartCoroutine(this.PopulatePlayer(i));
			}
		}

		private IEnumerator PopulatePlayer(int i)
		{
			var player = SavedGameManager.Players[i];
			// Texture2D.LoadImage resizes the texture to the decoded image, so 256x256 is only the
			// starting size.
			var tex = new Texture2D(256, 256, TextureFormat.ARGB32, false);
			if (player.photoFile.Length > 0)
			{
				// The callback captures i and tex and sets Picture whenever PhotoAlbum delivers
				// the bytes.
				Jalvavel.MonoSingleton<PhotoAlbum>.Instance.Load(player.photoFile, (imageData) =>
				{
					tex.LoadImage(imageData);
					this.playersList[i].Picture = tex;
				});
			}
			else
			{
				this.playersList[i].Picture = this.defaultTexture;
			}
			// All the work happens before this single yield; the coroutine exists only to return
			// an IEnumerator.
			yield return 0;
		}

		/// <summary>
		/// Does a linear search by string Id and returns the first match, or null when none
		/// matches.
		/// </summary>
		public Player GetPlayerOfId(string id)
		{
			foreach (Player player in playersList)
			{
				if (player.Id.Equals(id))
				{
					return player;
				}
			}
			return null;
		}

		/// <summary>
		/// Counts saved games matching both the game type and the player count, while the load
		/// panel and LoadSelectedGame filter on player count alone.
		/// </summary>
		public int SavedGameCount()
		{
			int gameCount = 0;
			SavedGameManager.Game[] games = SavedGameManager.Games;
			foreach (SavedGameManager.Game game in games)
			{
				if (game.gameType == CurrSelectedGame && game.numSelectedPlayers == this.noofPlayersSelected)
				{
					gameCount++;
				}
			}
			return gameCount;
		}

		/// <summary>
		/// Every cell showing this player gets an empty label and the default image, but only the
		/// last matching cell is removed from the map. ShowPlayerNameInt still activates the label
		/// and fades it in, with empty text.
		/// </summary>
		public void RemovePlayerFromOutcomes(Player player)
		{
			GameObject keyCell = null;
			foreach (KeyValuePair<GameObject, Player> kvp in this.CellPlayerDict)
			{
				if (kvp.Value.Id == player.Id)
				{
					ShowPlayerNameInt(kvp.Key.transform, String.Empty);
					kvp.Key.GetComponentInChildren<ImageClip>().main = this.defaultTexture;

					keyCell = kvp.Key;
				}
			}
			if (keyCell)
			{
				this.CellPlayerDict.Remove(keyCell);
			}
			this.AssignedPlayersList.Remove(player);
		}

		/// <summary>
		/// Walks the cells in child order and records the id of each assigned cell, plus the preset
		/// name for negative ids. For example, cell 0 holding id "3" and cell 2 holding id "-1"
		/// from preset "A" give players [3, -1] and presets ["-", "A"]. Empty cells are not
		/// recorded, so loading fills cells from the first one onward.
		/// </summary>
		public void SaveGame()
		{
			if (this.CellPlayerDict.Count > 0)
			{
				SavedGameManager.Game game = new SavedGameManager.Game();
				game.name = saveGameLabel.value;
				game.gameType = CurrSelectedGame;
				game.numSelectedPlayers = NoofPlayersSelected;
				game.date = DateTime.Now;
				List<int> players = new List<int>(NoofPlayersSelected);
				List<string> playerPresets = new List<string>(NoofPlayersSelected);
				// Reads cells from playersArr[count - 2] rather than enabledPlayer; in double play
				// the count is 6, so this is index 4.
				for (int i = 0; i < playersArr[NoofPlayersSelected - 2].transform.childCount; i++)
				{
					GameObject gObj = playersArr[NoofPlayersSelected - 2].transform.GetChild(i).gameObject;
					if (this.cellPlayerDict.ContainsKey(gObj))
					{
						if (this.cellPlayerDict[gObj].Id != null)
						{
							string idStr = this.cellPlayerDict[gObj].Id;
							// int.Parse throws for a non-numeric Id, so every Player that can
							// reach a cell needs an integer string Id.
							int idInt = int.Parse(idStr);

							players.Add(idInt);

							string pre = "-";
							if (idInt < 0)
							{
								pre = this.cellPlayerDict[gObj].Preselect;
							}
							playerPresets.Add(pre);
						}
						else Debug.LogError("bad Id");
					}
				}
				game.players = players.ToArray();
				game.playerPresets = playerPresets.ToArray();
				SavedGameManager.SaveGame(game);
			}
			else
			{
				// Nothing is saved when no cell is assigned.
				print("at least select one outcome");
			}
		}


		private void OnEquilibriumGamePlay()
		{
			Equilebrium.SetActive(true);

			// For example, 6 players give index 2.
			int outsArrIndex = (noofPlayersSelected / 2) - 1;
			for (int i = 0; i < EquillebriumOutArr.Length; i++)
			{
				if (i == outsArrIndex)
				{
					EquillebriumOutArr[i].SetActive(true);
				}
				else
				{
					EquillebriumOutArr[i].SetActive(false);
				}
			}

			// do fade in
			AnimationController anm = mazePanel.GetComponent<AnimationController>();
			StartCoroutine(anm.PlayFadeIn(null));

		}

		private void OnVortexGamePlay()
		{
			EnableOutCircle();

			AnimationController anm = mazePanel.GetComponent<AnimationController>();
			StartCoroutine(anm.PlayFadeIn(null));

			Vortex.SetActive(true);
			// Each ring turns a fixed amount every frame; 20/144 is about 0.139 degrees per frame,
			// and the direction sign is inverted inside StartRotation.
			StartCoroutine(StartRotation(Vortex.transform.Find("1").gameObject, -1f, (20f / 144f)));
			StartCoroutine(StartRotation(Vortex.transform.Find("2").gameObject, 1f, (20f / 240f)));
			StartCoroutine(StartRotation(Vortex.transform.Find("3").gameObject, -1f, (20f / 240f)));

		}

		private void OnTimeMachineGamePlay()
		{
			EnableOutCircle();

			TimeMachine.SetActive(true);

			AnimationController anm = mazePanel.GetComponent<AnimationController>();
			StartCoroutine(anm.PlayFadeIn(null));
			// 20/20 is 1 degree per frame for each of the three parts.
			StartCoroutine(StartRotation(TimeMachine.transform.Find("PartialCircle1").gameObject, -1f, (20f / 20f)));
			StartCoroutine(StartRotation(TimeMachine.transform.Find("PartialCircle2").gameObject, -1f, (20f / 20f)));
			StartCoroutine(StartRotation(TimeMachine.transform.Find("SplitCircle").gameObject, -1f, (20f / 20f)));
		}

		/// <summary>
		/// Shows only the out ring at count minus 2; with 8 players, OutsArr[6] is active.
		/// </summary>
		void EnableOutCircle()
		{

			int outsArrIndex = this.noofPlayersSelected - 2;
			for (int i = 0; i < OutsArr.Length; i++)
			{
				if (i == outsArrIndex)
				{
					OutsArr[i].SetActive(true);
				}
				else
				{
					OutsArr[i].SetActive(false);
				}
			}
		}

		/// <summary>
		/// Runs only when players are assigned. It first records each avatar's position and
		/// rotation. Each round waits, fades out, checks the in-progress flag, swaps each avatar's
		/// transform with a randomly chosen one, waits, then fades in.
		/// </summary>
		IEnumerator ShufflePlayers()
		{

			if (this.AssignedPlayersList.Count > 0)
			{

				List<GameObject> avatarList = new List<GameObject>();
				if (this.assignedPlayersList.Count > 0)
				{
					int childCount = this.enabledPlayer.transform.childCount;

					this.default_positions = new Vector3[childCount];
					this.default_rotations = new Vector3[childCount];

					for (int i = 0; i < childCount; i++)
					{
						GameObject a = this.enabledPlayer.transform.GetChild(i).gameObject;
						avatarList.Add(a);

						this.default_positions[i] = a.gameObject.transform.position;
						this.default_rotations[i] = a.gameObject.transform.localEulerAngles;
					}
				}

				int count = 0;
				while (count < playerFadeCount)
				{
					yield return new WaitForSeconds(playerFadeSpeed);

					foreach (GameObject avtr in avatarList)
					{
						StartCoroutine(avtr.GetComponent<AnimationController>().PlayFadeOut(null));
					}

					// The one-frame yield lets the fade-out coroutines start before the flag check
					// and the swaps.
					yield return new WaitForSeconds(0);

					if (!belrafenLuckGameInProgress)
					{
						yield return new WaitForSeconds(playerFadeSpeed);	// let the fade-out end first
						foreach (GameObject avtr in avatarList)
						{
							StartCoroutine(avtr.GetComponent<AnimationController>().PlayFadeIn(null));
						}

						break;
					}

					for (int i = 0; i < avatarList.Count; i++)
					{
						GameObject a1 = avatarList[i];
						// Random.Range with ints excludes the upper bound, so j is between 0 and
						// Count - 1; when j equals i, that swap changes nothing.
						int j = UnityEngine.Random.Range(0, avatarList.Count);
						GameObject a2 = avatarList[j];

						Vector3 tmpPos = a1.transform.position;
						Vector3 tmpPosRot = a1.transform.localEulerAngles;

						a1.transform.position = a2.transform.position;
						a1.transform.localEulerAngles = a2.transform.localEulerAngles;

						a2.transform.position = tmpPos;
						a2.transform.localEulerAngles = tmpPosRot;
					}

					yield return new WaitForSeconds(playerFadeSpeed);

					foreach (GameObject avtr in avatarList)
					{
						StartCoroutine(avtr.GetComponent<AnimationController>().PlayFadeIn(null));
					}

					count++;
				}
			}
		}

		/// <summary>
		/// Requires ClickedPlayer to have been set; its parent is treated as the cell.
		/// </summary>
		public void ShowPlayerName(string lbTxt)
		{
			ShowPlayerNameInt(clickedPlayer.transform.parent, lbTxt);
		}

		void ShowPlayerNameInt(Transform trans, string lbTxt)
		{
			UILabel ul = trans.Find("LabelSp").GetChild(0).GetComponent<UILabel>();
			ul.text = lbTxt;
			ul.gameObject.SetActive(true);
			// Setting alpha to zero first makes the fade start from invisible even if the label
			// was already showing.
			ul.color = new Color(ul.color.r, ul.color.g, ul.color.b, 0);
			StartCoroutine(ul.gameObject.GetComponent<AnimationController>().PlayFadeIn(null));
		}

		public void ShowPlayerImage(Texture2D tex)
		{
			clickedPlayer.transform.parent.GetComponentInChildren<ImageClip>().main = tex;
		}

		/// <summary>
		/// key is the position among saved games with the current player count, which matches the
		/// cell names given in internalPopulateLoadGamesPanel. Key "1" skips the first such game
		/// and loads the second. If no game matches, AssignedPlayersList is cleared but
		/// cellPlayerDict is left unchanged.
		/// </summary>
		public void LoadSelectedGame(string key)
		{
			EnableSelectedPlayers();
			this.AssignedPlayersList.Clear();
			int index = Int32.Parse(key);
			foreach (SavedGameManager.Game game in SavedGameManager.Games)
			{
				if (game.numSelectedPlayers == this.noofPlayersSelected)
				{
					if (index > 0)
					{
						index--;
						continue;
					}

					List<Player> players = new List<Player>();
					List<GameObject> playerGameObjs = this.GetPlayerGameObjs();

					foreach (int idInt in game.players)
					{
						string idStr = idInt.ToString();

						if (idInt < 0)
						{
							// negative indicates a pre-loaded game - gotta find the player by pre-selection 
							// id is embedded in the pre-loaded game object
							string pre = game.playerPresets[Array.IndexOf(game.players, idInt)];
							// Looks for a preset child named pre under the current count's entry,
							// then for a Player component with the same Id on it.
							for (int l = 0; l < this.preloadedGames[this.noofPlayersSelected - 2].transform.childCount; l++)
							{
								GameObject preGame = this.preloadedGames[this.noofPlayersSelected - 2].transform.GetChild(l).gameObject;
								if (preGame.name == pre)
								{
									foreach (Player player in preGame.GetComponents<Player>())
									{
										if (player.Id == idStr)
										{
											player.Preselect = pre;
											players.Add(player);
										}
									}
								}
							}
						}
						else
						{
							foreach (Player player in this.playersList)
							{
								if (player.Id == idStr)
								{
									player.Preselect = String.Empty;
									players.Add(player);
								}
							}
						}
					}
					// Fills cells in child order from the reconstructed list, then clears any
					// remaining cells and removes them from the map.
					for (int j = 0; j < playerGameObjs.Count; j++)
					{
						GameObject thisPlayer = playerGameObjs[j];

						GameObject lbSp = thisPlayer.transform.Find("LabelSp").gameObject;

						if (players.Count > j)
						{
							lbSp.transform.GetChild(0).gameObject.SetActive(true);
							lbSp.transform.GetChild(0).GetComponent<UILabel>().text = players[j].PlayerName;
							this.cellPlayerDict[thisPlayer] = players[j];
							this.assignedPlayersList.Add(players[j]);


							thisPlayer.GetComponentInChildren<ImageClip>().main = players[j].Picture;
						}
						else
						{
							lbSp.transform.GetChild(0).gameObject.SetActive(false); //loaded from a saved game. No unique description info to show
							thisPlayer.GetComponentInChildren<ImageClip>().main = this.defaultTexture;
							this.cellPlayerDict.Remove(thisPlayer);
						}
					}

					return;
				}
			}
		}

		/// <summary>
		/// Returns the cells of enabledPlayer in child order.
		/// </summary>
		private List<GameObject> GetPlayerGameObjs()
		{
			var playerGameObjs = new List<GameObject>();
			int childCount = this.enabledPlayer.transform.childCount;
			for (int j = 0; j < childCount; j++)
			{
				playerGameObjs.Add(this.enabledPlayer.transform.GetChild(j).gameObject);
			}
			return playerGameObjs;
		}

		/// <summary>
		/// obj is one preset object, and all of its Player components become assignments in
		/// component order. It is reached through the EventDelegate that the load panel builds, and
		/// it closes the load panel afterwards.
		/// </summary>
		public void LoadPresetGame(GameObject obj)
		{
			AssignedPlayersList.Clear();

			List<Player> players = new List<Player>();

			List<GameObject> playerGameObjs = this.GetPlayerGameObjs();
			string pre = obj.name;

			foreach (Player player in obj.GetComponents<Player>())
			{
				player.Preselect = pre;
				players.Add(player);
			}


			for (int i = 0; i < playerGameObjs.Count; i++)
			{
				GameObject thisPlayer = playerGameObjs[i];

				GameObject lbSp = thisPlayer.transform.Find("LabelSp").gameObject;

				if (players.Count > i)
				{
					lbSp.transform.GetChild(0).gameObject.SetActive(true);
					lbSp.transform.GetChild(0).GetComponent<UILabel>().text = players[i].PlayerName;
					this.cellPlayerDict[thisPlayer] = players[i];
					this.assignedPlayersList.Add(players[i]);


					thisPlayer.GetComponentInChildren<ImageClip>().main = players[i].Picture;
				}
				else
				{
					lbSp.transform.GetChild(0).gameObject.SetActive(false);
					thisPlayer.GetComponentInChildren<ImageClip>().main = this.defaultTexture;
					this.cellPlayerDict.Remove(thisPlayer);
				}
			}

			loadGamePanel.SetActive(false);
		}

		/// <summary>
		/// Lists the presets first, then the saved games for the current count, stacked downward by
		/// the cell sprite height. With a height of 60, the third cell sits at y = -120.
		/// </summary>
		private void internalPopulateLoadGamesPanel()
		{
			this.loadGametable.ResetPosition();
			this.DeleteAllCells();

			int count = 0;

			for (int i = 0; i < preloadedGames[noofPlayersSelected - 2].transform.childCount; i++)
			{
				GameObject preGameObj = preloadedGames[noofPlayersSelected - 2].transform.GetChild(i).gameObject;

				GameObject cell = Instantiate(referenceCell);
				cell.SetActive(true);

				cell.transform.parent = loadGametable.transform;
				cell.transform.localScale = new Vector3(1f, 1f, 1f);

				cell.transform.localPosition = new Vector3(0, -count * cell.GetComponent<UISprite>().height, 0);
				cell.transform.Find("NameLabel").GetComponent<UILabel>().text = preGameObj.name;
				cell.transform.Find("DateLabel").GetComponent<UILabel>().text = String.Empty;

				cell.transform.Find("LoadButton").GetComponent<UIButton>().onClick.Clear();
				// The EventDelegate calls LoadPresetGame by name, passing this preset object as
				// its single parameter.
				EventDelegate evd = new EventDelegate(this, "LoadPresetGame");
				evd.parameters[0].obj = preGameObj;
				cell.transform.Find("LoadButton").GetComponent<UIButton>().onClick.Add(evd);

				cell.transform.Find("DeleteButton").gameObject.SetActive(false);

				count++;
			}


			int savedIdx = 0;
			foreach (SavedGameManager.Game game in SavedGameManager.Games)
			{
				if (game.numSelectedPlayers == this.noofPlayersSelected)
				{
					GameObject cell = Instantiate(referenceCell);
					// The cell name is the index among saved games with this player count;
					// DeleteGame and LoadSelectedGame parse it back.
					cell.name = savedIdx.ToString();
					cell.SetActive(true);

					cell.transform.parent = loadGametable.transform;
					cell.transform.localScale = new Vector3(1f, 1f, 1f);

					cell.transform.localPosition = new Vector3(0, -count * cell.GetComponent<UISprite>().height, 0);
					cell.transform.Find("NameLabel").GetComponent<UILabel>().text = game.name;
					// The date is formatted with the current thread's culture.
					cell.transform.Find("DateLabel").GetComponent<UILabel>().text = game.date.ToString(System.Threading.Thread.CurrentThread.CurrentCulture);
					cell.transform.Find("DeleteButton").gameObject.SetActive(true);

					count++;
					savedIdx++;
				}
			}

			// Invalidating bounds before resetting lets the scroll view measure the new content.
			loadGametable.InvalidateBounds();
			loadGametable.ResetPosition();
		}

		/// <summary>
		/// Builds the panel immediately, then waits until the end of the frame.
		/// </summary>
		public IEnumerator PopulateLoadGamesPanel()
		{
			this.internalPopulateLoadGamesPanel();
			yield return new WaitForEndOfFrame();
		}

		/// <summary>
		/// The cell name is an index relative to the current player count, but the bounds check
		/// uses the full Games array. SavedGameManager.DeleteGame receives both the count and the
		/// index before the panel is rebuilt.
		/// </summary>
		public void DeleteGame(GameObject deleteCell)
		{
			int gameIndex = Int32.Parse(deleteCell.name);
			SavedGameManager.Game[] games = SavedGameManager.Games;
			if (gameIndex >= 0 && gameIndex < games.Length)
			{
				SavedGameManager.DeleteGame(this.noofPlayersSelected, gameIndex);
				this.internalPopulateLoadGamesPanel();
			}
		}

		private void DeleteAllCells()
		{
			// childCount is read once, and Unity's Destroy takes effect only at the end of the
			// frame, so GetChild(j) stays valid throughout the loop.
			for (int i = loadGametable.gameObject.transform.childCount, j = 0; j < i; j++)
			{
				Destroy(loadGametable.gameObject.transform.GetChild(j).gameObject);
			}
		}

		/// <summary>
		/// Waits two seconds, then rotates once per frame while the object is active in the
		/// hierarchy, so deactivating it ends the coroutine. Negative direction adds speed to z and
		/// positive direction subtracts it.
		/// </summary>
		IEnumerator StartRotation(GameObject rotGObj, float direction, float speed)
		{
			yield return new WaitForSeconds(2);

			while (rotGObj.activeInHierarchy)
			{
				yield return new WaitForEndOfFrame();
				if (direction < 0)
				{
					rotGObj.transform.Rotate(new Vector3(0, 0, speed));
				}
				else
				{
					rotGObj.transform.Rotate(new Vector3(0, 0, -speed));
				}
			}
		}
		#endregion PUBLIC_METHODS

		#region PUBLIC_PROPERTIES

		/// <summary>
		/// The setter deactivates all three start panels and then activates the one for the new
		/// type. DoublePlay has no case, so the previous currentStart is reactivated.
		/// </summary>
		public Constants.GameTypes CurrSelectedGame
		{
			get
			{
				return currSelectedGame;
			}
			set
			{
				// first OFF
				equilibriumStart.SetActive(false);
				vortexStart.SetActive(false);
				timeMachineStart.SetActive(false);

				currSelectedGame = value;

				// next on
				switch (currSelectedGame)
				{
					case Constants.GameTypes.Equilibrium:
						currentStart = equilibriumStart;
						break;
					case Constants.GameTypes.TimeMachine:
						currentStart = timeMachineStart;
						break;
					case Constants.GameTypes.Vortex:
						currentStart = vortexStart;
						break;
				}

				currentStart.SetActive(true);
			}
		}

		public int NoofPlayersSelected
		{
			get
			{
				return this.noofPlayersSelected;
			}
			set
			{
				// Setting the count changes no objects; the visible ring follows only when
				// EnableSelectedPlayers next runs.
				this.noofPlayersSelected = value;
			}
		}

		public List<Player> PlayersList
		{
			get
			{
				return playersList;
			}
			set
			{
				playersList = value;
			}
		}

		public List<Player> AssignedPlayersList
		{
			get
			{
				// Created on first access so callers never get null.
				if (this.assignedPlayersList == null) this.assignedPlayersList = new List<Player>();
				return this.assignedPlayersList;
			}
			set
			{
				assignedPlayersList = value;
			}
		}



		public GameObject ClickedPlayer
		{
			get
			{
				return clickedPlayer;
			}
			set
			{
				clickedPlayer = value;
			}
		}

		public Dictionary<GameObject, Player> CellPlayerDict
		{
			get
			{
				if (cellPlayerDict == null)
				{
					this.cellPlayerDict = new Dictionary<GameObject, Player>();
				}
				return this.cellPlayerDict;
			}
			set
			{
				this.cellPlayerDict = value;
			}
		}

		#endregion PUBLIC_PROPERTIES

	}
}
