using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Jalvavel;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tordatia.Tests
{
	// Log categories for job 13: their levels come from config's elog node by full type name.
	public class LogAtInfo { }
	/// <summary>
	/// The config names this type with the level 'off'.
	/// </summary>
	public class LogOff { }
	/// <summary>
	/// The config has no entry for this type, so it gets the default level, which lets Error
	/// through but not Warning.
	/// </summary>
	public class LogUnset { }

	public class ShellTests : EngineTest
	{
		/// <summary>
		/// Every test here starts from the Home scene unless it calls Host.Reset.
		/// </summary>
		public ShellTests() : base("Home")
		{
			Config.MarkDirty();
		}

		// Adds T to an inactive object, sets its fields (name, value pairs), then activates it so that Awake sees them.
		static T Build<T>(string name, params object[] fields) where T : Component
		{
			// fields must alternate between a string field name and a value; an odd count fails on
			// fields[i + 1] with an index error.
			GameObject go = Make(name);
			go.SetActive(false);
			T comp = go.AddComponent<T>();
			for (int i = 0; i < fields.Length; i += 2)
				Set(comp, (string)fields[i], fields[i + 1]);
			go.SetActive(true);
			return comp;
		}

		static string Log(Action run)
		{
			// Console.Out is restored in finally, so an exception from run still puts the old
			// writer back before it propagates, and no captured text is returned.
			TextWriter old = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try
			{
				run();
			}
			finally
			{
				Console.SetOut(old);
			}
			return log.ToString();
		}

		// The scene's sound object, with four music sources under it: path, home, luck, draw.
		static SoundSettingsController MakeSound()
		{
			// The object is inactive while its music sources and indices are set. Music source 1
			// is the home scene's music, 2 the luck scene's and 3 the draw scene's; the music test
			// checks which of them plays in each scene.
			GameObject go = Make("Sound");
			go.SetActive(false);
			List<AudioSource> music = Enumerable.Range(0, 4).Select(i => Make("music" + i, go, typeof(AudioSource)).GetComponent<AudioSource>()).ToList();
			SoundSettingsController sound = go.AddComponent<SoundSettingsController>();
			Set(sound, "soundSources", new List<AudioSource>());
			Set(sound, "musicSources", music);
			Set(sound, "homeIndex", 1);
			Set(sound, "luckIndex", 2);
			Set(sound, "drawIndex", 3);
			go.SetActive(true);
			return sound;
		}

		static Notifications MakeNotifications()
		{
			GameObject panel = Make("NotificationPanel", null, typeof(UIPanel));
			UILabel label = Make("Text", panel, typeof(UILabel)).GetComponent<UILabel>();
			Notifications n = Build<Notifications>("Notifications", "panel", panel.GetComponent<UIPanel>(), "label", label);
			// The panel is made before Notifications so that Build can wire it, and only then
			// moved under the Notifications object, keeping its local transform.
			panel.transform.SetParent(n.transform, false);
			return n;
		}

		static void Boot()
		{
			Make("startup", null, typeof(startup));
			Host.Frames(10);
		}

		[Fact]
		public void Job1_Boot_StartsSingletonsPlaysMovieAndLoadsHome()
		{
			// Starts this test from the Boot scene instead of Home.
			Host.Reset("Boot");
			string log = Log(Boot);

			Assert.Equal("Home", SceneManager.GetActiveScene().name);
			// After boot the startup object is expected to be gone, the three singletons to exist,
			// the boot movie to be logged and no quit to be requested.
			Assert.Null(GameObject.Find("startup"));
			Assert.True(MonoSingleton<Home.Alerts>.HasInstance && BrightnessManager.HasInstance && Scanner.HasInstance);
			Assert.Contains("PlayFullScreenMovie Belrafen Video App.mp4", log);
			Assert.False(Host.QuitRequested);
		}

		[Fact]
		public void Job1_Boot_WithoutExpansionCheckFileQuitsOffAndroid()
		{
			string file = Path.Combine(Application.streamingAssetsPath, "expansion_pack_check.txt");
			// The check file is moved aside and moved back in finally, so it is back for later
			// tests even if Boot throws.
			File.Move(file, file + ".away");
			string log;
			try
			{
				log = Log(Boot);
			}
			finally
			{
				File.Move(file + ".away", file);
			}
			Assert.Contains("Error: Need to load expansion pack, but not running Android", log);
			Assert.True(Host.QuitRequested);
		}

		[Fact]
		public void Job2_HomeScreen_ButtonsShowPanelsAndHeaderSwapsSetting()
		{
			// A saved home choice that the first visit to Home is expected to delete.
			PlayerPrefs.SetInt("home-choice", 2);
			MakeSound();
			// Two sound controllers are made; only one should be left after a frame.
			MakeSound();
			GameObject home = Make("HomePanel"), tuneUp = Make("TuneUp"), getTordatia = Make("GetTordatia"), about = Make("About"), uiRoot = Make("UIRoot");
			uiRoot.SetActive(false);
			GameObject aboutButtons = Make("Buttons", about);
			aboutButtons.SetActive(false);
			about.SetActive(false);
			Set(about.AddComponent<AboutController>(), "buttonsRoot", aboutButtons);
			GameObject menu = Make("HomeMenu");
			menu.SetActive(false);
			Set(menu.AddComponent<RotateCollider>(), "chosenOptionSettingsKey", "home-choice");
			// firstTime is static and keeps its value between tests in the same process, so it is
			// reset by reflection.
			typeof(HomeController).GetField("firstTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);

			HomeController ctrl = Build<HomeController>("Home", "HomePanel", home, "TuneUpPanel", tuneUp, "GetTordatiaPanel", getTordatia,
				"AboutPanel", about, "UIRoot", uiRoot, "homeRotateMenu", menu);
			Host.Frame();

			Assert.True(Scanner.HasInstance);
			Assert.True(uiRoot.activeSelf);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<SoundSettingsController>());
			Assert.False(PlayerPrefs.HasKey("home-choice"));

			GameObject[] panels = { about, getTordatia, tuneUp };
			string[] buttons = { "AboutTordatia", "GetTordatia", "TordatiaTuneup" };
			for (int i = 0; i < buttons.Length; i++)
			{
				ctrl.ButtonClicked(Make(buttons[i]));
				// Each button should show only its own panel and hide both the home panel and the
				// UI root; the expected array lists about, get, tune-up, home and the UI root in
				// that order.
				Assert.Equal(new[] { i == 0, i == 1, i == 2, false, false }, panels.Concat(new[] { home, uiRoot }).Select(p => p.activeSelf));
			}
			Assert.True(aboutButtons.activeSelf);

			// LastClickedItem is static, so it is cleared to keep an earlier test's click from
			// carrying over.
			HomeHeader.LastClickedItem = string.Empty;
			HomeHeader header = Build<HomeHeader>("Header", "Home", ctrl.gameObject, "UIRoot", uiRoot);
			GameObject setting = new GameObject("Setting");
			Host.AddResource("Setting", setting);
			GameObject panelsRoot = Make("Panels");
			header.ButtonClicked(Make("Setting"));
			GameObject item = GameObject.FindGameObjectWithTag("HeaderItem");
			// The Setting item is expected to be instantiated under the object named "Panels" and
			// tagged "HeaderItem", while the home controller and the tune-up panel are hidden.
			Assert.Equal(panelsRoot.transform, item.transform.parent);
			Assert.False(ctrl.gameObject.activeSelf || tuneUp.activeSelf);

			header.ButtonClicked(Make("Back"));
			Host.Frame();
			Assert.Null(GameObject.FindGameObjectWithTag("HeaderItem"));
			Assert.True(ctrl.gameObject.activeSelf && uiRoot.activeSelf);

			// Setting followed by About is expected to remove the header and reload the Home
			// scene.
			header.ButtonClicked(Make("Setting"));
			header.ButtonClicked(Make("About"));
			Host.Frame();
			Assert.Null(GameObject.Find("Header"));
			Assert.Equal("Home", SceneManager.GetActiveScene().name);

			// in the reloaded Home, Setting opens again
			ctrl = Build<HomeController>("Home", "TuneUpPanel", Make("TuneUp"), "GetTordatiaPanel", Make("Get"), "AboutPanel", Make("About"), "UIRoot", Make("UIRoot"));
			Make("Panels");
			Build<HomeHeader>("Header", "Home", ctrl.gameObject, "UIRoot", ctrl.UIRoot).ButtonClicked(Make("Setting"));
			Assert.NotNull(GameObject.FindGameObjectWithTag("HeaderItem"));

			GameObject game = Make("LuckMain");
			// The clicked button's parent is named "LuckMain", and that scene is what should load,
			// with "Home" kept as the last loaded level.
			Make("Home", null, typeof(HomeController)).GetComponent<HomeController>().ButtonClicked(Make("Continue", game));
			Host.Frame();
			Assert.Equal("LuckMain", SceneManager.GetActiveScene().name);
			Assert.Equal("Home", Constants.LastLoadedLevel);
		}

		static GameObject ShowHome()
		{
			Build<Draw.Header>("Header", "panelArr", new GameObject[0]);
			Host.Frames(3);
			// The popup is looked up by name, so this returns null when no alert is shown.
			return GameObject.Find("Popup");
		}

		static string Title(GameObject popup)
		{
			return popup.transform.Find("Title").GetComponent<UILabel>().text;
		}

		[Fact]
		public void Job3_HomeAlerts_WelcomeFirstThenRecalibrateUntilDontShowAgain()
		{
			GameObject popup = ShowHome();
			Assert.Equal("Welcome!", Title(popup));
			// Showing the welcome alert stores a flag, so the next run shows the recalibrate alert
			// instead.
			Assert.Equal(1, PlayerPrefs.GetInt("tordatia-device-alert-displayed"));
			Click(popup.transform.Find("OK").gameObject);
			Host.Frame();
			Assert.False(PopupMgr.PopupIsShowing);

			// the next run of the app
			Host.Quit();
			Host.Reset("Home");
			popup = ShowHome();
			Assert.Equal("Alert", Title(popup));
			Click(popup.transform.Find("OK").gameObject);
			Host.Frame();

			// Pausing hides the alert, and resuming shows it again.
			Host.Pause(true);
			Assert.False(PopupMgr.PopupIsShowing);
			Host.Pause(false);
			popup = GameObject.Find("Popup");
			Assert.Equal("Alert", Title(popup));
			Click(popup.transform.Find("DontShowAgain").gameObject);
			// DontShowAgain stores 0, and later launches and resumes then show no alert.
			Assert.Equal(0, PlayerPrefs.GetInt("show-recalibrate-alert"));

			Host.Quit();
			Host.Reset("Home");
			Assert.Null(ShowHome());
			Host.Pause(true);
			Host.Pause(false);
			Assert.False(PopupMgr.PopupIsShowing);
		}

		[Fact]
		public void Job4_ScreenBrightness_RaisedGivenBackAndOutsideChangeNotified()
		{
			Notifications notifications = MakeNotifications();
			Host.ScreenBrightness = 0.3f;
			BrightnessManager.InitSingleton();
			Host.Frame();
			// A brightness of 0.3 is raised to 0.5, given back on pause and quit, and raised again
			// on resume.
			Assert.Equal(0.5f, Host.ScreenBrightness);

			Host.Pause(true);
			Assert.Equal(0.3f, Host.ScreenBrightness);
			Host.Pause(false);
			Assert.Equal(0.5f, Host.ScreenBrightness);
			Host.Quit();
			Assert.Equal(0.3f, Host.ScreenBrightness);

			// A change made from outside after quit is expected to raise a notification, and
			// quitting again leaves 0.8 in place.
			Host.ScreenBrightness = 0.8f;
			Host.Frame();
			Assert.True(notifications.IsShowing());
			Assert.Contains("Screen brightness settings have changed", notifications.label.text);
			Host.Quit();
			Assert.Equal(0.8f, Host.ScreenBrightness);
		}

		[Fact]
		public void Job5_Notifications_ShowFadeHideAndReplace()
		{
			Notifications n = MakeNotifications();
			Notifications.Show("first", 1);
			Assert.True(n.panel.gameObject.activeSelf);
			Assert.Equal("first", n.label.text);

			// After ninety frames the first message is fading, with alpha inside 0.1 to 0.9.
			Host.Frames(90);
			Assert.InRange(n.panel.alpha, 0.1f, 0.9f);

			// A second Show replaces the text and puts alpha back to 1, so the fade starts over
			// from there.
			Notifications.Show("second", 1);
			Assert.Equal("second", n.label.text);
			Assert.Equal(1f, n.panel.alpha);
			Host.Frames(90);
			Assert.True(n.panel.gameObject.activeSelf);
			Assert.InRange(n.panel.alpha, 0.1f, 0.9f);

			// Sixty more frames end the second message: the panel is hidden and its alpha is reset
			// to 1 for the next show.
			Host.Frames(60);
			Assert.False(n.panel.gameObject.activeSelf);
			Assert.False(n.IsShowing());
			Assert.Equal(1f, n.panel.alpha);
		}

		/// <summary>
		/// Order matters: SetToggles and Toggles both go by index. The list holds three on/off
		/// toggles, the three timeout options, the two best-score options and the two blank-tile
		/// options.
		/// </summary>
		static readonly string[] menuToggles = { "soundToggle", "kaToggle", "musicToggle", "pathTimeoutNone", "pathTimeout40", "pathTimeout20",
			"pathMaxScore3", "pathMaxScore5", "pathBlankTileRandom", "pathBlankTileChoice" };

		static SettingsMenu BuildMenu()
		{
			List<object> fields = new List<object>();
			foreach (string label in new[] { "soundFx", "keepAwake", "music" })
				fields.AddRange(new object[] { label, Make(label, null, typeof(UILabel)).GetComponent<UILabel>() });
			foreach (string toggle in menuToggles)
				fields.AddRange(new object[] { toggle, Make(toggle, null, typeof(UIToggle)).GetComponent<UIToggle>() });
			// Every label and toggle is made as its own object and handed to the menu by field
			// name.
			return Build<SettingsMenu>("Setting", fields.ToArray());
		}

		static bool[] Toggles(SettingsMenu menu)
		{
			return menuToggles.Select(t => ((UIToggle)Get(menu, t)).value).ToArray();
		}

		[Fact]
		public void Job7_SettingsMenu_DefaultsTogglesAndHandlersStoreValues()
		{
			GeneralSettings.ButtonSoundEnabled = true;
			GameObject settingButton = Make("SettingButton");
			Draw.Header header = Build<Draw.Header>("Header");
			header.SettingButton = settingButton;

			SettingsMenu menu = BuildMenu();
			// Building the menu is expected to hide the header's Setting button.
			Assert.False(settingButton.activeSelf);
			// 99 is returned only for a missing key, so reading 40, 5 and 0 shows that the menu
			// stored its defaults.
			Assert.Equal(new[] { 40, 5, 0 }, new[] { "timeout", "score", "blankTile" }.Select(k => PlayerPrefs.GetInt("BelrafenPath_" + k, 99)));
			Assert.Equal(new[] { true, false, false, false, true, false, false, true, true, false }, Toggles(menu));

			// The handlers read the toggles' current values: timeout none stores -1, best score 3
			// stores 3 and blank-tile choice stores 1, and the labels change their colour prefix
			// with each on/off state.
			SetToggles(menu, false, true, true, true, false, false, true, false, false, true);
			menu.onSoundFxToggle();
			menu.onKeepAwakeToggle();
			menu.onMusicToggle();
			menu.onTimerNil();
			menu.onScore3();
			menu.onBlankTileChoice();
			Assert.Equal("[708189]SOUND FX", ((UILabel)Get(menu, "soundFx")).text);
			Assert.Equal("[739325]KEEP TABLET AWAKE", ((UILabel)Get(menu, "keepAwake")).text);
			Assert.Equal("[739325]MUSIC", ((UILabel)Get(menu, "music")).text);
			Assert.Equal(new[] { false, true, true }, new[] { GeneralSettings.ButtonSoundEnabled, GeneralSettings.KeepGameScreenAwake, GeneralSettings.BackgroundSoundEnabled });
			Assert.Equal(new[] { -1, 3, 1 }, new[] { "timeout", "score", "blankTile" }.Select(k => PlayerPrefs.GetInt("BelrafenPath_" + k)));
			// A new menu should open with its toggles matching the values just stored.
			Assert.Equal(new[] { false, true, true, true, false, false, true, false, false, true }, Toggles(BuildMenu()));

			// Timeout 20 is the option switched on, and both onTimer20 and onTimer40 are called,
			// yet 20 is stored: the stored value follows the toggle that is on, not the handler
			// called last.
			SetToggles(menu, false, true, true, false, false, true, false, true, true, false);
			menu.onTimer20();
			menu.onTimer40();
			menu.onScore5();
			menu.onBlankTileRandom();
			Assert.Equal(new[] { 20, 5, 0 }, new[] { "timeout", "score", "blankTile" }.Select(k => PlayerPrefs.GetInt("BelrafenPath_" + k)));
		}

		static void SetToggles(SettingsMenu menu, params bool[] values)
		{
			for (int i = 0; i < values.Length; i++)
				((UIToggle)Get(menu, menuToggles[i])).value = values[i];
		}

		[Fact]
		public void Job8_GeneralSettingsButtons_GlowWhenOnAndPressFlips()
		{
			GeneralSettings.BackgroundSoundEnabled = true;
			List<AudioSource> music = (List<AudioSource>)Get(MakeSound(), "musicSources");
			SettingsController ctrl = Make("Settings", null, typeof(SettingsController)).GetComponent<SettingsController>();
			Dictionary<string, UISprite> sprites = new Dictionary<string, UISprite>();
			foreach (string name in new[] { "ButtonKeepGameScreenAwake", "ButtonBackgroundSound", "ButtonSound" })
			{
				GameObject button = Make(name, null, typeof(UIButtonMessage));
				button.GetComponent<UIButtonMessage>().target = ctrl.gameObject;
				button.GetComponent<UIButtonMessage>().functionName = "OnGeneralSettingsButton";
				sprites[name] = Make("Background", button, typeof(UISprite)).GetComponent<UISprite>();
			}
			Host.Frame();
			// At the start only background sound is on, so only its button shows the lit sprite.
			Assert.Equal(new[] { "path-scoreled@2x", "path-scoreled-on@2x", "path-scoreled@2x" }, sprites.Values.Select(s => s.spriteName));
			Assert.False(music[1].mute);

			// One click on each button flips each setting and its sprite.
			foreach (UISprite sprite in sprites.Values)
				Click(sprite.transform.parent.gameObject);
			Assert.Equal(new[] { "path-scoreled-on@2x", "path-scoreled@2x", "path-scoreled-on@2x" }, sprites.Values.Select(s => s.spriteName));
			Assert.Equal(new[] { true, false, true }, new[] { GeneralSettings.KeepGameScreenAwake, GeneralSettings.BackgroundSoundEnabled, GeneralSettings.ButtonSoundEnabled });

			// Background sound is the music setting: it mutes the scene's music and shows in the menu's toggle.
			Host.Frame();
			Assert.True(music[1].isPlaying && music[1].mute);
			SettingsMenu menu = BuildMenu();
			UIToggle musicToggle = (UIToggle)Get(menu, "musicToggle");
			Assert.False(musicToggle.value);
			musicToggle.value = true;
			menu.onMusicToggle();
			Host.Frame();
			Assert.False(music[1].mute);
			// A new SettingsController should read background sound as on again after the menu
			// switched it back.
			Make("Settings", null, typeof(SettingsController));
			Host.Frame();
			Assert.Equal("path-scoreled-on@2x", sprites["ButtonBackgroundSound"].spriteName);
		}

		[Fact]
		public void Job9_MusicAndSounds_SceneMusicPlaysMutesAndOneSourcePerClip()
		{
			GeneralSettings.BackgroundSoundEnabled = true;
			SoundSettingsController sound = MakeSound();
			List<AudioSource> music = (List<AudioSource>)Get(sound, "musicSources");
			Host.Frame();
			// In the Home scene only music source 1 plays.
			Assert.Equal(new[] { false, true, false, false }, music.Select(m => m.isPlaying));

			AudioSource click = sound.RegisterSound(new AudioClip { name = "click" });
			// Sources are shared by clip name: a second clip named "click" gets the same source,
			// while "tap" gets another.
			Assert.Same(click, sound.RegisterSound(new AudioClip { name = "click" }));
			Assert.NotSame(click, sound.RegisterSound(new AudioClip { name = "tap" }));
			Assert.True(click.mute);
			Assert.Equal("click", click.name);

			SceneManager.LoadScene("LuckGame");
			Host.Frames(2);
			// Unity's bool operator on an object is false once it is destroyed, so this checks
			// that the sound object survives the scene load; the luck music, source 2, then plays.
			Assert.True(sound);
			Assert.Equal(new[] { false, false, true, false }, music.Select(m => m.isPlaying));

			GeneralSettings.BackgroundSoundEnabled = false;
			GeneralSettings.ButtonSoundEnabled = true;
			Host.Frame();
			Assert.True(music.All(m => m.mute));
			Assert.False(click.mute);
			AudioSource extra = Make("extra", sound.gameObject, typeof(AudioSource)).GetComponent<AudioSource>();
			// Music registered while background sound is off is expected to start muted.
			sound.RegisterMusic(extra);
			Assert.True(extra.mute);

			GeneralSettings.BackgroundSoundEnabled = true;
			SceneManager.LoadScene("DrawHome");
			Host.Frames(2);
			Assert.DoesNotContain(music, m => m.mute);
			Assert.True(music[3].isPlaying);
		}

		[Fact]
		public void Job11_CopyrightLabel_FilledFromConfigAndMarkedInternal()
		{
			UILabel label = Make("Label", null, typeof(UILabel)).GetComponent<UILabel>();
			Build<Copyrights>("Copyrights", "label", label);
			Host.Frame();
			// With the default config the label reads the current year and version 1.0.0.
			Assert.Equal("Copyright (c) " + DateTime.Now.Year + " Tordatia. Version 1.0.0", label.text);

			Config.LoadFromString("<config><build copyright='v%VERSION%' version='2' internal='true'/></config>");
			try
			{
				Build<Copyrights>("Copyrights", "label", label);
				Host.Frame();
				// %VERSION% is replaced by the version attribute, and internal='true' adds a
				// marked INTERNAL line.
				Assert.Equal("v2\n[ff0000]INTERNAL[-]", label.text);
			}
			finally
			{
				Config.MarkDirty();
			}
		}

		/// <summary>
		/// Two item nodes, told apart by their name attribute, and two list nodes that differ only
		/// in v.
		/// </summary>
		const string configXml = "<c><item name='a' n='3' f='1.5' b='true'/><item name='b'/><list v='1'/><list v='2'/></c>";

		[Fact]
		public void Job12_Configuration_ReadsTypedValuesWithDefaults()
		{
			Assert.Equal("1.0.0", Config.Root.Child("build").Str("version"));

			Config.INode node = Config.CreateFromString(configXml);
			// Child without a key returns the first "item", here the one named 'a'.
			Config.INode a = node.Child("item");
			Assert.Equal(new object[] { "a", 3, 1.5f, true }, new object[] { a.Name, a.Int("n"), a.Float("f"), a.Bool("b") });
			// For a missing attribute each typed reader returns the default it was given.
			Assert.Equal(new object[] { 7, 2.5f, true, "d" }, new object[] { a.Int("x", 7), a.Float("x", 2.5f), a.Bool("x", true), a.Str("x", "d") });
			Assert.True(node.Child("item", "b").Has("name"));
			// A child that does not exist comes back as an empty node, not null.
			Assert.True(node.Child("item", "z").IsEmpty);
			Assert.Equal(new[] { "1", "2" }, node.Children("list").Select(l => l.Str("v")));

			// Writing the node out as XML and reading it back should keep its values.
			Config.INode copy = Config.CreateFromString(Config.GetXmlString(node));
			Assert.Equal(3, copy.Child("item", "a").Int("n"));
			Assert.Equal(2, copy.Children("list").Count());
			// Malformed XML yields null instead of an exception.
			Assert.Null(Config.CreateFromString("<c>"));

			// dotted decimals read the same under a comma-decimal locale
			CultureInfo culture = CultureInfo.CurrentCulture;
			// de-DE writes decimals with a comma, yet "1.5" must still read as 1.5; the culture is
			// restored in finally.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.Equal(1.5f, a.Float("f"));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void Job12_Configuration_MergesAndLoadsFileAndEncodedResource()
		{
			Config.INode node = Config.CreateFromString(configXml);
			// Items merge by name: 'a' takes n = 4 and keeps f = 1.5, 'c' is added after 'b'.
			// Lists merge by position: the first gains w = 9, the second is unchanged and a third
			// with v = 3 is added. New elements and attributes are added as well.
			Config.Merge(node, Config.CreateFromString("<c top='1'><item name='a' n='4'/><item name='c'/><list w='9'/><list/><list v='3'/><new/></c>"));
			Assert.Equal("1", node.Str("top"));
			Assert.Equal(new[] { "a", "b", "c" }, node.Children("item").Select(i => i.Name));
			Assert.Equal(4, node.Child("item", "a").Int("n"));
			Assert.Equal(1.5f, node.Child("item", "a").Float("f"));
			Assert.Equal(new[] { "1/9", "2/", "3/" }, node.Children("list").Select(l => l.Str("v") + "/" + l.Str("w")));
			Assert.Single(node.Children("new"));

			string file = Path.Combine(Application.persistentDataPath, "config.xml");
			File.WriteAllText(file, "<config><build version='9'/></config>");
			string resource = Path.Combine(AppContext.BaseDirectory, "Resources", "shelltest_encoded.txt");
			// The resource is written encoded with the config salt next to the test binaries, for
			// LoadFromTextResource to read back by name.
			File.WriteAllText(resource, Security.Encode("<config><build version='8'/></config>", Security.ConfigSalt));
			try
			{
				Assert.True(Config.LoadFromFile(file));
				Assert.Equal("9", Config.Root.Child("build").Str("version"));
				Config.LoadFromTextResource("shelltest_encoded");
				Assert.Equal("8", Config.Root.Child("build").Str("version"));
			}
			finally
			{
				File.Delete(resource);
				Config.MarkDirty();
			}
			// A missing file and a malformed file both make LoadFromFile return false.
			Assert.False(Config.LoadFromFile(file + ".missing"));
			File.WriteAllText(file, "<config>");
			Assert.False(Config.LoadFromFile(file));
		}

		static readonly List<string> hubMessages = new List<string>();

		/// <summary>
		/// Generic because the hub's Levels type is only reachable by reflection; it is closed over
		/// that type to build the handler.
		/// </summary>
		static void OnHub<TLevel>(Type type, TLevel level, string message)
		{
			hubMessages.Add(type.Name + " " + level + " " + message);
		}

		static void Elog<T>(string method, string message)
		{
			// Elog`1 is closed over T, and its static method with the given level name is invoked
			// with the message.
			typeof(Config).Assembly.GetType("Jalvavel.Elog`1").MakeGenericType(typeof(T)).GetMethod(method).Invoke(null, new object[] { message });
		}

		[Fact]
		public void Job13_Logging_OnlyAtOrUnderTheConfiguredLevel()
		{
			Type hub = typeof(Config).Assembly.GetType("Jalvavel.ElogHub");
			Type levels = hub.GetNestedType("Levels");
			// The event is static and non-public, so its add and remove methods are fetched with
			// nonPublic set to true.
			EventInfo onMessage = hub.GetEvent("OnMessageEvents", BindingFlags.NonPublic | BindingFlags.Static);
			Delegate handler = Delegate.CreateDelegate(typeof(Action<,,>).MakeGenericType(typeof(Type), levels, typeof(string)),
				typeof(ShellTests).GetMethod("OnHub", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(levels));
			onMessage.GetAddMethod(true).Invoke(null, new object[] { handler });
			hubMessages.Clear();
			// The key for LogAtInfo is lower case and still takes effect, so type names are
			// matched without regard to case.
			Config.LoadFromString("<config><elog tordatia.tests.logatinfo='Info' Tordatia.Tests.LogOff='off'/></config>");
			string log;
			try
			{
				log = Log(() =>
				{
					Elog<LogAtInfo>("Info", "info shown");
					Elog<LogAtInfo>("Warning", "warning shown");
					Elog<LogAtInfo>("Spam", "spam hidden");
					Elog<LogOff>("Error", "off hidden");
					Elog<LogUnset>("Error", "error shown");
					Elog<LogUnset>("Warning", "unset warning hidden");
				});
			}
			finally
			{
				// The handler is removed in finally, so no later test's log messages reach
				// hubMessages.
				onMessage.GetRemoveMethod(true).Invoke(null, new object[] { handler });
				Config.MarkDirty();
			}

			// Info lines carry no prefix, while Warning and Error lines begin with their level;
			// the hub gets the same three messages in order.
			Assert.Contains("Tordatia.Tests.LogAtInfo: info shown", log);
			Assert.Contains("Warning: Tordatia.Tests.LogAtInfo: warning shown", log);
			Assert.Contains("Error: Tordatia.Tests.LogUnset: error shown", log);
			Assert.DoesNotContain("hidden", log);
			Assert.Equal(new[] { "LogAtInfo Info info shown", "LogAtInfo Warning warning shown", "LogUnset Error error shown" }, hubMessages);
		}
	}
}
