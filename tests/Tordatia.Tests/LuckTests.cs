using System;
using System.IO;
using System.Linq;
using Luck;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tordatia.Tests
{
	using Constants = Luck.Constants;
	using Player = Luck.Player;

	public class LuckTests : EngineTest
	{
		public LuckTests() : base("LuckGame") {}

		Draw.Header header;
		GamePlayController play;
		GameObject[] playersArr, cells;
		GameObject vortex, vortexStart, maze, startBtn, stopBtn, menu, toDouble, fromDouble, doubleCells;
		GameObject family, pets, loadPanel, table, savePanel, outcomes, outCome, addOutCome, outcomeTable, photo, add, search, save;
		readonly Texture2D blank = new Texture2D(1, 1);

		static void Fields(object target, params object[] pairs)
		{
			for (int i = 0; i < pairs.Length; i += 2)
				Set(target, (string)pairs[i], pairs[i + 1]);
		}

		// A button as the scene wires it: UIButtonMessage sending functionName with the button to the target.
		static GameObject Message(GameObject button, Component target, string functionName)
		{
			UIButtonMessage message = button.AddComponent<UIButtonMessage>();
			message.target = target.gameObject;
			message.functionName = functionName;
			return button;
		}

		// A button whose onClick calls method(arg) on target.
		static GameObject Button(GameObject go, MonoBehaviour target, string method, UnityEngine.Object arg = null)
		{
			EventDelegate del = new EventDelegate(target, method);
			if (arg != null)
				del.parameters[0].obj = arg;
			go.AddComponent<UIButton>().onClick.Add(del);
			return go;
		}

		static GameObject Fader(string name, GameObject parent = null)
		{
			return Make(name, parent, typeof(UIPanel), typeof(AnimationController));
		}

		// An outcome cell: its name label under LabelSp, its picture, and its "Player" button.
		GameObject Cell(string name, GameObject parent)
		{
			GameObject cell = Make(name, parent, typeof(AnimationController));
			Make("Name", Make("LabelSp", cell), typeof(UILabel), typeof(AnimationController));
			Make("Picture", cell, typeof(UITexture), typeof(ImageClip));
			Message(Make("Player", cell), header, "ButtonClicked");
			return cell;
		}

		static string Label(GameObject cell)
		{
			Transform label = cell.transform.Find("LabelSp").GetChild(0);
			return label.gameObject.activeSelf ? label.GetComponent<UILabel>().text : null;
		}

		static Texture Picture(GameObject cell)
		{
			return cell.transform.Find("Picture").GetComponent<ImageClip>().main;
		}

		static GameObject Preset(string name, GameObject parent, params string[] names)
		{
			GameObject preset = Make(name, parent);
			for (int i = 0; i < names.Length; i++)
			{
				Player player = preset.AddComponent<Player>();
				player.Id = (-1 - i).ToString();
				player.PlayerName = names[i];
			}
			return preset;
		}

		// The LuckGame scene for a 2 player Vortex game, as the menu's Go button left it.
		void BuildGame()
		{
			PlayerPrefs.SetInt("Private-LuckGame-Players", 2);
			PlayerPrefs.SetInt("Private-LuckGame-GameType", (int)Constants.GameTypes.Vortex);
			GameObject panel = Make("PanelGamePlayHandler");
			panel.SetActive(false);
			panel.AddComponent<UIPanel>();
			play = panel.AddComponent<GamePlayController>();
			header = Make("Header", null, typeof(Draw.Header)).GetComponent<Draw.Header>();

			playersArr = new[] { Make("Players2", panel), Make("Players3", panel) };
			for (int i = 0; i < 5; i++)
				Cell("Cell" + i, playersArr[i < 2 ? 0 : 1]).transform.localPosition = new Vector3(100 * i, 0, 0);
			cells = new[] { playersArr[0].transform.GetChild(0).gameObject, playersArr[0].transform.GetChild(1).gameObject };
			doubleCells = Make("DoublePlayers", panel);
			Cell("Cell0", doubleCells);
			maze = Fader("Maze", panel);
			vortex = Make("Vortex", maze);
			foreach (string ring in new[] { "1", "2", "3" })
				Make(ring, vortex);
			vortexStart = Fader("VortexStart", panel);
			startBtn = Message(Make("StartGamePlayButton"), header, "ButtonClicked");
			stopBtn = Message(Make("StopGamePlayButton"), header, "ButtonClicked");
			menu = Make("Menu");
			toDouble = Button(Make("ToDoublePlay", panel), play, "SelectDoublePlay");
			fromDouble = Button(Make("FromDoublePlay", panel), play, "BackoutDoublePlay");

			GameObject presets = Make("Presets2", panel);
			family = Preset("Family", presets, "Ann", "Bob");
			pets = Preset("Pets", presets, "Rex", "Tom");
			loadPanel = Fader("LoadGamePanel");
			table = Make("Table", loadPanel, typeof(UIScrollView));
			GameObject row = Message(Make("LoadRow", panel, typeof(UISprite)), header, "ButtonClicked");
			row.tag = "LoadCell";
			Make("NameLabel", row, typeof(UILabel));
			Make("DateLabel", row, typeof(UILabel));
			Make("LoadButton", row, typeof(UIButton));
			Button(Make("DeleteButton", row), play, "DeleteGame", row);
			row.SetActive(false);
			loadPanel.SetActive(false);
			savePanel = Fader("SaveGamePanel");
			Message(Make("SaveButton", savePanel), header, "ButtonClicked");
			savePanel.SetActive(false);

			outcomes = Fader("Outcomes");
			outcomes.SetActive(false);
			PlayerSelectionController selection = outcomes.AddComponent<PlayerSelectionController>();
			outCome = Make("OutCome", outcomes);
			outcomeTable = Make("OutcomeTable", outCome, typeof(UIScrollView));
			addOutCome = Make("AddOutCome", outcomes);
			UIInput input = Make("Input", addOutCome, typeof(UIInput), typeof(UILabel)).GetComponent<UIInput>();
			input.label = input.GetComponent<UILabel>();
			photo = Make("Photo", addOutCome, typeof(UITexture));
			add = Message(Make("Add", outCome), selection, "OnAddPlayer");
			search = Message(Make("Search", addOutCome), selection, "OnSearchClicked");
			save = Message(Make("Save", addOutCome), selection, "OnSave");
			GameObject outcomeRow = Make("OutcomeRow", outcomes, typeof(UISprite));
			Make("Label", outcomeRow, typeof(UILabel));
			Make("Picture", outcomeRow, typeof(UITexture), typeof(ImageClip));
			Button(outcomeRow, selection, "OnCellClick", outcomeRow);
			Button(Make("Delete", outcomeRow), selection, "DeleteCell", outcomeRow);
			outcomeRow.SetActive(false);
			Fields(selection, "gamePlayController", play, "inputLabel", input, "saveGameName", Make("GameName", null, typeof(UIInput)).GetComponent<UIInput>(),
				"outCome", outCome, "addOutCome", addOutCome, "referenceCell", outcomeRow, "table", outcomeTable.GetComponent<UIScrollView>(),
				"outcomeImageTexture", photo.GetComponent<UITexture>());

			Fields(header, "panelArr", new[] { panel }, "startGameBtn", startBtn, "stopGameBtn", stopBtn, "outcomePanel", outcomes,
				"saveGamePanel", savePanel, "loadGamePanel", loadPanel);
			play.defaultTexture = blank;
			Fields(play, "playersArr", playersArr, "doublePlayPlayers", doubleCells, "OutsArr", new[] { Make("Outs2", maze), Make("Outs3", maze) },
				"EquillebriumOutArr", new GameObject[0], "Vortex", vortex, "Equilebrium", Make("Equilibrium", maze), "mazePanel", maze,
				"TimeMachine", Make("TimeMachine", maze), "DoublePlay", Make("DoublePlay", panel), "startGameBtn", startBtn, "stopGameBtn", stopBtn,
				"activeInMenus", new GameObject[0], "activeInGame", new GameObject[0], "disableOnStart", new[] { menu },
				"vortexStart", vortexStart, "equilibriumStart", Fader("EquilibriumStart", panel), "timeMachineStart", Fader("TimeMachineStart", panel),
				"loadGametable", table.GetComponent<UIScrollView>(), "referenceCell", row, "saveGameLabel", Make("SaveName", savePanel, typeof(UIInput)).GetComponent<UIInput>(),
				"preloadedGames", new[] { presets }, "loadGamePanel", loadPanel,
				"toDoublePlay", toDouble.GetComponent<UIButton>(), "fromDoublePlay", fromDouble.GetComponent<UIButton>());
			panel.SetActive(true);
			Host.Frame();
		}

		[Fact]
		public void Job28_ChoosingALuckGame_TwoPlayersFirstEquilibriumNeedsEvenGoStoresAndLoadsLuckGame()
		{
			Host.Reset("LuckMain");
			Draw.Header main = Make("Header", null, typeof(Draw.Header)).GetComponent<Draw.Header>();
			Set(main, "panelArr", new GameObject[0]);
			Host.Frame();
			Click(Message(Make("StartButton"), main, "ButtonClicked"));
			Host.Frame();
			Assert.Equal("LuckMenu", SceneManager.GetActiveScene().name);

			GameObject panel = Fader("PanelGameSelectionHandler");
			Draw.Header menu = Make("Header", null, typeof(Draw.Header)).GetComponent<Draw.Header>();
			GameObject view = Make("GameScroll", panel, typeof(ScrollController));
			string[] games = { "Vortex", "Equilibrium", "TimeMachine" };
			for (int i = 0; i < games.Length; i++)
				Make(games[i], view).transform.localPosition = new Vector3(300 * i, 0, 0);
			GameObject go = Message(Make("GoButton", null, typeof(UIButton)), menu, "ButtonClicked");
			Fields(menu, "panelArr", new[] { panel }, "scrollController", view.GetComponent<ScrollController>(), "luckGoButton", go);
			UISprite[] counts = new UISprite[3];
			GameObject countButtons = Make("Players", panel);
			for (int n = 2; n <= 4; n++)
			{
				GameObject button = Make(n + "_Button", countButtons, typeof(UISprite), typeof(UIButton));
				button.GetComponent<UIButton>().pressedSprite = "on";
				button.GetComponent<UIButton>().disabledSprite = "off";
				Message(Message(button, menu, "OnMazeSelection"), menu, "HideFlower");
				counts[n - 2] = button.GetComponent<UISprite>();
			}
			go.GetComponent<UIButton>().isEnabled = false;
			Host.Frame();

			// the menu's front panel fades in as LuckMenu opens: 2 players chosen, Go resolved
			Assert.Equal(new[] { "on", "off", "off" }, counts.Select(c => c.spriteName));
			Assert.True(go.GetComponent<UIButton>().isEnabled);

			// the scroll brought Equilibrium to the centre: Go is off for 3 players, on for 4
			view.transform.localPosition = new Vector3(-300, 0, 0);
			Click(counts[1].gameObject);
			Assert.False(go.GetComponent<UIButton>().isEnabled);
			Click(counts[2].gameObject);
			Assert.True(go.GetComponent<UIButton>().isEnabled);
			Assert.Equal(new[] { "off", "off", "on" }, counts.Select(c => c.spriteName));

			// a later fade-in keeps the choice
			Host.Frames(30);
			menu.StartCoroutine(panel.GetComponent<AnimationController>().PlayFadeIn());
			Click(go);
			Host.Frame();
			Assert.Equal(4, PlayerPrefs.GetInt("Private-LuckGame-Players"));
			Assert.Equal((int)Constants.GameTypes.Equilibrium, PlayerPrefs.GetInt("Private-LuckGame-GameType"));
			Assert.Equal("LuckGame", SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void Job29_PlayingALuckGame_StartTurnsAndShufflesStopRestoresDoublePlayAndBack()
		{
			BuildGame();
			Assert.True(playersArr[0].activeSelf);
			Assert.False(playersArr[1].activeSelf);
			Assert.True(vortexStart.activeSelf);
			Assert.True(startBtn.activeSelf);
			Assert.False(stopBtn.activeSelf);
			Assert.Null(Label(cells[0]));
			Assert.Same(blank, Picture(cells[0]));

			play.LoadPresetGame(family);
			Vector3 first = cells[0].transform.position, second = cells[1].transform.position;
			Click(startBtn);
			Assert.False(startBtn.activeSelf);
			Assert.True(stopBtn.activeSelf);
			Assert.False(menu.activeSelf);
			Click(cells[0].transform.Find("Player").gameObject);
			Assert.False(outcomes.activeSelf);
			Host.Frames(210);
			Assert.False(vortexStart.activeSelf);
			Assert.True(vortex.activeInHierarchy);
			Assert.Equal(1f, maze.GetComponent<UIPanel>().alpha);
			Assert.NotEqual(0f, vortex.transform.Find("1").localEulerAngles.z);
			// the shuffles swap the two players at random: each stands on one of the two places
			Assert.Contains(cells[0].transform.position, new[] { first, second });
			Assert.NotEqual(cells[0].transform.position, cells[1].transform.position);
			Assert.True(cells[0].activeSelf && cells[1].activeSelf);

			Click(stopBtn);
			Host.Frames(30);
			Assert.Equal(first, cells[0].transform.position);
			Assert.Equal(second, cells[1].transform.position);
			Assert.True(vortexStart.activeSelf);
			Assert.False(maze.activeSelf);
			Assert.True(menu.activeSelf);
			Assert.True(startBtn.activeSelf);
			// a stop before a shuffle ends shows the players again
			Click(startBtn);
			Click(stopBtn);
			Host.Frames(90);
			Assert.True(cells[0].activeSelf && cells[1].activeSelf);

			Click(toDouble);
			Host.Frames(30);
			Assert.True(doubleCells.activeSelf);
			Assert.False(playersArr[0].activeSelf);
			Assert.False(vortexStart.activeSelf);
			Assert.False(startBtn.activeSelf);
			Assert.Same(blank, Picture(doubleCells.transform.GetChild(0).gameObject));
			Click(fromDouble);
			Assert.False(doubleCells.activeSelf);
			Assert.True(playersArr[0].activeSelf);
			Assert.True(vortexStart.activeSelf);
			Assert.True(startBtn.activeSelf);
			Assert.Equal("Ann", Label(cells[0]));
		}

		[Fact]
		public void Job30_Outcomes_PickSavedAddWithPhotoDelete()
		{
			string png = Path.Combine(dataDir, "pick.png");
			Directory.CreateDirectory(dataDir);
			File.WriteAllBytes(png, new Texture2D(4, 2).EncodeToPNG());
			Assert.Empty(SavedGameManager.Players);
			PhotoAlbum.Instance.Save("zoe.png", File.ReadAllBytes(png), f => {});
			SavedGameManager.AddPlayer(new SavedGameManager.Player("Zoe", "zoe.png"));
			BuildGame();

			Click(cells[0].transform.Find("Player").gameObject);
			Assert.True(outcomes.activeSelf);
			GameObject zoe = outcomeTable.transform.Find("0").gameObject;
			Assert.Equal("Zoe", zoe.transform.Find("Label").GetComponent<UILabel>().text);
			Assert.Equal(4, Picture(zoe).width);
			Click(zoe);
			Host.Frames(30);
			Assert.False(outcomes.activeSelf);
			Assert.Equal("Zoe", Label(cells[0]));
			Assert.Equal(4, Picture(cells[0]).width);

			// a new outcome: a cancelled pick shows no photo, then a picked one is saved with it
			Click(cells[1].transform.Find("Player").gameObject);
			Click(add);
			Assert.True(addOutCome.activeSelf);
			Assert.False(outCome.activeSelf);
			Click(search);
			Assert.False(photo.activeSelf);
			Environment.SetEnvironmentVariable("TORDATIA_GALLERY_IMAGE", png);
			try
			{
				Click(search);
			}
			finally
			{
				Environment.SetEnvironmentVariable("TORDATIA_GALLERY_IMAGE", null);
			}
			Assert.True(photo.activeSelf);
			Assert.Equal(2, photo.GetComponent<UITexture>().mainTexture.height);
			addOutCome.GetComponentInChildren<UIInput>().value = "Max";
			Click(save);
			Host.Frames(30);
			Assert.Equal(new[] { "Zoe", "Max" }, SavedGameManager.Players.Select(p => p.name));
			Assert.Equal(File.ReadAllBytes(png), File.ReadAllBytes(Path.Combine(dataDir, "photos", SavedGameManager.Players[1].photoFile)));
			Assert.Equal("Max", Label(cells[1]));
			Assert.Equal(2, Picture(cells[1]).height);

			// deleting Max takes him off his cell and out of the saved players
			Click(cells[0].transform.Find("Player").gameObject);
			Host.Frame();
			Click(outcomeTable.transform.Find("1/Delete").gameObject);
			Host.Frames(30);
			Assert.Equal(new[] { "Zoe" }, SavedGameManager.Players.Select(p => p.name));
			Assert.Equal("", Label(cells[1]));
			Assert.Same(blank, Picture(cells[1]));
			Assert.Equal("Zoe", Label(cells[0]));

			// an updated player is saved
			SavedGameManager.UpdatePlayer(0, new SavedGameManager.Player("Zed", ""));
			Assert.Equal("Zed", SavedGameManager.Players[0].name);
		}

		[Fact]
		public void Job30_Outcomes_DeleteKeepsSavedGamesAndCellsOnTheirPlayers()
		{
			SavedGameManager.AddPlayer(new SavedGameManager.Player("Zoe", ""));
			SavedGameManager.AddPlayer(new SavedGameManager.Player("Max", ""));
			SavedGameManager.SaveGame(new SavedGameManager.Game(Constants.GameTypes.Vortex, "A", 2, new[] { 1, 0 }, new[] { "-", "-" }, DateTime.Now));
			SavedGameManager.SaveGame(new SavedGameManager.Game(Constants.GameTypes.Vortex, "B", 2, new[] { -2 }, new[] { "Family" }, DateTime.Now));
			BuildGame();

			// B holds Family's Bob alone: it takes cell 0, and A's Zoe leaves cell 1
			play.LoadSelectedGame("1");
			play.LoadSelectedGame("0");
			Assert.Equal("Bob", Label(cells[0]));
			play.SaveGame();
			Assert.Equal(new[] { -2 }, SavedGameManager.Games[0].players);

			// deleting Zoe: A drops her and finds Max at his new place, as does the cell that holds him
			play.LoadSelectedGame("2");
			Click(cells[0].transform.Find("Player").gameObject);
			Click(outcomeTable.transform.Find("0/Delete").gameObject);
			Assert.Equal(new[] { 0 }, SavedGameManager.Games[2].players);
			play.SaveGame();
			Assert.Equal(new[] { 0 }, SavedGameManager.Games[0].players);
		}

		[Fact]
		public void Job31_SavedLuckGames_SaveListLoadDelete()
		{
			Assert.Empty(SavedGameManager.Games);
			SavedGameManager.SaveGame(new SavedGameManager.Game(Constants.GameTypes.Vortex, "Four", 4, new int[0], new string[0], DateTime.Now));
			BuildGame();

			Click(Message(Make("LoadButton"), header, "ButtonClicked"));
			Assert.True(loadPanel.activeSelf);
			Assert.Equal(new[] { "Family", "Pets" }, Rows());
			Click(table.transform.GetChild(0).Find("LoadButton").gameObject);
			Assert.False(loadPanel.activeSelf);
			Assert.Equal("Ann", Label(cells[0]));
			Assert.Equal("Bob", Label(cells[1]));
			Click(startBtn);
			Click(stopBtn);

			Click(Message(Make("SaveGameButton"), header, "ButtonClicked"));
			Assert.True(savePanel.activeSelf);
			savePanel.GetComponentInChildren<UIInput>().value = "Mine";
			Click(savePanel.transform.Find("SaveButton").gameObject);
			Host.Frames(30);
			Assert.False(savePanel.activeSelf);
			SavedGameManager.Game mine = SavedGameManager.Games[0];
			Assert.Equal("Mine", mine.name);
			Assert.Equal(new[] { -1, -2 }, mine.players);
			Assert.Equal(new[] { "Family", "Family" }, mine.playerPresets);

			play.LoadPresetGame(pets);
			Assert.Equal("Rex", Label(cells[0]));
			Click(Message(Make("LoadButton"), header, "ButtonClicked"));
			Assert.Equal(new[] { "Family", "Pets", "Mine*" }, Rows());
			Click(Row("0"));
			Assert.Equal("Ann", Label(cells[0]));
			Assert.Equal("Bob", Label(cells[1]));

			Click(Message(Make("LoadButton"), header, "ButtonClicked"));
			Rows();
			Click(Row("0").transform.Find("DeleteButton").gameObject);
			Assert.Equal(new[] { "Family", "Pets" }, Rows());
			Assert.Equal(new[] { "Four" }, SavedGameManager.Games.Select(g => g.name));
		}

		// The rows of the load list (after the frame that removes the old ones): name, and whether it can be deleted.
		string[] Rows()
		{
			Host.Frame();
			return Enumerable.Range(0, table.transform.childCount).Select(i => table.transform.GetChild(i))
				.Select(r => r.Find("NameLabel").GetComponent<UILabel>().text + (r.Find("DeleteButton").gameObject.activeSelf ? "*" : "")).ToArray();
		}

		GameObject Row(string name)
		{
			return table.transform.Find(name).gameObject;
		}
	}
}
