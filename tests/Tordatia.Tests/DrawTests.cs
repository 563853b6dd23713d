using System.Collections.Generic;
using System.IO;
using System.Linq;
using Draw;
using UnityEngine;
using Xunit;

namespace Tordatia.Tests
{
	// The Draw scenes: the canvas (BelrafenTouch with its controller), the corner buttons, the code panels and the
	// save dialog. World: camera at z -500 (orthographic size 5 over 1024x768), the canvas y -3..5 at z 10, the code
	// generator strip y -4 under it, the header bar y 4.5, codes land at z 0 in front of the canvas.
	public class DrawTests : EngineTest
	{
		Camera cam;
		GameObject board;
		BelrafenTouch touch;

		public DrawTests() : base("DrawFreeStyle")
		{
			// The level numbers are static and outlive a test, so they are zeroed to keep one
			// test's level from leaking into the next.
			BelrafenTouch.challengeNum = 0;
			BelrafenTouch.playgroundNum = 0;
		}

		/// <summary>
		/// A collider 12 wide at (0, y, z): the canvas, at y 1 with height 8, spans y -3..5.
		/// </summary>
		static GameObject Box(string name, string tag, float y, float z, float height)
		{
			GameObject go = Make(name, null, typeof(BoxCollider));
			go.tag = tag;
			go.transform.position = new Vector3(0, y, z);
			go.GetComponent<BoxCollider>().size = new Vector3(12, height, 1);
			return go;
		}

		// A button wired as NGUI does: its click sends the function to the target with the button.
		static GameObject Button(string name, GameObject target, string function, GameObject parent = null)
		{
			GameObject go = Make(name, parent, typeof(UISprite), typeof(UIButton), typeof(UIButtonMessage));
			UIButton button = go.GetComponent<UIButton>();
			// The tests read these _on and _off names back from normalSprite to see which button
			// is chosen.
			button.pressedSprite = name + "_on";
			button.disabledSprite = name + "_off";
			go.GetComponent<UIButtonMessage>().target = target;
			go.GetComponent<UIButtonMessage>().functionName = function;
			return go;
		}

		// A code prefab handed to Resources: the root tagged Choice, a collider to grab it by, its label.
		static GameObject Prefab(string name, string label)
		{
			GameObject root = new GameObject(name);
			root.tag = "Choice";
			Host.AddResource(name, root);
			Make("Grab", root, typeof(UISprite), typeof(BoxCollider)).tag = "Drag";
			Make("Label", root, typeof(UILabel)).GetComponent<UILabel>().text = label;
			return root;
		}

		// Builds the Draw scene and runs its first frame; configure sets the board's fields before it wakes.
		void Scene(System.Action<BelrafenTouch> configure = null)
		{
			// This is static, so it is set before every board wakes.
			BelrafenTouch.needsReset = true;
			Make("UI Root");
			cam = Make("Main Camera", null, typeof(Camera)).GetComponent<Camera>();
			cam.transform.position = new Vector3(0, 0, -500);
			Make("LineCamera", null, typeof(Camera));
			Make("LineRenderer", Make("Lines"), typeof(LineRenderer));
			Make("CellsPanel");
			Box("Canvas", "ObjectCollider", 1, 10, 8);
			Box("CodeGenerator", "CodeDrag", -4, 0, 1.5f);
			// A code dropped at y 4.5, on this bar, is deleted.
			Box("HeaderBar", "Untagged", 4.5f, 0, 1).layer = LayerMask.NameToLayer("Header");
			SoundSettingsController sound = Make("Sound", null, typeof(SoundSettingsController)).GetComponent<SoundSettingsController>();
			Set(sound, "soundSources", new List<AudioSource>());
			Set(sound, "musicSources", new List<AudioSource> { Make("Music", null, typeof(AudioSource)).GetComponent<AudioSource>() });
			Host.AddResource("DotterCircle", new GameObject("DotterCircle", typeof(UISprite)));
			Prefab("left", "LEFT");
			Set(Prefab("flash", "").AddComponent<UpdateColor>(), "colors", new List<Color>());

			board = Make("Board");
			// The board stays inactive while its fields are set, so Awake runs only once configure
			// is done.
			board.SetActive(false);
			touch = board.AddComponent<BelrafenTouch>();
			board.AddComponent<BelrafenTouchController>();
			touch.cam = cam;
			Set(touch, "activeInMenus", new GameObject[0]);
			Set(touch, "activeInGame", new GameObject[0]);
			// A 64x48 texture keeps pixel reads small. The save test's green strip is its first 16
			// columns.
			Set(touch, "RenderTexWidth", 64);
			Set(touch, "RenderTexHeight", 48);
			foreach (string clip in new[] { "deleteCodeSound", "swappedCodeSound", "dropColorCodeSound" })
				Set(touch, clip, new AudioClip { name = clip });
			if (configure != null)
				configure(touch);
			board.SetActive(true);

			GameObject corner = Make("Corner", null, typeof(ButtonsController));
			foreach (string name in new[] { "Black", "Blue", "Green", "Red", "Erase", "Extend", "Clear" })
				Button(name, corner, "CornerButtonClicked");
			// One frame, so Start runs on everything made above.
			Host.Frame();
		}

		// The choice panel that shows the picked code.
		GameObject ChoicePanel()
		{
			GameObject panel = Make("ChoicePanel");
			// The panel stays inactive until its fields are set, as the board does.
			panel.SetActive(false);
			ChoicePanelController choice = panel.AddComponent<ChoicePanelController>();
			choice.CodeDetails = Make("CodeDetails", panel);
			choice.CodeDetailsText = choice.CodeDetails.AddComponent<UILabel>();
			panel.SetActive(true);
			return panel;
		}

		// The codes panel: five category lists (speed holds "slow", direction "left"), the arrows between them
		// and the Static / Flash choice; the choice panel with the code list.
		GameObject CodesPanel()
		{
			GameObject choice = ChoicePanel();
			GameObject panel = Make("CodesPanel");
			CodesPanelController codes = panel.AddComponent<CodesPanelController>();
			Set(codes, "categoryButton", Make("Category", panel, typeof(UIButton)).GetComponent<UIButton>());
			string[] lists = { "SpeedCategory", "DirectionCategory", "TimerCategory", "MovesCategory", "EndCategory" };
			foreach (string list in lists)
				Set(codes, list, Make(list, panel, typeof(UIScrollView)));
			Button("slow", choice, "ChoiceClicked", codes.SpeedCategory);
			Button("left", choice, "ChoiceClicked", codes.DirectionCategory);
			// Only the speed list starts shown, and right_bg moves on to direction.
			codes.DirectionCategory.SetActive(false);
			foreach (string name in new[] { "left_bg", "right_bg" })
				Button(name, panel, "SubCategoryClicked");
			foreach (string name in new[] { "Static", "Flash" })
				Button(name, panel, "SelectionClicked");
			Button("win", choice, "ChoiceClicked", codes.EndCategory);
			// The end category's sprite, checked after stepping left from speed.
			Set(codes, "categoryFiveNormal", "end");
			Host.Frame();
			return panel;
		}

		void Mouse(float x, float y, bool down, float dt = 0.15f)
		{
			// The world point at z 0 is turned into a screen point. Each call is one frame of dt
			// seconds, 0.15 by default.
			Host.SetMouse(cam.WorldToScreenPoint(new Vector3(x, y, 0)), down);
			Host.Frame(dt);
		}

		// Press at the first point, drag through the others, release at the last (x, y pairs).
		void Stroke(params float[] xy)
		{
			// Frames of 1/60 s, so the points read as one quick drag.
			for (int i = 0; i < xy.Length; i += 2)
				Mouse(xy[i], xy[i + 1], true, 1f / 60f);
			// The release repeats the last point, so the stroke ends where it was last dragged.
			Mouse(xy[xy.Length - 2], xy[xy.Length - 1], false, 1f / 60f);
		}

		// Drags the picked code out of the panel (which sends PrepCode and UnprepCode), over the code generator,
		// onto the canvas.
		void DropCode(float x, float y)
		{
			board.SendMessage("PrepCode", board);
			// Pressed on the code generator strip at y -4, moved 0.5 to begin the drag, then
			// carried to (x, y).
			Mouse(0, -4, true);
			Mouse(0.5f, -4, true);
			Mouse(x, y, true);
			Mouse(x, y, false);
			board.SendMessage("UnprepCode", board);
		}

		void Move(float x, float y, float toX, float toY)
		{
			Mouse(x, y, true);
			Mouse(toX, toY, true);
			Mouse(toX, toY, false);
		}

		static GameObject[] Codes()
		{
			return GameObject.FindGameObjectsWithTag("Choice");
		}

		static GameObject CodeAt(float x, float y)
		{
			// The x and y must match exactly, and Single throws when no code, or more than one, is
			// at the point.
			return Codes().Single(c => (Vector2)c.transform.position == new Vector2(x, y));
		}

		static Vector3[] Ribbon()
		{
			// This is null once the stroke is released, as the tests check.
			return GameObject.Find("LineDraw").GetComponent<MeshFilter>().mesh.vertices;
		}

		static void Near(Vector2 expected, Vector2 actual)
		{
			// The tolerance is 1e-3 world units.
			Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);
		}

		[Fact]
		public void Job20_FreeDrawing_DragDrawsSmoothedRibbonInChosenColourAndSizeEraseWider()
		{
			Scene();
			// The default brush width. The eraser is three times this, and size 2 is twice it.
			float width = 0.08f * (Screen.dpi / Screen.width) / 0.12695312f;
			Click(GameObject.Find("Red"));
			float[] xy = { -3, 0, -2, 1, -1, 0.5f, 0, 1.5f, 1, 0 };
			for (int i = 0; i < xy.Length; i += 2)
				Mouse(xy[i], xy[i + 1], true, 1f / 60f);

			// mid-stroke: a ribbon of 4 vertices a segment and two end caps of 17, more segments than touches
			Vector3[] v = Ribbon();
			// The two 17-vertex caps are taken off and the rest is 4 a segment, so 58 vertices are
			// 6 segments.
			int segments = (v.Length - 34) / 4;
			Assert.True(segments > 5, "segments " + segments);
			// v[0] and v[1] lie across the first segment, so the distance between them is the
			// width.
			Assert.Equal(width, Vector3.Distance(v[0], v[1]), 4);
			// The caps follow the segments: the first is centred on the first touch, and the
			// second, 17 vertices later, on the last.
			Near(new Vector2(-3, 0), v[4 * segments]);
			Near(new Vector2(1, 0), v[4 * segments + 17]);
			Assert.Equal(Color.red, GameObject.Find("LineDraw").GetComponent<MeshRenderer>().material.color);

			// released: the line goes into the canvas texture, its ends are kept
			Mouse(1, 0, false, 1f / 60f);
			Assert.Null(Ribbon());
			Near(new Vector2(-3, 0), BelrafenTouch.StartingTouches.Single());
			Near(new Vector2(1, 0), BelrafenTouch.EndingTouches.Single());

			// the eraser draws white and three times as wide, and keeps no ends
			Click(GameObject.Find("Erase"));
			Mouse(-3, -2, true, 1f / 60f);
			Mouse(-1, -2, true, 1f / 60f);
			Mouse(1, -2, true, 1f / 60f);
			v = Ribbon();
			Assert.Equal(3 * width, Vector3.Distance(v[0], v[1]), 4);
			Assert.Equal(Color.white, GameObject.Find("LineDraw").GetComponent<MeshRenderer>().material.color);
			Mouse(1, -2, false, 1f / 60f);
			Assert.Single(BelrafenTouch.StartingTouches);
			Assert.Single(BelrafenTouch.EndingTouches);

			// the opacity and size controls keep the chosen colour and scale the brush
			Click(GameObject.Find("Green"));
			board.SendMessage("OnOpacityChange", 0.5f);
			board.SendMessage("OnSizeChange", 2f);
			// Opacity 0.5 sets the alpha only, and the green stays.
			Assert.Equal(new Color(0, 1, 0, 0.5f), BelrafenTouch.selectedColor);
			Mouse(-3, 2, true, 1f / 60f);
			Mouse(1, 2, true, 1f / 60f);
			v = Ribbon();
			Assert.Equal(2 * width, Vector3.Distance(v[0], v[1]), 4);
		}

		[Fact]
		public void Job20_FreeDrawing_ExtendModeJoinsALineStartingNearAnEnd()
		{
			Scene();
			Click(GameObject.Find("Extend"));
			Stroke(-3, 0, -2, 1, -1, 0);

			// a stroke starting 0.2 from the end (-1, 0) continues the line from that very end
			Mouse(-0.9f, 0.17f, true, 1f / 60f);
			Mouse(0, 1, true, 1f / 60f);
			Mouse(2, 0, true, 1f / 60f);
			Vector3[] v = Ribbon();
			// Index v.Length - 34 is the first cap, centred on the line's start. That start is the
			// joined end, not the touch.
			Near(new Vector2(-1, 0), v[v.Length - 34]);
			Mouse(2, 0, false, 1f / 60f);

			// one line with the ends (-3, 0) and (2, 0), each shown by a circle
			Near(new Vector2(-3, 0), BelrafenTouch.StartingTouches.Single());
			Near(new Vector2(2, 0), BelrafenTouch.EndingTouches.Single());
			Host.Frame();
			// The x is rounded to 3 places before it is compared.
			Assert.Equal(new[] { -3f, 2f }, GameObject.FindGameObjectsWithTag("Circle").Select(c => (float)System.Math.Round(c.transform.position.x, 3)).OrderBy(x => x));
		}

		[Fact]
		public void Job21_DrawingTools_ColourEraseExtendAndConfirmedClear()
		{
			Scene();
			UIButton black = GameObject.Find("Black").GetComponent<UIButton>();
			// Black starts as the chosen colour.
			Assert.Equal("Black_on", black.normalSprite);
			Color[] colours = { Color.blue, Color.green, Color.red, Color.black };
			string[] names = { "Blue", "Green", "Red", "Black" };
			for (int i = 0; i < names.Length; i++)
			{
				Click(GameObject.Find(names[i]));
				Assert.Equal(colours[i], BelrafenTouch.selectedColor);
				Assert.Equal(names[i] + "_on", GameObject.Find(names[i]).GetComponent<UIButton>().normalSprite);
				// Index (i + 3) % 4 is the colour clicked just before this one: after Blue (0), it
				// is Black (3).
				Assert.Equal(names[(i + 3) % 4] + "_off", GameObject.Find(names[(i + 3) % 4]).GetComponent<UIButton>().normalSprite);
			}
			Click(GameObject.Find("Erase"));
			Assert.True(ButtonsController.IsErase);
			Assert.Equal(Color.white, BelrafenTouch.selectedColor);
			// Choosing Erase deselects the colours.
			Assert.Equal("Black_off", black.normalSprite);
			Click(GameObject.Find("Black"));
			Assert.False(ButtonsController.IsErase);

			// Extend shows a circle on each end of the lines, and hides them when pressed again
			Stroke(-3, 0, -2, 1, -1, 0);
			Click(GameObject.Find("Extend"));
			Assert.True(ButtonsController.IsExtended);
			Assert.Equal("Extend_on", GameObject.Find("Extend").GetComponent<UIButton>().normalSprite);
			Assert.Equal(2, GameObject.FindGameObjectsWithTag("Circle").Length);
			Click(GameObject.Find("Extend"));
			Host.Frame();
			Assert.False(ButtonsController.IsExtended);
			Assert.Empty(GameObject.FindGameObjectsWithTag("Circle"));

			// Clear asks first: no keeps the drawing, yes clears it
			ChoicePanelController.CreateChoice(new Vector3(2, 2, 0), Quaternion.identity, "left", false);
			Click(GameObject.Find("Clear"));
			Assert.True(PopupMgr.PopupIsShowing);
			Click(GameObject.Find("No"));
			// A frame for the popup to close.
			Host.Frame();
			Assert.False(PopupMgr.PopupIsShowing);
			Assert.Single(BelrafenTouch.StartingTouches);
			Assert.Single(Codes());
			Click(GameObject.Find("Clear"));
			Click(GameObject.Find("Yes"));
			Host.Frame();
			Assert.Empty(BelrafenTouch.StartingTouches);
			Assert.Empty(BelrafenTouch.EndingTouches);
			Assert.Empty(Codes());
		}

		[Fact]
		public void Job22_CodesOnCanvas_PickedCodeLandsWithItsNameTapSwapsStaticAndFlash()
		{
			Scene();
			CodesPanel();
			// right_bg moves from speed to direction. Slow is then inactive, so Find misses it.
			Click(GameObject.Find("right_bg"));
			Assert.True(GameObject.Find("DirectionCategory").activeSelf);
			Assert.Null(GameObject.Find("slow"));
			Click(GameObject.Find("left"));
			Assert.Equal("left", ChoicePanelController.SelectedItem.name);
			Assert.Equal("LEFT", GameObject.Find("CodeDetails").GetComponent<UILabel>().text);

			Click(GameObject.Find("Flash"));
			Assert.Equal("Flash", CodesPanelController.CurrentSelection);
			DropCode(-2, 1);
			Click(GameObject.Find("Static"));
			DropCode(2, 1);
			Assert.Equal(2, Codes().Length);
			foreach (GameObject code in Codes())
			{
				Assert.Equal("left", code.GetComponent<CodeName>().code_name);
				Assert.Equal("LEFT", code.GetComponentInChildren<UILabel>().text);
			}
			// the choice of Static or Flash gives one of each (freeform swaps the kind once as the code is made)
			GameObject flash = Codes().Single(c => c.GetComponent<UpdateColor>() != null);
			GameObject other = Codes().Single(c => c.GetComponent<UpdateColor>() == null);
			// The static copy keeps the prefab's name with "(Clone)".
			Assert.Equal("left(Clone)", other.name);

			// a flash code cycles the colours of its code (red, magenta, black, cyan)
			HashSet<Color> seen = new HashSet<Color>();
			// Eight frames of 0.034 s, about 0.27 s, to see all four colours.
			for (int i = 0; i < 8; i++)
			{
				Host.Frame(0.034f);
				seen.Add(flash.GetComponentInChildren<UISprite>().color);
			}
			Assert.Equal(new HashSet<Color> { Color.red, Color.magenta, Color.black, Color.cyan }, seen);

			// a short tap swaps static and flash in place
			Vector2 at = flash.transform.position;
			// Down and up 0.05 s apart at one point make a tap, not a move.
			Mouse(at.x, at.y, true, 0.05f);
			Mouse(at.x, at.y, false, 0.05f);
			GameObject swapped = CodeAt(at.x, at.y);
			Assert.Equal("left(Clone)", swapped.name);
			Assert.Equal("left", swapped.GetComponent<CodeName>().code_name);
			Assert.Equal("LEFT", swapped.GetComponentInChildren<UILabel>().text);

			// the left arrow from speed goes back to the end category, and its button shows the end sprite
			Click(GameObject.Find("left_bg"));
			Click(GameObject.Find("left_bg"));
			Assert.True(GameObject.Find("EndCategory").activeSelf);
			Assert.Equal("end", GameObject.Find("Category").GetComponent<UIButton>().normalSprite);

			// a pinch turns the held code, finger 0 lifted before: fingers 1 and 2 are the touches 0 and 1
			GameObject held = ChoicePanelController.CreateChoice(new Vector3(0, 2.5f, 0), Quaternion.identity, "left", false);
			Vector2 a = cam.WorldToScreenPoint(held.transform.position);
			Host.SetMouse(a, true);
			Host.SetTouches(new Touch { fingerId = 1, position = a });
			Host.Frame();
			// Finger 2 goes from 100 px right of finger 1 to 100 px above it, a quarter turn of 90
			// degrees.
			foreach (Vector2 b in new[] { new Vector2(a.x + 100, a.y), new Vector2(a.x, a.y + 100) })
			{
				Host.SetTouches(new Touch { fingerId = 1, position = a }, new Touch { fingerId = 2, position = b });
				Host.Frame();
			}
			Assert.Equal(90f, held.transform.eulerAngles.z, 1);
		}

		[Fact]
		public void Job22_CodesOnCanvas_FlashColoursEmptyOrSetAnewWhileCycling()
		{
			Scene();
			UpdateColor blank = Make("Blank", null, typeof(UISprite), typeof(UpdateColor)).GetComponent<UpdateColor>();
			Set(blank, "colors", new List<Color>());
			// With no colours, the sprite stays white.
			Host.Frames(3);
			Assert.Equal(Color.white, blank.GetComponent<UISprite>().color);
			// given fewer colours while it cycles, it stops, and starts again on them
			blank.SetColors("RMKC");
			blank.execute();
			Host.Frames(2, 0.034f);
			blank.SetColors("KW");
			Host.Frames(2, 0.034f);
			blank.execute();
			Host.Frame(0.034f);
			Assert.Equal(Color.white, blank.GetComponent<UISprite>().color);
		}

		[Fact]
		public void Job22_CodesOnCanvas_DropOnACodeReplacesItDropOnHeaderDeletes()
		{
			Scene();
			CodesPanel();
			Click(GameObject.Find("right_bg"));
			DropCode(-2, 1);
			DropCode(2, 1);
			// (-1.95, 1.05) is about 0.07 from the code at (-2, 1), so the moved code lands on it.
			Move(2, 1, -1.95f, 1.05f);
			Host.Frame();
			// One code remains, and it sits at (-2, 1).
			Assert.Same(CodeAt(-2, 1), Codes().Single());
			// y 4.5 is the header bar.
			Move(-2, 1, 0, 4.5f);
			Host.Frame();
			Assert.Empty(Codes());
			// and the next stroke draws
			Mouse(-3, 0, true, 1f / 60f);
			Mouse(-2, 1, true, 1f / 60f);
			Mouse(-1, 0, true, 1f / 60f);
			Assert.NotNull(Ribbon());
		}

		// A challenge or playground board: codes are counted on the labels, the level shows its icon.
		static readonly string[] counts = { "JumpForwardRemaining", "JumpLeftRemaining", "JumpRightRemaining", "TurnLeftRemaining", "TurnRightRemaining", "StraightRemaining", "UTurnRemaining" };

		/// <summary>
		/// Each label sits under a box named count + "Box", so a hidden count shows as its box
		/// inactive.
		/// </summary>
		static void Challenge(BelrafenTouch t)
		{
			t.isChallengeMode = true;
			foreach (string count in counts)
				Set(t, count, Make(count, Make(count + "Box"), typeof(UILabel)));
			t.easyIcon = Make("Easy");
			t.intermediateIcon = Make("Intermediate");
			t.previousButton = Make("Previous", null, typeof(UIButton));
			t.nextButton = Make("Next", null, typeof(UIButton));
		}

		// The level button in the header's menu, pressed before the level's panel opens.
		static void ChooseLevel(string button)
		{
			// The button's name picks the level: challenge_12 gives challenge 12, and
			// playgrounds_2 gives playground 2.
			Header header = Make("Header", null, typeof(Header)).GetComponent<Header>();
			Set(header, "panelArr", new GameObject[0]);
			// A frame for the header's Start.
			Host.Frame();
			header.ButtonClicked(Make(button));
		}

		[Fact]
		public void Job23_Challenges_CodeCountsLevelsAndSolution()
		{
			// Levels 1 to 24, each allowing one left and one right turn and no other code.
			for (int n = 1; n <= 24; n++)
			{
				GameObject level = new GameObject("Level" + n);
				Host.AddResource("challenge/" + n, level);
				level.AddComponent<AllowedCodes>().TurnLeft = 1;
				level.GetComponent<AllowedCodes>().TurnRight = 1;
				Host.AddResource("challenge/Solutions/" + n, new GameObject("Solution" + n));
			}
			ChooseLevel("challenge_12");
			Scene(Challenge);
			Click(Button("left", ChoicePanel(), "ChoiceClicked"));
			GameObject turnLeft = (GameObject)Get(touch, "TurnLeftRemaining");
			Assert.Equal("1", turnLeft.GetComponent<UILabel>().text);
			Assert.True(turnLeft.transform.parent.gameObject.activeSelf);
			// Straight is 0 on every level, so its box is inactive and Find misses it.
			Assert.Null(GameObject.Find("StraightRemainingBox"));
			Assert.True(touch.easyIcon.activeSelf);
			Assert.False(touch.intermediateIcon.activeSelf);

			// a code is placed (flash on challenges) while its count lasts, and given back when deleted
			DropCode(-2, 1);
			Assert.NotNull(Codes().Single().GetComponent<UpdateColor>());
			// The one left turn is used up, so its box hides.
			Assert.False(turnLeft.transform.parent.gameObject.activeSelf);
			// A second left turn finds no count left and is not placed.
			DropCode(2, 1);
			Host.Frame();
			Assert.Single(Codes());
			Move(-2, 1, 0, 4.5f);
			Host.Frame();
			Assert.Empty(Codes());
			Assert.Equal("1", turnLeft.GetComponent<UILabel>().text);
			Assert.True(turnLeft.transform.parent.gameObject.activeSelf);
			// a code dropped onto another replaces it and gives its count back
			DropCode(-2, 1);
			Click(Button("right", GameObject.Find("ChoicePanel"), "ChoiceClicked"));
			// Dropped about 0.07 from the left turn at (-2, 1), so the right turn replaces it.
			DropCode(-1.95f, 1.05f);
			Host.Frame();
			Assert.Equal("right", Codes().Single().GetComponent<CodeName>().code_name);
			Assert.True(turnLeft.transform.parent.gameObject.activeSelf);

			// The solution is a child of the board and starts hidden.
			Transform solution = board.transform.Find("Solution12(Clone)");
			Assert.False(solution.gameObject.activeSelf);
			board.SendMessage("ShowSolution", board);
			Assert.True(solution.gameObject.activeSelf);
			board.SendMessage("HideSolution", board);
			Assert.False(solution.gameObject.activeSelf);

			// levels 1 to 24, easy under 13
			board.SendMessage("NextChallenge", board);
			Host.Frame();
			Assert.Equal(13, BelrafenTouch.challengeNum);
			Assert.NotNull(board.transform.Find("Level13(Clone)"));
			Assert.Null(board.transform.Find("Level12(Clone)"));
			Assert.False(touch.easyIcon.activeSelf);
			Assert.True(touch.intermediateIcon.activeSelf);
			// Twelve more steps from 13 would reach 25, but the level stops at 24 and Next is
			// disabled.
			for (int i = 0; i < 12; i++)
			{
				board.SendMessage("NextChallenge", board);
				Host.Frame();
			}
			Assert.Equal(24, BelrafenTouch.challengeNum);
			Assert.False(touch.nextButton.GetComponent<UIButton>().isEnabled);
			// Twenty-four steps back from 24 would reach 0, but the level stops at 1.
			for (int i = 0; i < 24; i++)
			{
				board.SendMessage("PreviousChallenge", board);
				Host.Frame();
			}
			Assert.Equal(1, BelrafenTouch.challengeNum);
			Assert.False(touch.previousButton.GetComponent<UIButton>().isEnabled);
			Assert.True(touch.nextButton.GetComponent<UIButton>().isEnabled);
			Assert.True(touch.easyIcon.activeSelf);
			// The level number is static, so it is reset for the next test.
			BelrafenTouch.challengeNum = 0;
		}

		static void Until(System.Func<bool> done)
		{
			// Up to 1000 frames with a 2 ms sleep each, which is at least 2 s of real time.
			for (int i = 0; i < 1000 && !done(); i++)
			{
				System.Threading.Thread.Sleep(2);
				Host.Frame();
			}
			Assert.True(done());
		}

		static Color32[] Pixels(RenderTexture texture)
		{
			// ReadPixels reads from the active render texture. The active texture is reset
			// afterwards.
			RenderTexture.active = texture;
			Texture2D copy = new Texture2D(texture.width, texture.height);
			copy.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
			RenderTexture.active = null;
			return copy.GetPixels32();
		}

		void Save(string name)
		{
			Click(GameObject.Find("SaveButton"));
			Transform dialog = GameObject.Find("SaveLoadDialog").transform;
			dialog.Find("Name").GetComponent<UIInput>().value = name;
			Click(dialog.Find("Save").gameObject);
			// The dialog closes at the click, and the save then runs until the popup goes.
			Assert.False(SaveLoadDialogMgr.IsBusy);
			Until(() => !PopupMgr.PopupIsShowing);
		}

		// Clicks a button of the given row of the load dialog and waits for the work to end.
		static void LoadDialog(string row, string button)
		{
			Click(GameObject.Find("LoadButton"));
			Click(GameObject.Find("SaveLoadDialog").transform.Find(row + "/" + button).gameObject);
			Until(() => !PopupMgr.PopupIsShowing);
			Host.Frame();
		}

		[Fact]
		public void Job24_SavedDrawings_SaveListLoadAndDeleteThroughTheDialog()
		{
			Scene();
			Button("SaveButton", board, "OpenSaveDialog");
			Button("LoadButton", board, "OpenLoadDialog");
			// A flash code turned 30 degrees and a static code, each with its name, to be saved.
			ChoicePanelController.CreateChoice(new Vector3(-2, 1, 0), Quaternion.Euler(0, 0, 30), "left", true).AddComponent<CodeName>().code_name = "left";
			ChoicePanelController.CreateChoice(new Vector3(2, 2, 0), Quaternion.identity, "left", false).AddComponent<CodeName>().code_name = "left";
			// the canvas holds what the line camera drew: green on the left, red on the right
			RenderTexture levelTex = (RenderTexture)Get(touch, "levelTex");
			Texture2D drawn = new Texture2D(64, 48);
			// i % 64 is the column: columns 0..15 are green and 16..63 are red.
			drawn.SetPixels32(Enumerable.Range(0, 64 * 48).Select(i => i % 64 < 16 ? new Color32(0, 255, 0, 255) : new Color32(255, 0, 0, 255)).ToArray());
			Graphics.Blit(drawn, levelTex);

			Save("zeta");
			// FileInfo keeps whole seconds. Waiting for the next second gives the second save a
			// later time, so it lists first.
			long second = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			while (System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() == second)
				System.Threading.Thread.Sleep(20);
			Save("alpha");
			string root = Path.Combine(dataDir, "ozodraw");
			// Saves go to ozodraw as .game files, and their pictures to ozodraw/previews.
			Assert.Equal(2, Directory.GetFiles(root, "*.game").Length);
			string[] previews = Directory.GetFiles(Path.Combine(root, "previews"));
			Assert.Equal(2, previews.Length);
			Texture2D preview = new Texture2D(2, 2);
			preview.LoadImage(File.ReadAllBytes(previews[0]));
			Assert.Equal(64, preview.width);
			Assert.Equal(64, preview.height);
			// the middle square, shrunk: the green strip x < 16 of 8..56 is x < 11 of 64
			Assert.Equal(new Color32(0, 255, 0, 255), preview.GetPixels32()[64 * 32 + 2]);
			// Column 12 is past 10.7 (8 columns times 64/48), so it is red.
			Assert.Equal(new Color32(255, 0, 0, 255), preview.GetPixels32()[64 * 32 + 12]);

			// cleared, then loaded back: the list newest first with previews, the codes and the picture back
			Click(GameObject.Find("Clear"));
			Click(GameObject.Find("Yes"));
			Host.Frame();
			Assert.Empty(Codes());
			// The cleared canvas is fully transparent.
			Assert.All(Pixels(levelTex), p => Assert.Equal(0, p.a));
			Click(GameObject.Find("LoadButton"));
			Transform dialog = GameObject.Find("SaveLoadDialog").transform;
			// Newest first: alpha was saved a second later than zeta.
			Assert.Equal("alpha", dialog.Find("File0/Name").GetComponent<UILabel>().text);
			Assert.Equal("zeta", dialog.Find("File1/Name").GetComponent<UILabel>().text);
			Assert.Equal(64, dialog.Find("File1/Preview").GetComponent<UITexture>().mainTexture.width);
			Click(dialog.Find("Cancel").gameObject);
			Assert.False(SaveLoadDialogMgr.IsBusy);
			LoadDialog("File1", "Load");
			GameObject flash = CodeAt(-2, 1);
			Assert.Equal("left", flash.GetComponent<CodeName>().code_name);
			Assert.NotNull(flash.GetComponent<UpdateColor>());
			// The 30-degree turn comes back to 3 places.
			Assert.Equal(30f, flash.transform.eulerAngles.z, 3);
			Assert.Null(CodeAt(2, 2).GetComponent<UpdateColor>());
			Assert.Equal(drawn.GetPixels32(), Pixels(levelTex));

			// a delete removes the save and its preview, and lists the rest
			LoadDialog("File1", "Delete");
			// Save files end in "-name.game" and previews in "-name.png".
			Assert.EndsWith("-alpha.game", Directory.GetFiles(root, "*.game").Single());
			Assert.EndsWith("-alpha.png", Directory.GetFiles(Path.Combine(root, "previews")).Single());
			Transform list = GameObject.Find("SaveLoadDialog").transform;
			Assert.Equal("alpha", list.Find("File0/Name").GetComponent<UILabel>().text);
			Assert.Null(list.Find("File1"));

			// a background of another size is fitted to the canvas
			Texture2D big = new Texture2D(128, 96);
			big.SetPixels32(Enumerable.Repeat(new Color32(0, 0, 255, 255), 128 * 96).ToArray());
			// alpha's background under photos is replaced by a blue 128x96 picture, twice the
			// 64x48 canvas each way.
			File.WriteAllBytes(Directory.GetFiles(Path.Combine(dataDir, "photos"), "*-alpha.png").Single(), big.EncodeToPNG());
			LoadDialog("File0", "Load");
			Assert.All(Pixels(levelTex), p => Assert.Equal(new Color32(0, 0, 255, 255), p));

			// a save that can't be written (a name too long for a file) ends, and leaves no file
			Save(new string('n', 300));
			// Only alpha's file remains.
			Assert.Single(Directory.GetFiles(root, "*.game"));
		}

		[Fact]
		public void Job23_Playgrounds_LevelCountsAndASavedPlaygroundLoadsBack()
		{
			GameObject level = new GameObject("Playground2");
			Host.AddResource("playground/2", level);
			level.AddComponent<AllowedCodes>().Straight = 2;
			ChooseLevel("playgrounds_2");
			// The challenge wiring serves playgrounds too, with the same count labels.
			Scene(Challenge);
			Button("SaveButton", board, "OpenSaveDialog");
			Button("LoadButton", board, "OpenLoadDialog");
			Assert.NotNull(board.transform.Find("Playground2(Clone)"));
			Assert.Equal("2", ((GameObject)Get(touch, "StraightRemaining")).GetComponent<UILabel>().text);
			Assert.Null(GameObject.Find("TurnLeftRemainingBox"));

			Save("park");
			// Zeroed so that the load must bring 2 back from the save.
			BelrafenTouch.playgroundNum = 0;
			LoadDialog("File0", "Load");
			Assert.Equal(2, BelrafenTouch.playgroundNum);
			Assert.Equal(2, ((AllowedCodes)Get(touch, "codes_remaining")).Straight);
			// The playground number is static, so it is reset for the next test.
			BelrafenTouch.playgroundNum = 0;
		}
	}
}
