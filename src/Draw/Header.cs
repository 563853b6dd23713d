/*
 * Routes the header bar's button clicks for the drawing and luck-game scenes. ButtonClicked
 * receives each click, and acts on the clicked object's name: it switches panels through the
 * inherited SwitchPanel and SwitchToBackPanel, loads another scene, or drives the luck game's
 * GamePlayController and its outcome, save and load panels. After the switch, the title texture
 * (LoadLabel) and the Home, Back and Setting buttons (EnableDisableHeaderButton) are matched to
 * the panel named by nextPanel. A HeaderSkip object in the scene makes Update replay its queued
 * button names through ButtonClicked, one per frame. The luck setup screen keeps the chosen player
 * count in noOfPlayersSelected, saves it to PlayerPrefs on Go and reads it back at scene start.
 */
namespace Draw {
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using Luck;
    using Home;
    using Jalvavel;

    public class Header : BaseSceneController
    {
        /// <summary>
        /// On the Home scene this root is hidden after every click unless the panel named by
        /// nextPanel is one of the home or about panels.
        /// </summary>
        public GameObject UIRoot;
        public GameObject SettingButton;
        public GameObject HomeButton;
        public GameObject BackButton;
        /// <summary>
        /// Carries a UITexture whose texture LoadLabel swaps and the Back path clears when the
        /// panel it returns to has no title.
        /// </summary>
        [SerializeField]
        GameObject TitleLabel;

        //Luck
        GamePlayController gameplayCtrl;
        /// <summary>
        /// Its SelectedCell's name is parsed, ignoring case, as a Constants.GameTypes value when Go
        /// is pressed and when resolveGoButton runs.
        /// </summary>
        [SerializeField]
        ScrollController scrollController;
        [SerializeField]
        GameObject startGameBtn;
        [SerializeField]
        GameObject stopGameBtn;
        [SerializeField]
        GameObject outcomePanel;
        [SerializeField]
        GameObject saveGamePanel;
        [SerializeField]
        GameObject loadGamePanel;
        /// <summary>
        /// Optional: shown with the Setting panel and hidden when Back returns to a panel without a
        /// title.
        /// </summary>
        [SerializeField]
        GameObject luckSettingsHeader;
        [SerializeField]
        GameObject luckGoButton;

        /// <summary>
        /// Luck-game player count. It starts at 2, is overwritten from PlayerPrefs in OnSceneStart,
        /// and takes the leading number of a player button's name in HideFlower.
        /// </summary>
        int noOfPlayersSelected = 2;
        /// <summary>
        /// Set after the game-selection panel is first populated, so the default two-player choice
        /// is applied only once.
        /// </summary>
        bool started = false;
        /// <summary>
        /// True while a Skip coroutine chain runs, so Update starts no second chain even though it
        /// finds the HeaderSkip again every frame.
        /// </summary>
        bool skipping = false;

        [SerializeField]
        AudioClip outcomeButtonSource;
        /// <summary>
        /// Set only when OnSceneStart finds both a clip and a SoundSettingsController; otherwise it
        /// stays null and the Player case plays nothing.
        /// </summary>
        AudioSource outcomeButtonSound;

        void Update()
        {
            HeaderSkip skip = (HeaderSkip)FindObjectOfType(typeof(HeaderSkip));
            if (skip && !skipping)
            {
                skipping = true;
                StartCoroutine(Skip());
            }
        }

        IEnumerator Skip()
        {
            // Waits one frame before each replayed click, so queued buttons fire one frame apart.
            yield return 0;

            HeaderSkip skip = (HeaderSkip)FindObjectOfType(typeof(HeaderSkip));
            if (skip)
            {
                GameObject obj = skip.gameObject;
                if (skip.buttonsToPress.Count > 0)
                {
                    // ButtonClicked routes by name, so the HeaderSkip object itself is renamed to
                    // the queued button and passed in as the clicked object. Example: the queue
                    // [Start, FreeStyleGame] renames it Start and clicks, then one frame later
                    // renames it FreeStyleGame and clicks.
                    obj.name = skip.buttonsToPress[0];
                    ButtonClicked(obj);
                    skip.buttonsToPress.RemoveAt(0);
                    // The head is removed before the next coroutine starts, so each link handles
                    // the next name and the chain ends when the list is empty.
                    StartCoroutine(Skip());
                }
                else
                {
                    // Queue empty: clear the flag and destroy the skip object, so Update no longer
                    // finds it.
                    skipping = false;
                    Destroy(obj);
                }
            }
        }

        protected override void OnSceneStart()
        {
            //Check if the player has selected any players before
            if (PlayerPrefs.HasKey("Private-LuckGame-Players"))
            {
                // Restores the player count last saved by the Go button.
                noOfPlayersSelected = PlayerPrefs.GetInt("Private-LuckGame-Players");
            }

            // Home runs its alert check, and the four listed drawing scenes leave the header as it
            // is. Any other scene sets the buttons as for the Home panel, which outside the Home
            // scene turns Home, Back and Setting all on.
            switch (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
            {
                case "Home":
                    Alerts.Instance.CheckHomeAlert();
                    break;
                case "DrawFreeStyle":
                case "DrawFreeStyle-Alt":
                case "DrawChallenge-Alt":
                case "DrawPlayground-Alt":
                    break;
                default:
                    EnableDisableHeaderButton("Home");
                    break;
            }
            if (outcomeButtonSource)
            {
                // The outcome sound is registered with the first SoundSettingsController found.
                SoundSettingsController s = (SoundSettingsController)FindObjectOfType(typeof(SoundSettingsController));
                if (s)
                {
                    outcomeButtonSound = s.RegisterSound(outcomeButtonSource);
                }
            }
        }

        protected override void OnSceneDestroy()
        {
            
        }

        /// <summary>
        /// Single entry point for header and panel clicks, chosen by clickedObject.name after two
        /// prefix rewrites, plus a separate tag check for load cells. Cases that set closelabel end
        /// by re-syncing the header buttons with nextPanel.
        /// </summary>
        public void ButtonClicked(GameObject clickedObject)
        {
            //Bool on head to show main header
            bool closelabel = false;

            string btnName = clickedObject.name;
            // For a name containing challenge_ or playgrounds_, the part after the first
            // underscore is stored on BelrafenTouch, the other number is zeroed, and the name is
            // routed as ChallengeGame or PlaygroundGame. Example: challenge_3 sets challengeNum 3
            // and playgroundNum 0. If that part is not an integer, Convert.ToInt32 throws.
            if (btnName.IndexOf ("challenge_") >= 0) {
                    BelrafenTouch.playgroundNum = 0;
                    BelrafenTouch.challengeNum = System.Convert.ToInt32(btnName.Split('_')[1]);
                    btnName = "ChallengeGame";
            } else if (btnName.IndexOf ("playgrounds_") >= 0) {
                    BelrafenTouch.challengeNum = 0;
                    BelrafenTouch.playgroundNum = System.Convert.ToInt32(btnName.Split('_')[1]);
                    btnName = "PlaygroundGame";
            }
            switch (btnName)
            {
                case "Setting":
                    closelabel = true;
                    SwitchPanel("Setting", false);
                    LoadLabel("Setting");
                    if(luckSettingsHeader != null)
                    {
                        luckSettingsHeader.SetActive(true);
                    }
                    break;
                case "Back":
                    closelabel = true;
                    SwitchToBackPanel ();
                    if (TitleLabel) {
                        // After stepping back, a panel that has a title texture gets it reloaded,
                        // with RulesPanel mapped to the texture name Rules. Any other panel, or no
                        // panel at all, clears the title and hides the luck settings header.
                        if (nextPanel) {
                            if (nextPanel.gameObject.name == "About" ||
                                nextPanel.gameObject.name == "Setting" ||
                                nextPanel.gameObject.name == "TuneUp" ||
                                nextPanel.gameObject.name == "Faq" ||
                                nextPanel.gameObject.name == "RulesPanel" ||
                                nextPanel.gameObject.name == "HowToPlay") {
                                LoadLabel (nextPanel.gameObject.name == "RulesPanel" ? "Rules" : nextPanel.gameObject.name);
                            } else {
                                //force empty label
                                TitleLabel.GetComponent<UITexture>().mainTexture = null;
                                if(luckSettingsHeader != null)
                                {
                                    luckSettingsHeader.SetActive(false);
                                }
                            }
                        } else {
                            //force empty label
                            TitleLabel.GetComponent<UITexture>().mainTexture = null;
                            if(luckSettingsHeader != null)
                            {
                                luckSettingsHeader.SetActive(false);
                            }
                        }
                    }
                    break;
                case "Home":
                    closelabel = true;
                    // No header re-sync follows this case, because the final check skips clicks
                    // whose name is Home.
                    UnityEngine.SceneManagement.SceneManager.LoadScene("Home");
                    break;
                case "TuneUp":
                    closelabel = true;
                    SwitchPanel("TuneUp", false);
                    LoadLabel("TuneUp");
                    break;
                case "About":
                    closelabel = true;
                    SwitchPanel("About", false);
                    LoadLabel("About");
                    break;
                case "Faq":
                    closelabel = true;
                    SwitchPanel("Faq", false);
                    LoadLabel("Faq");
                    break;
                case "Video":
                    closelabel = true;
                    SwitchPanel("Video", false);
                    break;
                case "MarketingContent":
                    // Each of the three web cases opens the www panel on a URL through
                    // ShowWebContent, whose true result makes the header re-sync.
                    closelabel = ShowWebContent ("https://www.youtube.com/user/examplechannel", "Please visit www.youtube.com/examplechannel for some cool vidoes!");
                    break;
                case "GetTordatia":
                    closelabel = ShowWebContent ("https://www.shop.example/order", "Please visit www.shop.example/order to purchase!");
                            break;
                case "GetBelrafenGroove":
                    closelabel = ShowWebContent("https://play.google.com/store/apps/details?id=com.example.groove&hl=en", "Please visit the Google Play store for some great Tordatia apps!");
                    break;
                case "HowToPlay":
                    closelabel = true;
                    SwitchPanel("HowToPlay", false);
                    LoadLabel("HowToPlay");
                    break;
                case "Rules":
                    closelabel = true;
                    SwitchPanel("RulesPanel", false);
                    LoadLabel("Rules");
                    break;
                case "MainMenu":
                    closelabel = true;
                    SwitchPanel("MainMenu", false);
                    break;
                //Home Panel
                case "Start":
                    closelabel = true;
                    SwitchPanel("ModeMenu", false);
                    break;
                // The game-mode cases leave closelabel false, so the header buttons stay as they
                // were for the FreeStyle and Challenge panels.
                case "FreeStyleGame":
                    SwitchPanel("FreeStyle", false);
                    break;
                case "PlaygroundGame":
                    SwitchPanel("FreeStyle", false);
                    break;
                case "ChallengeGame":
                    SwitchPanel("Challenge", false);
                    break;
                case "StartButton":
                    UnityEngine.SceneManagement.SceneManager.LoadScene("LuckMenu");
                    break;
                case "GoButton":
                    closelabel = true;
                    // The selected cell's name must match a Constants.GameTypes member, ignoring
                    // case, or Enum.Parse throws before anything is saved. Both values are written
                    // and flushed before the scene change.
                    Constants.GameTypes gameType = (Constants.GameTypes)System.Enum.Parse(typeof(Constants.GameTypes), scrollController.SelectedCell.name, true);

                    PlayerPrefs.SetInt("Private-LuckGame-Players", noOfPlayersSelected);
                    PlayerPrefs.SetInt("Private-LuckGame-GameType", (int)gameType);
                    PlayerPrefs.Save();
                    UnityEngine.SceneManagement.SceneManager.LoadScene("LuckGame");
                    break;

                case "StartGamePlayButton":
                    // Each gameplay case fetches GamePlayController from PanelGamePlayHandler
                    // again instead of trusting the cached field. Start and Stop swap which of the
                    // two buttons is visible.
                    gameplayCtrl = GetPanel("PanelGamePlayHandler").GetComponent<GamePlayController>();
                    gameplayCtrl.OnGameStart();
                    startGameBtn.SetActive(false);
                    stopGameBtn.SetActive(true);
                    break;
                case "StopGamePlayButton":
                    gameplayCtrl = GetPanel("PanelGamePlayHandler").GetComponent<GamePlayController>();
                    gameplayCtrl.OnGamePlayStop();
                    startGameBtn.SetActive(true);
                    stopGameBtn.SetActive(false);
                    break;
                case "Player":
                    gameplayCtrl = GetPanel("PanelGamePlayHandler").GetComponent<GamePlayController>();
                    // A player tap opens the outcome panel only while no game is in progress. The
                    // tapped object is handed to the controller as ClickedPlayer before the
                    // fade-in starts.
                    if (!gameplayCtrl.belrafenLuckGameInProgress)
                    {
                        if (outcomeButtonSound && outcomeButtonSound.gameObject.activeSelf)
                        {
                            outcomeButtonSound.Play();
                        }
                        outcomePanel.SetActive(true);
                        gameplayCtrl.ClickedPlayer = clickedObject;
                        StartCoroutine(outcomePanel.GetComponent<AnimationController>().PlayFadeIn());
                    }
                    break;
                case "SaveGameButton":
                    // The save button is shown again on every open, because pressing SaveButton
                    // hides it.
                    Transform saveButton = saveGamePanel.transform.Find("SaveButton");
                    if(saveButton)
                    {
                        saveButton.gameObject.SetActive(true);
                    }
                    saveGamePanel.SetActive(true);
                    StartCoroutine(saveGamePanel.GetComponent<AnimationController>().PlayFadeIn());
                    break;
                case "SaveGamePanel":
                    
                    // Clicking the panel object itself fades it out; LoadGamePanel below works the
                    // same way.
                    StartCoroutine(clickedObject.GetComponent<AnimationController>().PlayFadeOut());
                    break;
                case "SaveButton":
                    // The button hides itself before saving; SaveGameButton shows it again on the
                    // next open.
                    clickedObject.SetActive(false);
                    gameplayCtrl = GetPanel("PanelGamePlayHandler").GetComponent<GamePlayController>();
                    gameplayCtrl.SaveGame();
                    StartCoroutine(saveGamePanel.GetComponent<AnimationController>().PlayFadeOut());
                    break;
                case "LoadButton":
                    gameplayCtrl = GetPanel("PanelGamePlayHandler").GetComponent<GamePlayController>();
                    loadGamePanel.SetActive(true);
                    StartCoroutine(loadGamePanel.GetComponent<AnimationController>().PlayFadeIn());
                    // The fade-in and the filling of the saved-game list run as parallel
                    // coroutines.
                    StartCoroutine(gameplayCtrl.PopulateLoadGamesPanel());
                    break;
                case "LoadGamePanel":
                    StartCoroutine(clickedObject.GetComponent<AnimationController>().PlayFadeOut());
                    break;
                case "StartPathButton":
                    SwitchPanel("PanelGamePlay", false);
                    break;
            }

            // Runs apart from the name switch: any object tagged LoadCell has its name passed as
            // the game to load, and the load panel then closes without a fade.
            if (clickedObject.tag.Equals("LoadCell"))
            {
                gameplayCtrl = GetPanel("PanelGamePlayHandler").GetComponent<GamePlayController>();
                gameplayCtrl.LoadSelectedGame(clickedObject.name);
                loadGamePanel.SetActive(false);
            }

            // On the Home scene, UIRoot stays visible only when nextPanel is null or is named
            // Home, HomeSlide, AboutSlide or About; every other panel hides it.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Home")
            {
                UIRoot.SetActive(false);
                if (nextPanel == null || nextPanel.gameObject.name == "Home" || nextPanel.gameObject.name == "HomeSlide" || nextPanel.gameObject.name == "AboutSlide" || nextPanel.gameObject.name == "About")
                {
                    UIRoot.SetActive(true);
                }
            }

            // With no nextPanel, the buttons are set as for Home.
            if (closelabel && clickedObject.name != "Home")
            {
                EnableDisableHeaderButton(nextPanel == null ? "Home" : nextPanel.gameObject.name);
            }

        }

        /// <summary>
        /// Opens Tune Up directly and sets the buttons as for Setting, which turns all three on and
        /// then hides Setting.
        /// </summary>
        public void TuneUpClicked()
        {
            SwitchPanel("TuneUp", false);
            LoadLabel("TuneUp");
            EnableDisableHeaderButton("Setting");
        }

        void LoadLabel(string name)
        {
            if (TitleLabel)
            {
                // Title textures are loaded from Resources under "T" + name; for example,
                // LoadLabel("Faq") loads TFaq. If no such texture exists, the current title stays.
                Texture tex = Resources.Load("T" + name) as Texture;

                if (tex)
                {
                    GameObject image = TitleLabel.gameObject;
                    if (image)
                    {
                        UITexture uiTex = image.GetComponent<UITexture>();
                        // The scale is saved and put back around MakePixelPerfect, so that only
                        // the widget's size follows the new texture.
                        Vector3 oldScale = uiTex.transform.localScale;
                        uiTex.mainTexture = tex;
                        uiTex.MakePixelPerfect();
                        uiTex.transform.localScale = oldScale;
                    }
                }
            }
        }

        /// <summary>
        /// Switches to the www panel and points its webview at url. The true result lets callers
        /// assign it straight to closelabel.
        /// </summary>
        bool ShowWebContent (string url, string childMsg) {
            SwitchPanel("www", false);
            GetPanel("www").gameObject.GetComponent<webview> ().URL (url);
            return true;
        }

        /// <summary>
        /// Three passes run in order, and later passes win. First, every name except Challenge and
        /// FreeStyle turns all three buttons on. Second, on the Home scene, Home and HomeSlide hide
        /// Home and Back. Third, Setting and TuneUp hide Setting. Example: Home on the Home scene
        /// leaves only Setting showing, and Challenge changes nothing.
        /// </summary>
        void EnableDisableHeaderButton(string name)
        {
            if (name != "Challenge" && name != "FreeStyle")
            {
                if (HomeButton)
                {
                    HomeButton.SetActive(true);
                }

                if (BackButton)
                {
                    BackButton.SetActive(true);
                }

                if (SettingButton)
                {
                    SettingButton.SetActive(true);
                }
            }

            if (name == "Home" || name == "HomeSlide")
            {
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Home")
                {
                    if (HomeButton)
                    {
                        HomeButton.SetActive(false);
                    }
                    if (BackButton)
                    {
                        BackButton.SetActive(false);
                    }
                }
            }

            if (name == "Setting" || name == "TuneUp")
            {
                if (SettingButton)
                {
                    SettingButton.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Highlights one choice among the clicked button's siblings: the clicked one takes its
        /// pressed sprite as its normal look, and every other sibling takes its disabled sprite.
        /// Each sibling must carry a UIButton.
        /// </summary>
        public void OnMazeSelection(GameObject clickedBtn)
        {
            int len = clickedBtn.transform.parent.childCount;
            for (int i = 0; i < len; i++)
            {
                Transform child = clickedBtn.transform.parent.GetChild(i);
                if (child.gameObject == clickedBtn)
                {
                    child.GetComponent<UIButton>().normalSprite = child.GetComponent<UIButton>().pressedSprite;
                }
                else
                {
                    child.GetComponent<UIButton>().normalSprite = child.GetComponent<UIButton>().disabledSprite;
                }
            }
        }

        /// <summary>
        /// Reads the player count from the text before the first underscore (4_Button gives 4),
        /// then re-checks Go. It returns early while no game cell is selected, because
        /// resolveGoButton parses that cell's name.
        /// </summary>
        public void HideFlower(GameObject obj)
        {
            //don't set if there is not any game selected
            if (scrollController.SelectedCell == null)
            {
                return;
            }


            string[] splittedNames = obj.name.Split(new char[] { '_' });

            noOfPlayersSelected = System.Convert.ToInt32(splittedNames[0]);
            resolveGoButton();

        }

        public void resolveGoButton()
        {
            Constants.GameTypes gameType = (Constants.GameTypes)System.Enum.Parse(typeof(Constants.GameTypes), scrollController.SelectedCell.name, true);

            // Equilibrium needs an even player count: 3 players disable Go, while 2 or 4 enable
            // it. Every other game type enables it.
            if (gameType == Constants.GameTypes.Equilibrium && noOfPlayersSelected % 2 != 0)
            {
                luckGoButton.GetComponent<UIButton>().isEnabled = false;
            }
            else
            {
                luckGoButton.GetComponent<UIButton>().isEnabled = true;
            }
        }

        public override void PopulatePanel(GameObject panelGameObj)
        {
            switch (panelGameObj.name)
            {
                case "PanelGameSelectionHandler":
                    // On the first population, 2_Button is highlighted and applied as the player
                    // count; later populations keep the current choice.
                    if (!started)
                    {
                        OnMazeSelection(GameObject.Find("2_Button"));
                        HideFlower(GameObject.Find("2_Button"));
                        started = true;
                    }
                    break;
            }
        }
    }
}
