/*
 * Tests the grid tile game of the PathMain scene: how each mode lays the end tiles and deals
 * tiles, placing and turning tiles, the blank tile, the sliding menu, the turn timer, two-player
 * turns and score lights. BuildScene makes a 5x5 grid of cells and wires the controller's and both
 * players' private fields by reflection. Each cell's click calls the controller's ClickTile with
 * the cell and the two players' active-tile holders. The helpers At, Board and Held read the
 * result back from the instance fields BuildScene fills. The tests that need stored settings write
 * them to PlayerPrefs before BuildScene runs.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tordatia.Tests
{
	public class PathTests : EngineTest
	{
		/// <summary>
		/// Every test here starts from the PathMain scene.
		/// </summary>
		public PathTests() : base("PathMain") {}

		BelrafenTilesGamePlayController game;
		Player blue, red;
		GameObject menu, endLabel, player2Panel;
		/// <summary>
		/// Cells are indexed row by row: cell i sits in row i / 5 and column i % 5, so +1 is one
		/// step right and +5 one row down.
		/// </summary>
		GameObject[] cells = new GameObject[25];
		GameObject[] modeButtons;

		// A tile prefab as the scene hands it to the controller: its sides, texture and idle tweens.
		static GameObject TilePrefab(string name, bool up, bool down, bool left, bool right)
		{
			// The prefab is registered under "Path/" + name. Its four flags are the open sides:
			// for example, Straight opens left and right, L opens down and right, and T opens
			// down, left and right.
			GameObject go = new GameObject(name);
			Host.AddResource("Path/" + name, go);
			Tile tile = go.AddComponent<Tile>();
			tile.up = up;
			tile.down = down;
			tile.left = left;
			tile.right = right;
			go.AddComponent<UITexture>();
			tile.tweenPosition = go.AddComponent<TweenPosition>();
			tile.tweenScale = go.AddComponent<TweenScale>();
			tile.tweenRotation = go.AddComponent<TweenRotation>();
			// A chained assignment: all three idle tweens start disabled.
			tile.tweenPosition.enabled = tile.tweenScale.enabled = tile.tweenRotation.enabled = false;
			return go;
		}

		// A pile of tiles: straight, corner, t, cross (the private [Serializable] AvailableTiles).
		static object Pile(int straight, int corner, int t, int cross)
		{
			// The nested type is private, so BindingFlags.NonPublic is needed to find it, and
			// CreateInstance is given true so that a non-public constructor may be used.
			Type type = typeof(BelrafenTilesGamePlayController).GetNestedType("AvailableTiles", BindingFlags.NonPublic);
			object pile = Activator.CreateInstance(type, true);
			Set(pile, "straight", straight);
			Set(pile, "corner", corner);
			Set(pile, "t", t);
			Set(pile, "cross", cross);
			return pile;
		}

		/// <summary>
		/// Must run after game is set and the Grid child exists, because the player keeps both;
		/// BuildScene creates them in that order.
		/// </summary>
		Player MakePlayer(string name, GameObject parent)
		{
			GameObject go = Make(name, parent);
			Player player = go.AddComponent<Player>();
			Set(player, "gameController", game);
			Set(player, "gridTiles", game.transform.Find("Grid").gameObject);
			// Each of these display fields gets an empty child object to point at; each player has
			// five score lights on and five off.
			foreach (string field in new[] { "scorePanel", "showActive", "showInactive", "dotted", "activeTile", "nextTile" })
				Set(player, field, Make(field, go));
			Set(player, "blankButton", Make("blankButton", go, typeof(UIButton)));
			Set(player, "timerLabel", Make("timer", go, typeof(UILabel)).GetComponent<UILabel>());
			Set(player, "usedTime", Make("usedTime", go, typeof(UILabel)));
			Set(player, "scoreLights", Enumerable.Range(0, 5).Select(i => Make("on" + i, go)).ToList());
			Set(player, "scoreLightsOff", Enumerable.Range(0, 5).Select(i => Make("off" + i, go)).ToList());
			return player;
		}

		// The PathMain scene: the mode buttons and the PanelGamePlay with its 5x5 grid of NGUI buttons and the two players.
		void BuildScene(bool fixedEnds)
		{
			GameObject panel = Make("PanelGamePlay");
			// The panel stays inactive while its controller is added and wired, so the
			// controller's Awake waits until the last line of BuildScene, after every field has
			// been set.
			panel.SetActive(false);
			game = panel.AddComponent<BelrafenTilesGamePlayController>();
			GameObject grid = Make("Grid", panel);
			blue = MakePlayer("Blue", panel);
			red = MakePlayer("Red", panel);
			for (int i = 0; i < 25; i++)
			{
				cells[i] = Make(i.ToString(), grid, typeof(UIButton));
				// ClickTile takes three arguments: the clicked cell, blue's active tile and red's
				// active tile.
				EventDelegate click = new EventDelegate(game, "ClickTile");
				click.parameters[0].obj = cells[i];
				click.parameters[1].obj = blue.ActiveTile;
				click.parameters[2].obj = red.ActiveTile;
				cells[i].GetComponent<UIButton>().onClick.Add(click);
			}
			menu = Make("Menu", panel, typeof(TweenPosition));
			TweenPosition slide = menu.GetComponent<TweenPosition>();
			// The menu slides to x = 300 over half a second; the menu test checks 300 and then 0
			// again.
			slide.to = new Vector3(300, 0, 0);
			slide.duration = 0.5f;
			endLabel = Make("EndLabel", panel);
			player2Panel = Make("Player2Panel", panel);
			Set(game, "gridParent", grid);
			Set(game, "positionTween", slide);
			Set(game, "bluePlayer", blue);
			Set(game, "redPlayer", red);
			Set(game, "menuPanel", menu);
			Set(game, "endLabel", endLabel);
			Set(game, "player2Panel", player2Panel);
			Set(game, "activeInMenus", new GameObject[0]);
			Set(game, "activeInGame", new GameObject[0]);
			// Each mode has its own pile: easy has ten straights, hard and two-player single have
			// twelve crosses, and two-player double has ten T tiles. This is why red holds a Cross
			// in mode 2 and both players hold T tiles in mode 3.
			Set(game, "easyTiles", Pile(10, 0, 0, 0));
			Set(game, "hardTiles", Pile(0, 0, 0, 12));
			Set(game, "twoPlayerSingleTiles", Pile(0, 0, 0, 12));
			Set(game, "twoPlayerDoubleTiles", Pile(0, 0, 10, 0));
			Set(game, "blankTile", TilePrefab("Blank", false, false, false, false));
			Set(game, "blankActiveTile", TilePrefab("BlankActive", false, false, false, false));
			Set(game, "straightTile", TilePrefab("Straight", false, false, true, true));
			Set(game, "crossTile", TilePrefab("Cross", true, true, true, true));
			Set(game, "tTile", TilePrefab("T", false, true, true, true));
			Set(game, "lTile", TilePrefab("L", false, true, false, true));
			foreach (string end in new[] { "startTile", "endTile", "threeEndTile", "blueEndTile", "redEndTile" })
				Set(game, end, TilePrefab(end.Substring(0, end.Length - 4), false, false, false, true));
			if (fixedEnds)
			{
				// no random draw can be far enough: the start goes to cell 0 facing right, the end to cell 24 facing left
				Set(game, "maximumGenerateIterations", 1);
				Set(game, "minGenerateDistance", 4);
			}

			GameObject scene = Make("PathMain");
			BelrafenTilesMainSceneController main = scene.AddComponent<BelrafenTilesMainSceneController>();
			Set(main, "panelArr", new GameObject[0]);
			Set(main, "gameplayCtrl", game);
			// names and fields are parallel arrays: button i is the scene object names[i] and is
			// stored in the controller field fields[i].
			string[] names = { "1PlayerEasyButton", "1PlayerHardButton", "2Player1BelrafenButton", "2Player2BelrafenButton" };
			string[] fields = { "PlayerEasyButton1", "PlayerHardButton1", "Player1BelrafenButton2", "Player2BelrafenButton2" };
			modeButtons = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				modeButtons[i] = Make(names[i], scene, typeof(UIButtonMessage));
				UIButtonMessage message = modeButtons[i].GetComponent<UIButtonMessage>();
				message.target = scene;
				message.functionName = "OnBtnClick";
				// Only the first mode button, one player easy, starts out showing active.
				Make("active", modeButtons[i]).SetActive(i == 0);
				Make("inactive", modeButtons[i]).SetActive(i != 0);
				Set(main, fields[i], modeButtons[i]);
			}
			panel.SetActive(true);
		}

		string At(int cell)
		{
			// Instantiated tiles carry a "(Clone)" suffix, which is stripped: "Straight(Clone)"
			// reads as "Straight".
			return cells[cell].GetComponentInChildren<Tile>().name.Replace("(Clone)", "");
		}

		// The tiles laid on the board, as "cell:name" in cell order.
		string Board()
		{
			// Cells whose tile name starts with "Blank" are left out, which covers both Blank and
			// BlankActive; a fresh fixed-end board reads "0:start 24:end".
			return string.Join(" ", Enumerable.Range(0, 25).Where(i => !At(i).StartsWith("Blank")).Select(i => i + ":" + At(i)));
		}

		static Tile Held(Player player, string holder = "activeTile")
		{
			// holder names the player's private GameObject field that holds the tile, activeTile
			// by default or nextTile.
			return ((GameObject)Get(player, holder)).GetComponentInChildren<Tile>();
		}

		static bool Shown(GameObject modeButton)
		{
			// A button counts as shown only when its "active" child is on and its "inactive" child
			// is off.
			return modeButton.transform.Find("active").gameObject.activeSelf && !modeButton.transform.Find("inactive").gameObject.activeSelf;
		}

		[Fact]
		public void Job32_StartingAPathGame_LaysEndsDealsAndActivatesPerMode()
		{
			BuildScene(false);
			Host.Frames(3);

			// the panel opens on the mode whose button shows active: one player easy, ends far apart
			string[] board = Board().Split(' ');
			Assert.Equal(2, board.Length);
			int start = int.Parse(board.Single(t => t.EndsWith(":start")).Split(':')[0]);
			int end = int.Parse(board.Single(t => t.EndsWith(":end")).Split(':')[0]);
			// Start and end must be at least three columns and three rows apart: cells 0 and 18
			// pass (row 3, column 3), while 0 and 12 fail (row 2, column 2).
			Assert.True(Math.Abs(start % 5 - end % 5) > 2 && Math.Abs(start / 5 - end / 5) > 2, Board());
			Assert.Equal("Straight(Clone)", Held(blue).name);
			Assert.Equal("Straight(Clone)", Held(blue, "nextTile").name);
			Assert.True(blue.ActiveTurn);
			Assert.False(red.gameObject.activeSelf);
			Assert.False(player2Panel.activeSelf);
			Assert.True(Shown(modeButtons[0]));

			Click(modeButtons[2]);
			Host.Frames(3);
			// The board must match one of the listed layouts exactly; each has one start and one
			// end for each colour.
			Assert.Contains(Board(), new[] { "4:redEnd 10:start 24:blueEnd", "2:start 20:redEnd 24:blueEnd", "0:blueEnd 12:start 20:redEnd" });
			Assert.Equal("Cross(Clone)", Held(red).name);

			Click(modeButtons[3]);
			Host.Frames(3);
			// Two-player double lays two starts and a single threeEnd.
			Assert.Contains(Board(), new[] { "4:start 10:threeEnd 24:start", "2:threeEnd 20:start 24:start", "0:start 12:threeEnd 20:start" });
			Assert.Equal("T(Clone)", Held(blue).name);
			Assert.Equal("T(Clone)", Held(red, "nextTile").name);
			// Exactly one of the two players holds the turn.
			Assert.NotEqual(blue.ActiveTurn, red.ActiveTurn);
			Assert.True(player2Panel.activeSelf);
			Assert.True(Shown(modeButtons[3]) && !Shown(modeButtons[0]) && !Shown(modeButtons[2]));

			// a tile laid a quarter turn round opens the side that it shows
			Tile turned = UnityEngine.Object.Instantiate(TilePrefab("Turned", false, false, false, true)).GetComponent<Tile>();
			// A quarter turn about z should move the tile's one open side from right to up once a
			// frame has passed.
			turned.transform.rotation = Quaternion.Euler(0, 0, 90);
			Host.Frame();
			Assert.True(turned.up && !turned.right);
		}

		[Fact]
		public void Job32_PathMainHeader_OpensGamePlayAgainAfterBack()
		{
			// the scene's controller is made before the header: each fade reaches both
			BuildScene(false);
			GameObject panel = game.gameObject;
			// The panel is deactivated again so that the header can fade it; it gets the same
			// UIPanel and AnimationController as the menu panel.
			panel.SetActive(false);
			panel.AddComponent<UIPanel>();
			panel.AddComponent<Luck.AnimationController>();
			GameObject pathMenu = Make("PathMenu", null, typeof(UIPanel), typeof(Luck.AnimationController));
			// pathMenu has depth 2 and comes first in panelArr, so it is the panel in front when
			// the scene opens.
			pathMenu.GetComponent<UIPanel>().depth = 2;
			Draw.Header header = Make("Header", null, typeof(Draw.Header)).GetComponent<Draw.Header>();
			Set(header, "panelArr", new[] { pathMenu, panel });
			GameObject open = Make("StartPathButton", null, typeof(UIButtonMessage)), back = Make("Back", null, typeof(UIButtonMessage));
			foreach (UIButtonMessage message in new[] { open, back }.Select(b => b.GetComponent<UIButtonMessage>()))
			{
				message.target = header.gameObject;
				message.functionName = "ButtonClicked";
			}
			Host.Frame();

			// Open, Back, Open: after the second open the game panel is shown again with a freshly
			// laid board of two ends, and the easy mode button shows active.
			foreach (GameObject button in new[] { open, back, open })
			{
				Click(button);
				Host.Frames(30);
			}
			Assert.True(panel.activeSelf);
			Assert.False(pathMenu.activeSelf);
			Assert.Equal(2, Board().Split(' ').Length);
			Assert.True(Shown(modeButtons[0]));
		}

		[Fact]
		public void Job33_PlayingTurns_PlaceRotateBlankMenuAndTimer()
		{
			// 1 is the value the settings menu stores for the choice option; with it the blank
			// button is expected to show.
			PlayerPrefs.SetInt("BelrafenPath_blankTile", 1);
			BuildScene(true);
			Host.Frames(3);
			Assert.Equal("0:start 24:end", Board());
			// The cell beside the start, the one its open side faces, is marked BlankActive; cell
			// 5, below the start, stays plain Blank.
			Assert.Equal("BlankActive", At(1));
			Assert.Equal("Blank", At(5));

			// a horizontal straight is refused on the left edge, taken next to the start
			Tile first = Held(blue);
			Click(cells[5]);
			Host.Frames(2);
			Assert.Equal(blue.ActiveTile.transform, first.transform.parent);
			Click(cells[1]);
			Host.Frames(2);
			Assert.Equal(cells[1].transform, first.transform.parent);
			// Placing a tile updates the player's used-time label; a single player keeps the turn
			// and draws a next tile.
			Assert.Equal("100", ((GameObject)Get(blue, "usedTime")).GetComponent<UILabel>().text);
			Assert.True(blue.ActiveTurn);
			Assert.NotNull(Held(blue, "nextTile"));

			// rotate stands the next straight up: refused under the first, taken further down
			blue.RotateTile();
			// Cells 1, 6 and 11 make up one column: 6 lies right under the first straight, and 11
			// is one row further down.
			Tile second = Held(blue);
			Assert.True(second.up && second.down && !second.left && !second.right);
			Click(cells[6]);
			Host.Frames(2);
			Assert.Equal(blue.ActiveTile.transform, second.transform.parent);
			Click(cells[11]);
			Host.Frames(2);
			Assert.Equal("Straight", At(11));

			// the start tile joined by the path is freed after a while
			Host.Frames(60, 0.1f);
			Assert.StartsWith("Blank", At(0));

			// the blank button swaps a blank tile in and back
			GameObject blankButton = (GameObject)Get(blue, "blankButton");
			// The test wires the blank button itself; each click switches between the blank tile
			// and the tile held before, and the button's sprite follows.
			blankButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(game, "useBlueBlank"));
			Assert.True(blankButton.activeSelf);
			Tile third = Held(blue);
			Click(blankButton);
			Host.Frames(2);
			Assert.True(Held(blue).IsBlank());
			Assert.Equal("do_not_use_blank_button", blankButton.GetComponent<UIButton>().normalSprite);
			Click(blankButton);
			Host.Frames(2);
			Assert.Same(third, Held(blue));
			Assert.Equal("use_blank_button", blankButton.GetComponent<UIButton>().normalSprite);

			// the menu slides out and back
			game.toggleMenu();
			Host.Frames(40);
			// The last argument is precision, here one decimal place.
			Assert.Equal(300f, menu.transform.localPosition.x, 1);
			game.toggleMenu();
			Host.Frames(40);
			Assert.Equal(0f, menu.transform.localPosition.x, 1);

			// when the time runs out a cell is played for the player
			Host.Frames(50, 1f);
			Assert.True(Board().Split(' ').Count(t => t.EndsWith("Straight")) >= 3, Board());
			Assert.True(blue.ActiveTurn);

			// a new game started before the start is freed keeps its own start
			Click(modeButtons[0]);
			Host.Frames(3);
			Click(cells[1]);
			Host.Frames(2);
			Click(modeButtons[0]);
			Host.Frames(60, 0.1f);
			Assert.Equal("0:start 24:end", Board());
		}

		[Fact]
		public void Job33_PlayingTurns_TwoPlayersTakeTurnsUntilNoTileFits()
		{
			// With a best score of 3, three of the five off-lights are expected to show.
			PlayerPrefs.SetInt("BelrafenPath_score", 3);
			BuildScene(false);
			Host.Frames(3);
			Click(modeButtons[2]);
			Host.Frames(3);
			Assert.Equal(3, ((System.Collections.Generic.List<GameObject>)Get(blue, "scoreLightsOff")).Count(l => l.activeSelf));

			// crosses fit only the inner cells; each placement hands the turn over
			bool blueFirst = blue.ActiveTurn;
			Click(cells[6]);
			Host.Frames(2);
			Assert.Equal("Cross", At(6));
			Assert.Equal(!blueFirst, blue.ActiveTurn);
			Assert.Equal(blueFirst, red.ActiveTurn);
			Assert.False(endLabel.activeSelf);
			// Together with cell 6 these are the nine inner cells (rows 1 to 3, columns 1 to 3);
			// once all are filled no cross fits, the end label shows and neither player holds the
			// turn.
			foreach (int cell in new[] { 7, 8, 11, 12, 13, 16, 17, 18 })
			{
				Click(cells[cell]);
				Host.Frames(3);
			}
			Assert.True(endLabel.activeSelf, Board());
			Assert.False(blue.ActiveTurn || red.ActiveTurn);

			// score lights count up to the best score, one more resets both players
			blue.IncrementScore();
			blue.IncrementScore();
			red.IncrementScore();
			var lights = (System.Collections.Generic.List<GameObject>)Get(blue, "scoreLights");
			Assert.Equal(2, lights.Count(l => l.activeSelf));
			blue.IncrementScore();
			blue.IncrementScore();
			Assert.Equal(0, lights.Count(l => l.activeSelf));
			Assert.Equal(0, ((System.Collections.Generic.List<GameObject>)Get(red, "scoreLights")).Count(l => l.activeSelf));
		}
	}
}
