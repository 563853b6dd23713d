/*
 * Checks the app's UI navigation by building each scene's objects by hand, wiring private fields
 * with Set, stepping frames through Host and then asserting on active flags, sprites, colours and
 * PlayerPrefs. The first test covers a header that switches panels and loads scenes. It calls
 * BuildHeader once for the starting scene and again from a SceneLoaded handler, so the loaded
 * DrawHome scene gets its own header and panels. The other two tests cover FAQ paging, search and
 * cell expansion, and a rotating carousel menu whose choice is saved to, restored from and cleared
 * from PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tordatia.Tests
{
	public class NavigationTests : EngineTest
	{
		/// <summary>
		/// The scene name given to EngineTest; the first test expects Back, clicked from this
		/// scene, to load DrawHome.
		/// </summary>
		public NavigationTests() : base("DrawFreeStyle") {}

		// A scene's header and panels (the first one in front); each button sends ButtonClicked to the header.
		static Draw.Header BuildHeader(out Dictionary<string, GameObject> objs, params string[] panelNames)
		{
			// Panels are keyed "panel " + name and buttons by their bare name, so DrawHome's
			// "Setting" panel and the header's "Setting" button do not overwrite each other in one
			// dictionary.
			objs = new Dictionary<string, GameObject>();
			GameObject root = Make("UI Root");
			Draw.Header header = Make("Header", root, typeof(Draw.Header)).GetComponent<Draw.Header>();
			foreach (string name in panelNames)
			{
				GameObject panel = Make(name, root, typeof(UIPanel), typeof(Luck.AnimationController));
				// Only panelNames[0] gets depth 2 and starts active; every other panel starts
				// hidden at depth 0, so the first name is the panel in front.
				panel.GetComponent<UIPanel>().depth = (name == panelNames[0]) ? 2 : 0;
				panel.SetActive(name == panelNames[0]);
				objs["panel " + name] = panel;
			}
			// Every button gets a UIButtonMessage aimed at the header with ButtonClicked, so each
			// click goes through that one header method, which tells the buttons apart by object.
			foreach (string name in new[] { "Setting", "Home", "Back", "GetTordatia", "MarketingContent", "GetBelrafenGroove" })
			{
				GameObject button = Make(name, header.gameObject, typeof(UIButtonMessage));
				button.GetComponent<UIButtonMessage>().target = header.gameObject;
				button.GetComponent<UIButtonMessage>().functionName = "ButtonClicked";
				objs[name] = button;
			}
			// The title's UITexture is what the Setting test later reads: it should hold the
			// "TSetting" texture while Setting is shown and null after Back.
			objs["title"] = Make("Title", header.gameObject, typeof(UITexture));
			// An out parameter cannot be captured by a lambda in C#, so the Select below reads
			// this local copy instead of objs.
			Dictionary<string, GameObject> made = objs;
			// panelArr keeps the order of panelNames, so index 0 is the front panel.
			Set(header, "panelArr", panelNames.Select(n => made["panel " + n]).ToArray());
			Set(header, "TitleLabel", objs["title"]);
			// These header fields are public and are assigned directly; panelArr and TitleLabel go
			// through Set.
			header.SettingButton = objs["Setting"];
			header.HomeButton = objs["Home"];
			header.BackButton = objs["Back"];
			return header;
		}

		[Fact]
		public void Job6_PanelNavigation_BackLoadsDrawHomeWhereSkipPressesStart_HeaderButtonsSwitchPanels()
		{
			Dictionary<string, GameObject> freeStyle;
			BuildHeader(out freeStyle, "FreeStyle");
			Dictionary<string, GameObject> drawHome = null;
			// DrawHome's objects can only be built once that scene has loaded, so they are made in
			// the SceneLoaded handler and drawHome stays null until then; only the "www" panel
			// gets a webview.
			Host.SceneLoaded += scene => { if (scene == "DrawHome") { BuildHeader(out drawHome, "MainMenu", "ModeMenu", "Setting", "www"); drawHome["panel www"].AddComponent<webview>(); } };
			Texture2D settingTitle = new Texture2D(4, 4);
			// The resource is registered before the first frame; the Assert.Same check later
			// expects exactly this Texture2D instance as the Setting title.
			Host.AddResource("TSetting", settingTitle);
			Host.Frame();

			// Back from a drawing game: DrawHome loads and its HeaderSkip presses "Start" (the mode menu)
			Click(freeStyle["Back"]);
			Host.Frames(30);
			Assert.Equal("DrawHome", SceneManager.GetActiveScene().name);
			Assert.True(drawHome["panel ModeMenu"].activeSelf);
			Assert.False(drawHome["panel MainMenu"].activeSelf);
			// After it has pressed Start, no HeaderSkip is expected to remain in the scene.
			Assert.Null(Object.FindObjectOfType<Draw.HeaderSkip>());

			// Setting fades in over the mode menu, with its title; the Setting button hides
			Click(drawHome["Setting"]);
			// Five frames land mid-fade, with alpha strictly between 0 and 1 and the mode menu
			// still active; twenty more finish it, so the switch takes between 5 and 25 frames.
			Host.Frames(5);
			float alpha = drawHome["panel Setting"].GetComponent<UIPanel>().alpha;
			Assert.True(alpha > 0f && alpha < 1f);
			Assert.True(drawHome["panel ModeMenu"].activeSelf);
			Host.Frames(20);
			Assert.True(drawHome["panel Setting"].activeSelf);
			Assert.False(drawHome["panel ModeMenu"].activeSelf);
			Assert.Equal(1f, drawHome["panel Setting"].GetComponent<UIPanel>().alpha);
			Assert.Same(settingTitle, drawHome["title"].GetComponent<UITexture>().mainTexture);
			Assert.False(drawHome["Setting"].activeSelf);

			// Back: the mode menu again, no title, the Setting button back
			Click(drawHome["Back"]);
			Host.Frames(30);
			Assert.True(drawHome["panel ModeMenu"].activeSelf);
			Assert.False(drawHome["panel Setting"].activeSelf);
			Assert.Null(drawHome["title"].GetComponent<UITexture>().mainTexture);
			Assert.True(drawHome["Setting"].activeSelf);

			// the web buttons show the "www" panel and open their page
			string[,] pages = {
				{ "MarketingContent", "https://www.youtube.com/user/examplechannel" },
				{ "GetTordatia", "https://www.shop.example/order" },
				{ "GetBelrafenGroove", "https://play.google.com/store/apps/details?id=com.example.groove&hl=en" } };
			for (int i = 0; i < pages.GetLength(0); i++)
			{
				Click(drawHome[pages[i, 0]]);
				Host.Frames(30);
				Assert.Equal(pages[i, 1], Host.OpenedURL);
				Assert.True(drawHome["panel www"].activeSelf);
				Assert.False(drawHome["panel ModeMenu"].activeSelf);
				Click(drawHome["Back"]);
				Host.Frames(30);
				Assert.True(drawHome["panel ModeMenu"].activeSelf);
				Assert.False(drawHome["panel www"].activeSelf);
			}

			// Back to the main menu, then Home loads "Home"
			Click(drawHome["Back"]);
			Host.Frames(30);
			Assert.True(drawHome["panel MainMenu"].activeSelf);
			Assert.False(drawHome["panel ModeMenu"].activeSelf);
			Click(drawHome["Home"]);
			Host.Frame();
			Assert.Equal("Home", SceneManager.GetActiveScene().name);
		}

		// The numbers on the shown FAQ cells, in order.
		static string[] FaqNumbers(GameObject cellsParent)
		{
			// Reads the "left" label of each child in sibling order; a child without a "left"
			// child would fail with a null reference.
			List<string> numbers = new List<string>();
			for (int i = 0; i < cellsParent.transform.childCount; i++)
				numbers.Add(cellsParent.transform.GetChild(i).Find("left").GetComponent<UILabel>().text);
			return numbers.ToArray();
		}

		[Fact]
		public void Job10_Faq_PagesOfThree_SearchIgnoresCase_ExpandHighlights()
		{
			// The prefab holds the child paths the checks below look up: "text", "left" and
			// "right/expand".
			GameObject prefab = new GameObject("FAQCell");
			Host.AddResource("FAQCell", prefab);
			prefab.AddComponent<UIDragCamera>();
			Make("text", prefab, typeof(UILabel));
			Make("left", prefab, typeof(UILabel));
			GameObject expand = Make("expand", Make("right", prefab), typeof(UIButtonMessage), typeof(UIButton), typeof(UISprite));
			// Faq is expected to copy these two sprites into normalSprite to show an open or
			// closed cell.
			expand.GetComponent<UIButton>().pressedSprite = "open";
			expand.GetComponent<UIButton>().disabledSprite = "closed";
			GameObject cells = Make("cellsParent");
			UIInput input = Make("InputField", null, typeof(UIInput)).GetComponent<UIInput>();
			GameObject faq = Make("Faq", null, typeof(Faq));
			Host.Frame();

			// Questions come three to a page, numbered from 1.
			Assert.Equal(new[] { "1", "2", "3" }, FaqNumbers(cells));
			Assert.StartsWith("Q: How can I take Tordatia out of the box?", cells.transform.GetChild(0).Find("text").GetComponent<UILabel>().text);

			// paging stays within the 20 questions
			faq.SendMessage("MoreFaq", faq);
			Host.Frame();
			Assert.Equal(new[] { "4", "5", "6" }, FaqNumbers(cells));
			// From the second page, nine more MoreFaq calls would reach the eleventh page if
			// nothing stopped them, but 20 questions at three per page make seven pages, so the
			// list stops on the last one, 19 and 20.
			for (int i = 0; i < 9; i++)
				faq.SendMessage("MoreFaq", faq);
			Host.Frame();
			Assert.Equal(new[] { "19", "20" }, FaqNumbers(cells));
			// Six LessFaq calls would already lead back to the first page; the other three must
			// leave it there.
			for (int i = 0; i < 9; i++)
				faq.SendMessage("LessFaq", faq);
			Host.Frame();
			Assert.Equal(new[] { "1", "2", "3" }, FaqNumbers(cells));

			// search ignores case; an empty query shows all again
			input.value = "WATERPROOF";
			faq.SendMessage("Search", faq);
			Host.Frame();
			Assert.Equal(new[] { "1" }, FaqNumbers(cells));
			Assert.StartsWith("Q: Is Tordatia waterproof?", cells.transform.GetChild(0).Find("text").GetComponent<UILabel>().text);
			input.value = "";
			faq.SendMessage("Search", faq);
			Host.Frame();
			Assert.Equal(new[] { "1", "2", "3" }, FaqNumbers(cells));

			// a cell's expand button, as Faq wires it, highlights that cell alone
			Transform first = cells.transform.GetChild(0), second = cells.transform.GetChild(1);
			// The second cell is expanded first and the first cell after it; only the last one
			// clicked should stay open and green, and the other should go back to closed and
			// black.
			Click(second.Find("right/expand").gameObject);
			Click(first.Find("right/expand").gameObject);
			Assert.Equal("open", first.Find("right/expand").GetComponent<UIButton>().normalSprite);
			Assert.Equal(new Color(0, 1, 0, 1), first.Find("left").GetComponent<UILabel>().color);
			Assert.Equal("closed", second.Find("right/expand").GetComponent<UIButton>().normalSprite);
			Assert.Equal(new Color(0, 0, 0, 1), second.Find("left").GetComponent<UILabel>().color);
		}

		[Fact]
		public void Job17_RotatingMenus_SwipeSnapsToChoice_ButtonsTurn_ChoiceSavedRestoredCleared()
		{
			// With four choices each one is a 90° step, so saved choice 2 should come back as
			// 180°.
			PlayerPrefs.SetInt("HomeMenuChoice", 2);
			GameObject sound = Make("Sound", null, typeof(SoundSettingsController));
			Set(sound.GetComponent<SoundSettingsController>(), "soundSources", new List<AudioSource>());
			Set(sound.GetComponent<SoundSettingsController>(), "musicSources", new List<AudioSource> { Make("Music", null, typeof(AudioSource)).GetComponent<AudioSource>() });
			GameObject camera = Make("Camera", null, typeof(Camera));
			camera.transform.position = new Vector3(0, 0, -10);
			Make("SwipeArea", null, typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(20, 20, 1);
			GameObject menu = Make("HomeMenu");
			TweenRotation carousel = Make("Carousel", menu, typeof(TweenRotation)).GetComponent<TweenRotation>();
			carousel.duration = 0.2f;
			RotateCollider rotate = menu.AddComponent<RotateCollider>();
			Set(rotate, "numberChoices", 4);
			Set(rotate, "rot", carousel);
			Set(rotate, "altCamera", camera.GetComponent<Camera>());
			Set(rotate, "chosenOptionSettingsKey", "HomeMenuChoice");
			Set(rotate, "audioClip", new AudioClip { name = "click" });
			// The about menu starts inactive, so the arrows should turn the home menu only.
			GameObject about = Make("AboutMenu", null, typeof(RotateCollider));
			about.SetActive(false);
			GameObject arrows = Make("Arrows", null, typeof(ScrolBtnsController));
			Set(arrows.GetComponent<ScrolBtnsController>(), "aboutScroll", about.GetComponent<RotateCollider>());
			Set(arrows.GetComponent<ScrolBtnsController>(), "homescroll", rotate);

			// the saved choice (2 of 4) is restored
			Host.Frames(20);
			// The last argument is precision: the angle must match to two decimal places.
			Assert.Equal(180f, carousel.transform.eulerAngles.y, 2);

			// a swipe of most of a choice's turn snaps to the next choice, with the click sound
			AudioSource click = (AudioSource)Get(rotate, "audio_source");
			Assert.False(click.isPlaying);
			// The mouse is held down while it moves right over three frames; while held, the
			// carousel should stand at 267.5°, 2.5° short of the next 90° step.
			foreach (float x in new[] { 100f, 450f, 800f })
			{
				Host.SetMouse(new Vector3(x, 384, 0), true);
				Host.Frame();
			}
			Assert.Equal(180f + 87.5f, carousel.transform.eulerAngles.y, 2);
			Assert.True(click.isPlaying);
			// Releasing the mouse should settle the carousel on 270°, which is choice 3.
			Host.SetMouse(new Vector3(800, 384, 0), false);
			Host.Frames(20);
			Assert.Equal(270f, carousel.transform.eulerAngles.y, 2);

			// the arrows turn the shown menu; a button saves the choice; Home clears it
			arrows.SendMessage("moveLeft");
			Host.Frames(20);
			arrows.SendMessage("moveLeft");
			Host.Frames(20);
			Assert.Equal(90f, carousel.transform.eulerAngles.y, 2);
			GameObject play = Make("Play", null, typeof(UIButton));
			// The click calls SaveCurrentChoice by name; 90° is one step, so choice 1 is stored.
			play.GetComponent<UIButton>().onClick.Add(new EventDelegate(rotate, "SaveCurrentChoice"));
			Click(play);
			Assert.Equal(1, PlayerPrefs.GetInt("HomeMenuChoice"));
			// Clearing removes the key outright instead of storing a value.
			rotate.ClearCurrentChoice();
			Assert.False(PlayerPrefs.HasKey("HomeMenuChoice"));
		}
	}
}
