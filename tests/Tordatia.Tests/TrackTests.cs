using System.Linq;
using Draw;
using UnityEngine;
using Xunit;

namespace Tordatia.Tests
{
	public class TrackTests : EngineTest
	{
		public TrackTests() : base("DrawTrack") {}

		static GameObject Button(string name, GameObject parent, GameObject target, string function)
		{
			GameObject button = Make(name, parent, typeof(UIButtonMessage));
			button.GetComponent<UIButtonMessage>().target = target;
			button.GetComponent<UIButtonMessage>().functionName = function;
			return button;
		}

		// a double click as NGUI sends it: two clicks 0.2 s apart, the second with OnDoubleClick; then the wait ends
		static void DoubleClick(GameObject go)
		{
			Click(go);
			Host.Frames(12);
			Click(go);
			go.SendMessage("OnDoubleClick");
			// Lets the double-click wait run out before the next step.
			Host.Frames(30);
		}

		static string Warning()
		{
			GameObject description = GameObject.Find("Description");
			// Null when no warning panel is open.
			return description == null ? null : description.GetComponent<UILabel>().text;
		}

		[Fact]
		public void Job25_HelpPopup_ShowsTextOrPictureUntilDontShowAgain()
		{
			GameObject picture = Make("HelpPicture");
			picture.SetActive(false);
			Help help = Make("Help", null, typeof(Help)).GetComponent<Help>();
			Set(help, "helpTitle", "Challenge");
			Set(help, "helpText", "Place the codes");
			Set(help, "helpPlayerPrefsKey", "help-challenge");
			Set(help, "helpAltPicture", picture);
			GameObject level = Make("Level");

			// a level opens (its Start): the text shows; OK keeps it on
			help.HelpDialogIfOn(level);
			Assert.True(PopupMgr.PopupIsShowing);
			Assert.Equal("Place the codes", GameObject.Find("Text").GetComponent<UILabel>().text);
			Click(GameObject.Find("OK"));
			Host.Frame();
			Assert.False(PopupMgr.PopupIsShowing);

			// without a text the picture shows; "don't show again" stores 0 and the next opening shows nothing
			Set(help, "helpText", "");
			help.HelpDialogIfOn(level);
			Assert.True(picture.activeSelf);
			Assert.Null(GameObject.Find("Text"));
			Click(GameObject.Find("DontShowAgain"));
			Host.Frame();
			Assert.False(picture.activeSelf);
			Assert.Equal(0, PlayerPrefs.GetInt("help-challenge"));
			help.HelpDialogIfOn(level);
			Assert.False(PopupMgr.PopupIsShowing);
		}

		[Fact]
		public void Job26_TrackBuilder_PlacesSegmentsFromTheStart()
		{
			// SegmentList is static and outlives a single test.
			DrawSelection.SegmentList.Clear();
			Make("UI Root");
			Make("UIPanel");
			Make("Line");
			GameObject camera = Make("Camera", null, typeof(Camera));
			camera.transform.position = new Vector3(0, 0, -10);
			// orthographicSize is half the view height in world units. With the screen the mouse
			// coordinates assume (centre 512, 384), one pixel is one unit, so the 40-pixel drag
			// below moves the start 40.
			camera.GetComponent<Camera>().orthographicSize = 384;
			GameObject panel = Make("SegmentPanel");
			GameObject start = Make("Starting_0", panel, typeof(UITexture), typeof(SegmentAction), typeof(BoxCollider));
			start.tag = "ObjectCollider";
			// The start is 80 wide and segments are 200 wide, which sets the placed positions
			// asserted below.
			Set(start.GetComponent<UITexture>(), "mWidth", 80);
			start.GetComponent<BoxCollider>().size = new Vector3(80, 40, 1);

			GameObject segment = new GameObject("Straight");
			Host.AddResource("Segments/Straight", segment);
			Set(segment.AddComponent<UITexture>(), "mWidth", 200);
			GameObject warning = new GameObject("WarningPanel");
			Host.AddResource("Segments/WarningPanel", warning);
			warning.AddComponent<WarningPanel>();
			Make("Description", warning, typeof(UILabel));
			Button("Ok", warning, warning, "DestoryIt");

			GameObject track = Make("Track", null, typeof(DrawSelection), typeof(SegmentButtons), typeof(SegmentColor), typeof(SegmentTouch));
			track.GetComponent<DrawSelection>().StartingSegment = start;
			track.GetComponent<DrawSelection>().PreviousSegment = start;
			track.GetComponent<SegmentTouch>().cam = camera.GetComponent<Camera>();
			GameObject straight = Button("Straight", track, track, "SelectionClicked");
			Make("Highlited", straight, typeof(UISprite)).GetComponent<UISprite>().color = new Color(1, 1, 1, 0);
			GameObject place = Button("Place", track, track, "PlaceClicked");
			GameObject[] colours = { Button("Black", track, track, "ColorClicked"), Button("Blue", track, track, "ColorClicked") };
			foreach (GameObject colour in colours)
			{
				// The selected colour shows pressedSprite as normalSprite, and the others show
				// disabledSprite.
				colour.AddComponent<UIButton>().pressedSprite = "pressed";
				colour.GetComponent<UIButton>().disabledSprite = "off";
			}
			GameObject[] edit = { Button("Undo", track, track, "ButtonClicked"), Button("Redo", track, track, "ButtonClicked"), Button("Clear", track, track, "ButtonClicked") };
			Host.Frame();
			Assert.Equal("pressed", colours[0].GetComponent<UIButton>().normalSprite);

			// Place with no segment chosen warns; the warning's Ok closes it
			Click(place);
			Assert.Equal("Please select a segment first", Warning());
			Click(GameObject.Find("Ok"));
			Host.Frame();
			Assert.Null(Warning());

			// the start is dragged while it stands alone
			foreach (float x in new[] { 0f, 20f, 40f })
			{
				Host.SetMouse(new Vector3(512 + x, 384, 0), true);
				Host.Frame();
			}
			Host.SetMouse(new Vector3(552, 384, 0), false);
			Host.Frame();
			Assert.Equal(40f, start.transform.position.x, 1);

			// blue segments end to end to the right until one no longer fits
			Click(colours[1]);
			Assert.Equal("off", colours[0].GetComponent<UIButton>().normalSprite);
			Click(straight);
			Assert.Equal(255f, straight.transform.Find("Highlited").GetComponent<UISprite>().color.a);
			for (int i = 0; i < 4; i++)
				Click(place);
			Assert.Equal("This segment doesn't fit anymore", Warning());
			Assert.Equal(new[] { "right_180", "right_380", "right_580" }, DrawSelection.SegmentList.Select(s => s.name));
			// With the start centred at 40, the first segment lands at 40 + 40 + 100 = 180, and
			// each next one 200 further.
			Assert.Equal(new[] { 180f, 380f, 580f }, DrawSelection.SegmentList.Select(s => s.transform.localPosition.x));
			Assert.Equal(new Color(0, 0, 255, 255), DrawSelection.SegmentList[0].GetComponent<UITexture>().color);

			// undo hides the last, redo shows it, clear removes them, hidden ones too, and puts the start back
			Click(edit[0]);
			Assert.False(DrawSelection.SegmentList[2].activeSelf);
			Assert.True(DrawSelection.SegmentList[1].activeSelf);
			Click(edit[1]);
			Assert.True(DrawSelection.SegmentList[2].activeSelf);
			Click(edit[0]);
			// Clear also removes the segment hidden by undo, leaving only the start under the
			// panel.
			Click(edit[2]);
			Host.Frame();
			Assert.Equal(1, panel.transform.childCount);
			Assert.Equal(Vector3.zero, start.transform.localPosition);

			// a click turns the start down, a double click turns it on to the left: the next segment goes left
			Click(start);
			Host.Frame(0.4f);
			Assert.Equal(90f, GameObject.Find("Line").transform.localEulerAngles.z, 1);
			DoubleClick(start);
			Assert.Equal(225f, start.transform.eulerAngles.z, 1);
			Assert.Equal(0f, GameObject.Find("Line").transform.localEulerAngles.z, 1);
			Click(place);
			GameObject left = DrawSelection.SegmentList.Single();
			// With the start back at 0, the left segment lands at -(40 + 100) = -140.
			Assert.Equal("left_-140", left.name);
			Assert.Equal(new Vector3(-140, 0, 0), left.transform.localPosition);
			Assert.Equal(180f, left.transform.localEulerAngles.z, 1);

			// cleared, three double clicks turn the start on to up (180, 135, 90)
			Click(edit[2]);
			Host.Frame();
			for (int i = 0; i < 3; i++)
				DoubleClick(start);
			Assert.Equal(90f, GameObject.Find("Line").transform.localEulerAngles.z, 1);

			// Back leaves the scene; on return the track holds none of the destroyed segments
			Click(place);
			Click(Button("Back", track, track, "ButtonClicked"));
			Host.Frame();
			Make("Track", null, typeof(DrawSelection));
			Host.Frame();
			Assert.Empty(DrawSelection.SegmentList);
		}

		[Fact]
		public void Job27_SceneFade_FadesTheAnimationThenHides()
		{
			GameObject fade = Make("SceneAnimation", null, typeof(SceneAnimation));
			UITexture texture = Make("Animation", fade, typeof(UITexture)).GetComponent<UITexture>();
			Host.Frame();
			// Alpha is 0.2 after the first frame, 0.1 twenty frames later, and near 0 with the
			// object hidden twenty-five frames after that.
			Assert.Equal(0.2f, texture.alpha, 3);
			Host.Frames(20);
			Assert.Equal(0.1f, texture.alpha, 3);
			Assert.True(fade.activeSelf);
			Host.Frames(25);
			Assert.False(fade.activeSelf);
			Assert.True(texture.alpha < 0.01f);
		}
	}
}
