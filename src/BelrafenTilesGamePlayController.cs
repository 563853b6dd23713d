using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a 5x5 tile-path board: deals tiles from per-mode piles, marks cells where the held tile
/// fits, places tiles and passes turns.
/// </summary>
public class BelrafenTilesGamePlayController : MonoBehaviour
{
	[SerializeField]
	GameObject gridParent;

	/// <summary>
	/// Per-mode tile pile whose counts and limits are set in the inspector.
	/// </summary>
	[System.Serializable]
	private class AvailableTiles
	{
		[SerializeField]
		int straight;
		[SerializeField]
		int corner;
		[SerializeField]
		int t;
		[SerializeField]
		int cross;
		[SerializeField]
		int blank;

		[SerializeField]
		int avoidBlanksUntil;
		[SerializeField]
		int forceCrossesBefore;

		System.Random rand;

		public List<tile_type> tiles;

		public AvailableTiles()
		{
			tiles = new List<tile_type>();
			rand = new System.Random();
		}

		public tile_type Pop()
		{
			// Deals from the front of the shuffled list. An empty pile yields nil, so nothing more
			// is dealt.
			if(tiles.Count > 0)
			{
				tile_type tile = tiles[0];
				tiles.RemoveAt(0);
				return tile;
			}

			return tile_type.nil;
		}

		public void Shuffle()
		{
			// Rebuilds the pile from the configured counts on every call, so each game starts with
			// a full, freshly ordered set.
			tiles.Clear();

			for(int i=0;i<straight;i++)
			{
				tiles.Add(tile_type.straight);
			}

			for(int i=0;i<corner;i++)
			{
				// Insert indices come from [0, Count) and never equal Count, so the tile that
				// entered the list first always stays last. Each later tile lands somewhere before
				// it.
				tiles.Insert(rand.Next(tiles.Count), tile_type.corner);
			}

			for(int i=0;i<t;i++)
			{
				tiles.Insert(rand.Next(tiles.Count), tile_type.t);
			}

			for(int i=0;i<cross;i++)
			{
				// Crosses go only into the first forceCrossesBefore slots, so they are dealt
				// early. For example, a limit of 3 with 20 tiles gives index 0, 1 or 2. With an
				// empty list or a limit of 0 the index is 0, and a negative limit makes
				// Random.Next throw.
				tiles.Insert(rand.Next(System.Math.Min(forceCrossesBefore,tiles.Count)), tile_type.cross);
			}

			// Blanks enter the pile only when the blank-tile setting is 0. When it is 1, players
			// get a blank button instead (see OnOnePlayer and OnTwoPlayer).
			if(PlayerPrefs.GetInt("BelrafenPath_blankTile") == 0)
			{
				for(int i=0;i<blank;i++)
				{
					// Blanks go at avoidBlanksUntil or later, so none is dealt in the first
					// avoidBlanksUntil draws. If avoidBlanksUntil exceeds the current count,
					// Random.Next throws.
					tiles.Insert(rand.Next(avoidBlanksUntil,tiles.Count), tile_type.blank);
				}
			}
		}
	}

	BelrafenTilesConstants.GameSelectionType selectedGame;

	List<GameObject> tileList;

	[SerializeField]
	TweenPosition positionTween;

	[SerializeField]
	bool allowStartCenter;

	[SerializeField]
	Player bluePlayer;

	[SerializeField]
	Player redPlayer;

	[SerializeField]
	AvailableTiles easyTiles;

	[SerializeField]
	AvailableTiles hardTiles;

	[SerializeField]
	AvailableTiles twoPlayerSingleTiles;

	[SerializeField]
	AvailableTiles twoPlayerDoubleTiles;

	[SerializeField]
	GameObject menuPanel;

	[SerializeField]
	GameObject player2Panel;

	[SerializeField]
	GameObject[] activeInMenus;

	[SerializeField]
	GameObject[] activeInGame;

	[SerializeField]
	GameObject endLabel;

	[SerializeField]
	UnityEngine.Object blankTile;

	[SerializeField]
	UnityEngine.Object blankActiveTile;

	[SerializeField]
	UnityEngine.Object lTile;

	[SerializeField]
	UnityEngine.Object crossTile;

	[SerializeField]
	UnityEngine.Object straightTile;

	[SerializeField]
	UnityEngine.Object tTile;

	[SerializeField]
	UnityEngine.Object startTile;

	[SerializeField]
	UnityEngine.Object endTile;

	[SerializeField]
	UnityEngine.Object threeEndTile;

	[SerializeField]
	UnityEngine.Object blueEndTile;

	[SerializeField]
	UnityEngine.Object redEndTile;

	[SerializeField]
	AudioClip placeTileSound;
	AudioSource sourcePlaceTileSound;

	[SerializeField]
	int maximumGenerateIterations = 250;

	[SerializeField]
	int minGenerateDistance = 2;

	public enum tile_type
	{
		straight,
		corner,
		t,
		cross,
		blank,
		nil
	}


	bool menu_closed = true;

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        if (placeTileSound)
        {
            var soundSettings = FindObjectOfType<SoundSettingsController>();
            if(soundSettings)
            {
                sourcePlaceTileSound = soundSettings.RegisterSound(placeTileSound);
            }
        }

        // Defaults are written only when a key is absent, so stored settings survive restarts.
        if(!PlayerPrefs.HasKey("BelrafenPath_timeout"))
        {
            PlayerPrefs.SetInt("BelrafenPath_timeout", 40);
            PlayerPrefs.Save();
        }

        if(!PlayerPrefs.HasKey("BelrafenPath_score"))
        {
            PlayerPrefs.SetInt("BelrafenPath_score", 5);
            PlayerPrefs.Save();

        }

        if(!PlayerPrefs.HasKey("BelrafenPath_blankTile"))
        {
            // 0 means blanks come from the pile rather than from a blank button.
            PlayerPrefs.SetInt("BelrafenPath_blankTile", 0);
            PlayerPrefs.Save();
        }


        // Rewound and disabled so the menu tween does not play until toggleMenu.
        positionTween.ResetToBeginning();
        positionTween.enabled = false;
    }

	public void hideMenu()
	{
		positionTween.ResetToBeginning();
		menu_closed = true;
	}

    //disables either player if the path is completed
	public void atEnd(bool isAtEnd)
	{
		endLabel.SetActive(isAtEnd);
		if(isAtEnd)
		{
			// Only one player can be active, so at most one is switched off.
			if(bluePlayer.ActiveTurn)
			{
				bluePlayer.ActiveTurn = false;
			}
			else if(redPlayer.ActiveTurn)
			{
				redPlayer.ActiveTurn = false;
			}
		}
	}

    //plays animation, hides or shows menu
	public void toggleMenu()
	{
		if(menu_closed)
		{
			positionTween.PlayForward();
		}
		else
		{
			positionTween.PlayReverse();
		}
		menu_closed = !menu_closed;
	}

    //defines what should change UI-wise depending on if we are in the game menus, or not.
	void toggleActive(bool inGame)
	{
		foreach(var obj in activeInMenus)
		{
			obj.SetActive(!inGame);
		}

		foreach(var obj in activeInGame)
		{
			obj.SetActive(inGame);
		}
	}

    void OnEnable()
    {
        once = true;
    }

    bool once = true;
    void Update()
    {
        // Setup waits for the first Update after each enable. OnEnable rearms the flag, so
        // re-enabling rebuilds the board.
        if (once)
        {
            once = false;

            toggleActive(true);

            //clear previous turn's board. This is a hack.
            ClearBoard();
            // tileList follows gridParent's child order, which must match the 5x5 index arithmetic
            // in IsTileAllowed and chooseRotation.
            InitializeTileList();
            menuPanel.SetActive(true);
            hideMenu();

            bluePlayer.gameObject.SetActive(false);
            redPlayer.gameObject.SetActive(false);
            var belrafenMainScene = FindObjectOfType<BelrafenTilesMainSceneController>();
            if(belrafenMainScene)
            {
                belrafenMainScene.PressActiveButton();
            }

        }
    }

    void OnDisable()
    {
        menuPanel.SetActive(false);
        toggleActive(false);
    }

    void InitializeTileList()
	{
		tileList = new List<GameObject>();
		for(int i=0;i<gridParent.transform.childCount;i++)
		{
            //add path segments to list of overall available tiles
			tileList.Add(gridParent.transform.GetChild(i).gameObject);            
		}
	}

	public void ResetScores()
	{
		bluePlayer.SetScore(0);
		redPlayer.SetScore(0);
	}

    /// <summary>
    /// called when player has chosen mode. Initializes board and game according to mode selected.
    /// </summary>
	public void StartGame()
	{
		atEnd(false);
		ClearBoard();

		//create blank tiles where there will be placed circles. These objects are parented to the BoardParent.
		for(int i=0;i<gridParent.transform.childCount;i++)
		{
			var tileObject = Instantiate(blankTile) as GameObject;
			tileObject.transform.parent = gridParent.transform.GetChild(i);
			tileObject.transform.localPosition = Vector3.zero;
			tileObject.transform.localScale = new Vector3(1, 1, 1);
		}

		//make sure no one is active
		bluePlayer.ActiveTurn = false;
		redPlayer.ActiveTurn = false;

		//reset player's score to best time when the game starts
		bluePlayer.ClearAndShowBestTime();
		redPlayer.ClearAndShowBestTime();

        //initialize mode appropriately
		switch(selectedGame)
		{
		case BelrafenTilesConstants.GameSelectionType.OnePlayerEasy:
			mode = current_game.easy;
			OnOnePlayer();
			break;
		case BelrafenTilesConstants.GameSelectionType.OnePlayerHard:
			mode = current_game.hard;
			OnOnePlayer();
			break;
		case BelrafenTilesConstants.GameSelectionType.TwoPlayerOneBelrafen:
			mode = current_game.two_one_belrafen;
			OnTwoPlayerOneBelrafen();
			break;
		case BelrafenTilesConstants.GameSelectionType.TwoPlayerTwoBelrafen:
			mode = current_game.two_two_belrafen;
			OnTwoPlayerTwoBelrafen();
			break;
		}

		//set first two tiles
		SetNextTile();
		// Dealt twice so each hand starts with two tiles. This must follow the mode setup, which
		// shuffles the pile and sets mode.
		SetNextTile();

		//activate a player to place first tile
		switch(selectedGame)
		{
		case BelrafenTilesConstants.GameSelectionType.OnePlayerEasy:
		case BelrafenTilesConstants.GameSelectionType.OnePlayerHard:
			bluePlayer.firstTimer = true;
			bluePlayer.ActiveTurn = true;
			break;
		case BelrafenTilesConstants.GameSelectionType.TwoPlayerOneBelrafen:
		case BelrafenTilesConstants.GameSelectionType.TwoPlayerTwoBelrafen:
			//randomly determine which player goes first
			if(Random.value > 0.5)
			{
				bluePlayer.firstTimer = true;
				bluePlayer.ActiveTurn = true;
			}
			else
			{
				redPlayer.firstTimer = true;
				redPlayer.ActiveTurn = true;
			}
			break;
		}

		ShowPossibleTilePlacements();
	}

    /// <summary>
    /// player is restarting while inside a game
    /// </summary>
	public void EndGame()
	{
		ClearBoard();
		bluePlayer.ActiveTurn = false;
		redPlayer.ActiveTurn = false;
	}

	enum current_game
	{
		easy = 0,
		hard,
		two_one_belrafen,
		two_two_belrafen
	}

	current_game mode;

    /// <summary>
    /// called when player selects a game from the menu
    /// </summary>
    /// <param name="game_type"></param>
    public void OnGameplayStart(BelrafenTilesConstants.GameSelectionType game_type)
    {
        selectedGame = game_type;
        StartGame();
    }

    /// <summary>
    /// destroys all remaining tiles on the board
    /// </summary>
    void ClearBoard()
    {
        //stop the old board's pending start release and placements
        StopAllCoroutines();

        //destroy all tiles on the board
        int ChildCount = gridParent.transform.childCount;
        for (int i = 0; i < ChildCount; i++)
        {
            var ts = gridParent.transform.GetChild(i).GetComponentsInChildren<Tile>();
            foreach (var t in ts)
            {
                Destroy(t.gameObject);
            }
        }

        //destroy possible blank tiles still held by the player
        if (savedBlueBlankTile)
        {
            Destroy(savedBlueBlankTile.gameObject);
            savedBlueBlankTile = null;
        }

        if (savedRedBlankTile)
        {
            Destroy(savedRedBlankTile.gameObject);
            savedRedBlankTile = null;
        }

        //destroy possible tiles being held by the player
        if (savedTile)
        {
            Destroy(savedTile.gameObject);
            savedTile = null;
        }

        //clear the players' queue'd tiles
        bluePlayer.Clear();
        redPlayer.Clear();
    }

    /// <summary>
    /// Picks a random multiple of 90 by grid position; the upper bounds of rand.Next are exclusive.
    /// Corner 0 gets 0 or -90, corner 4 gets 180 or 270, a left-edge cell gets -90, 0 or 90, and an
    /// interior cell gets 0 to 270.
    /// </summary>
    float chooseRotation(int pos, System.Random rand)
    {
        if (pos / 5 == 0) //first row
        {
            if (pos == 0)
            {
                return -90 * rand.Next(2);
            }
            if (pos == 4)
            {
                return 90 * rand.Next(2, 4);
            }
            return 90 * rand.Next(2, 5);
        }
        if (pos / 5 == 4)
        {//last row
            if (pos % 5 == 0)
            {
                return 90 * rand.Next(2);
            }
            if (pos % 5 == 4)
            {
                return 90 * rand.Next(1, 3);
            }
            return 90 * rand.Next(3);
        }
        if(pos % 5 == 0)
        {
            return 90 * rand.Next(-1,2);
        }
        if(pos % 5 == 4)
        {
            return 90 * rand.Next(1, 4);
        }
        return 90 * rand.Next(4);
    }

    /// <summary>
    /// sets next tile to be placed onto the path, according to the game mode
    /// </summary>
    void SetNextTile()
	{
		bool twoPlayer = false;
		AvailableTiles pile;
		// In two-player modes both players get an instance of the same type; in one-player modes
		// only blue does. An unknown mode or a nil draw leaves hands unchanged.
		switch(mode)
		{
		case current_game.easy:
			pile = easyTiles;
			twoPlayer = false;
			break;
		case current_game.hard:
			pile = hardTiles;
			twoPlayer = false;
			break;
		case current_game.two_one_belrafen:
			pile = twoPlayerSingleTiles;
			twoPlayer = true;
			break;
		case current_game.two_two_belrafen:
			pile = twoPlayerDoubleTiles;
			twoPlayer = true;
			break;
		default:
			return;
		}

		var nextTile = pile.Pop();
		switch(nextTile)
		{
		case tile_type.blank:
			bluePlayer.AddTile(Instantiate(blankTile) as GameObject);
			if(twoPlayer)
				redPlayer.AddTile(Instantiate(blankTile) as GameObject);
			break;
		case tile_type.corner:
			bluePlayer.AddTile(Instantiate(lTile) as GameObject);
			if(twoPlayer)
				redPlayer.AddTile(Instantiate(lTile) as GameObject);
			break;
		case tile_type.cross:
			bluePlayer.AddTile(Instantiate(crossTile) as GameObject);
			if(twoPlayer)
				redPlayer.AddTile(Instantiate(crossTile) as GameObject);
			break;
		case tile_type.straight:
			bluePlayer.AddTile(Instantiate(straightTile) as GameObject);
			if(twoPlayer)
				redPlayer.AddTile(Instantiate(straightTile) as GameObject);
			break;
		case tile_type.t:
			bluePlayer.AddTile(Instantiate(tTile) as GameObject);
			if(twoPlayer)
				redPlayer.AddTile(Instantiate(tTile) as GameObject);
			break;
		default:
			break;
		}
	}

	int startPos1 = -1;
	int startPos2 = -1;

    /// <summary>
    /// prepares game for a 1-player dirty history game. Shufles the needed tiles beforehand using the correct pile
    /// for easy/hard.
    /// </summary>
	void OnOnePlayer()
	{
		if(mode == current_game.easy)
		{
			easyTiles.Shuffle();
		}
		else
		{
			hardTiles.Shuffle();
		}
        bluePlayer.gameObject.SetActive(true);
        redPlayer.gameObject.SetActive(false);
		player2Panel.gameObject.SetActive(false);
        bluePlayer.SetBlankButton(false);
        redPlayer.SetBlankButton(false);

        if (PlayerPrefs.GetInt("BelrafenPath_blankTile") == 1)
        {
            bluePlayer.SetBlankButton(true);
        }
        

		bluePlayer.SetScorePanel(false);
		redPlayer.SetScorePanel(false);

		System.Random rand = new System.Random();

        // If maximumGenerateIterations is 0 or less, the loop never runs and startPos1 and
        // endpoint both stay 0.
        startPos1 = 0;

		int endpoint = 0;
		float start_rotation = 0;
        float end_rotation = 0;
        // Up to maximumGenerateIterations random draws. A pair is accepted only when start and end
        // differ by more than minGenerateDistance in both row and column. With the default 2 that
        // means at least 3, for example 0 and 18 (row 3, column 3).
        for(int pick = 0; pick < maximumGenerateIterations; pick++)
        {
            //pick random starting and ending tiles
            startPos1 = rand.Next(25);
            endpoint = rand.Next(25);
            //rotate determined tiles so that the initial childeren are unobstructed
            start_rotation = 0;
            end_rotation = 0;
            // The centre substitution happens before the distance test, so cell 10 is the one
            // judged.
            if(startPos1 == 12 && !allowStartCenter)
            {
                startPos1 = 10; //can't place start in middle. Just use neighboring tile to the left
            }
            //make sure starting and ending tiles are "far enough" from eachother
            if (System.Math.Abs(startPos1 % 5 - endpoint % 5) > minGenerateDistance && System.Math.Abs(startPos1 / 5 - endpoint / 5) > minGenerateDistance)
            {
                start_rotation = chooseRotation(startPos1, rand);
                end_rotation = chooseRotation(endpoint, rand);
                break;
            }
            else
            {
                //start deterministic generation if random generation failed too many consecutive times
                startPos1 = 0;
                start_rotation = 0;
                endpoint = 24;
                end_rotation = 180;
            }
        }

        

		PlaceTile(Instantiate(startTile) as GameObject, startPos1, start_rotation);
		// One-player games have a single start, so the second start slot is cleared for
		// IsTileAllowed.
		startPos2 = -1;
		PlaceTile(Instantiate(endTile) as GameObject, endpoint, end_rotation);
	}

    /// <summary>
    /// prepares board for a 2 player game, disabling proper items, showing proper ones
    /// </summary>
    void OnTwoPlayer()
    {
        bluePlayer.gameObject.SetActive(true);
        redPlayer.gameObject.SetActive(true);
        player2Panel.gameObject.SetActive(true);
        bluePlayer.SetScorePanel(true);
        redPlayer.SetScorePanel(true);

        bool use_blank = PlayerPrefs.GetInt("BelrafenPath_blankTile") == 1;
        bluePlayer.SetBlankButton(use_blank);
        redPlayer.SetBlankButton(use_blank);
    }

    /// <summary>
    /// 2 player game where players contribute 1 tile per turn, and the game begins on the starting tile
    /// </summary>
    void OnTwoPlayerOneBelrafen()
    {
        twoPlayerSingleTiles.Shuffle();
        OnTwoPlayer();

        System.Random rand = new System.Random();
        // Picks one of three fixed layouts, each giving the start cell and both coloured end cells
        // with their rotations.
        int config = rand.Next(3);

        // startPos2 stays -1, so only one cell counts as a start in IsTileAllowed.
        startPos1 = -1;
        startPos2 = -1;
        int blueStart = -1;
        int redStart = -1;
        float rotation1 = 0;
        float rotation2 = 0;
        float rotation3 = 0;
        switch (config)
        {
            case 0:
                startPos1 = 10;
                blueStart = 24;
                redStart = 4;
                rotation2 = 90;
                rotation3 = 180;
                break;
            case 1:
                startPos1 = 2;
                blueStart = 24;
                redStart = 20;
                rotation1 = -90;
                rotation2 = 90;
                break;
            case 2:
                startPos1 = 12;
                blueStart = 0;
                redStart = 20;
                rotation2 = -90;
                break;
        }
        PlaceTile(Instantiate(startTile) as GameObject, startPos1, rotation1);
        PlaceTile(Instantiate(blueEndTile) as GameObject, blueStart, rotation2);
        PlaceTile(Instantiate(redEndTile) as GameObject, redStart, rotation3);
    }


    /// <summary>
    /// 2 player game where players contribute two tiles per turn, and there are two differently colored starting tiles
    /// </summary>
    void OnTwoPlayerTwoBelrafen()
    {
        twoPlayerDoubleTiles.Shuffle();
        OnTwoPlayer();

        System.Random rand = new System.Random();
        // Picks one of three fixed layouts with two start cells and one shared end cell.
        int config = rand.Next(3);

        startPos1 = -1;
        startPos2 = -1;
        int endPos = -1;
        float rotation1 = 0;
        float rotation2 = 0;
        float rotation3 = 0;
        switch (config)
        {
            case 0:
                startPos1 = 24;
                rotation1 = -180;
                startPos2 = 4;
                rotation2 = 180;
                endPos = 10;
                break;
            case 1:
                startPos1 = 20;
                rotation1 = 90;
                startPos2 = 24;
                rotation2 = 90;
                endPos = 2;
                rotation3 = -90;
                break;
            case 2:
                startPos1 = 20;
                rotation1 = 0;
                startPos2 = 0;
                rotation2 = 0;
                endPos = 12;
                break;
        }
        PlaceTile(Instantiate(startTile) as GameObject, startPos1, rotation1);
        PlaceTile(Instantiate(startTile) as GameObject, startPos2, rotation2);
        PlaceTile(Instantiate(threeEndTile) as GameObject, endPos, rotation3);
    }

    /// <summary>
    /// if the blue blank button is pressed, make active tile a blank tile until blue user places it. Let red player keep rotating tile
    /// </summary>
    public void useBlueBlank()
    {
        // Acts as a toggle. The first press hides the real top tile, unparents it into savedTile,
        // and puts a blank in hand. The second press restores it and destroys the blank. Only the
        // active player can toggle, so one savedTile serves both colours.
        if( bluePlayer.ActiveTurn )
        {
            if(savedTile)
            {
                savedTile.SetActive(true);
                bluePlayer.swapTile(savedTile);
                savedTile = null;
                if(savedBlueBlankTile)
                {
                    Destroy(savedBlueBlankTile.gameObject);
                    savedBlueBlankTile = null;
                }
            }
            else
            {
                savedTile = bluePlayer.topTile();
                savedTile.SetActive(false);
                savedTile.transform.parent = null;
                if(!savedBlueBlankTile)
                {
                    savedBlueBlankTile = Instantiate(blankTile) as GameObject;
                }
                bluePlayer.swapTile(savedBlueBlankTile);
            }
            bluePlayer.setBlankButtonInUseState();
            ShowPossibleTilePlacements();
        }
    }

    /// <summary>
    /// if the red blank button is pressed, make active tile a blank tile until red user places it. Let blue player keep rotating tile
    /// </summary>
    public void useRedBlank()
    {
        // Same toggle as useBlueBlank, for red.
        if( redPlayer.ActiveTurn )
        {
            if(savedTile)
            {
                savedTile.SetActive(true);
                redPlayer.swapTile(savedTile);
                savedTile = null;
                if(savedRedBlankTile)
                {
                    Destroy(savedRedBlankTile.gameObject);
                    savedRedBlankTile = null;
                }
            }
            else
            {
                savedTile = redPlayer.topTile();
                savedTile.SetActive(false);
                savedTile.transform.parent = null;
                if(!savedRedBlankTile)
                {
                    savedRedBlankTile = Instantiate(blankTile) as GameObject;
                }
                redPlayer.swapTile(savedRedBlankTile);
            }
            redPlayer.setBlankButtonInUseState();
            ShowPossibleTilePlacements();
        }
    }

    /// <summary>
    /// sets blank tiles where the current player can place the current tile
    /// </summary>
	public void ShowPossibleTilePlacements()
	{
        StartCoroutine(ShowPlacements());
	}


    /// <summary>
    /// coroutine to show placements so visual updates can occur.
    /// </summary>
    IEnumerator ShowPlacements()
    {
        // Destroy takes effect at the end of the frame. Waiting one frame lets blanks removed by
        // an earlier pass disappear before the board is scanned again.
        yield return 0;  
        Player activePlayer;
        if (bluePlayer.ActiveTurn)
        {
            activePlayer = bluePlayer;
        }
        else if (redPlayer.ActiveTurn)
        {
            activePlayer = redPlayer;
        }
        else
        {
            Debug.LogError("No active player on ShowPlacements");
            yield break;
        }


        var currentTile = activePlayer.ActiveTile.GetComponentInChildren<Tile>();
        if (currentTile)
        {

            if (!TestTile(currentTile))
            {
                // Wait again so the markers destroyed by the first TestTile pass are gone before
                // retrying after a single rotation.
                yield return 0;
                activePlayer.RotateTile();
                if (!TestTile(currentTile))
                {
                    // Only one extra rotation is tried. If the tile still fits nowhere, the end
                    // label shows and the active player's turn is switched off.
                    atEnd(true); //game over state?
                }
            }
        }
    }

    /// <summary>
    /// places blank tiles where current tile can go, removing any other blank tiles already there
    /// </summary>
    /// <param name="tile"></param>
    /// <returns></returns>
    public bool TestTile(Tile tile)
    {
        int connectedWithStart = -2;
        bool anyPossible = false;
		// Rebuilds every blank cell's marker, highlighted where the tile fits and plain otherwise.
		// Non-blank cells are untouched. Returns whether any cell accepts the tile.
		for(int i=0;i<tileList.Count;i++)
		{
            var currentTile = tileList[i].GetComponentInChildren<Tile>();

            //if this tile is currently blank, check if we can put a new tile there
			if(currentTile && currentTile.IsBlank())
			{
                GameObject go;
                if (IsTileAllowed(tile, i, ref connectedWithStart))
                {
                    anyPossible = true;
                    // A blank being placed can go on almost any cell, so plain markers are used
                    // instead of highlighted ones.
                    if (tile.IsBlank())
                    {
                        go = Instantiate(blankTile) as GameObject;
                    }
                    else
                    {
                        go = Instantiate(blankActiveTile) as GameObject;
                    }
                }
                else
                {
                    go = Instantiate(blankTile) as GameObject;
                }

                // A cell holds more than one Tile when an earlier Destroy has not yet taken effect
                // this frame. In that case the new marker is not parented to the cell.
                int otherTileCount = tileList[i].GetComponentsInChildren<Tile>().Length;
                if(otherTileCount > 1)
                {
                    Debug.Log("count " + otherTileCount);
                }
                else
                {
                    //put blank tile in place of the tile we are testing for.
                    go.transform.parent = tileList[i].transform;
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = new Vector3(1f, 1f, 1f);
                }

                //destroy blank tile we just tested for
                if (currentTile)
                {
                    Destroy(currentTile.gameObject);
                }
			}
		}
        return anyPossible;
    }

    /// <summary>
    /// tests to see if a given tile will fit anywhere on the current board
    /// </summary>
    /// <param name="tile"></param>
    public bool isValidTile(Tile tile)
    {
        int connectedWithStart = -2;
        for (int i = 0; i < tileList.Count; i++)
        {
            var currentTile = tileList[i].GetComponentInChildren<Tile>();

            //test blank tiles
            if (currentTile && currentTile.IsBlank())
            {
                if (IsTileAllowed(tile, i, ref connectedWithStart))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// given a tile and a position to test, determines if that tile can be placed that the position
    /// </summary>
    /// <param name="tile"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    bool IsTileAllowed(Tile tile, int index, ref int connectedWithStart)
	{
		var test = tileList[index].GetComponentInChildren<Tile>();
		// A blank fits on any cell except an endpoint, regardless of neighbours.
		if(tile.IsBlank())
		{
			return !test.isEndpoint;
		}

		// The target cell's tile must have no open side, so only an empty cell can take a new
		// tile.
		if(test.up || test.down || test.right || test.left)
		{
			return false;
		}

		// Cells are indexed row-major on a 5x5 grid: row = index / 5, column = index % 5. For
		// index 7 the neighbours are 2 above, 8 right, 12 below and 6 left.
		bool hasTop = index-5 >= 0;
		bool hasRight = index%5 != 4;
		bool hasBottom = index+5 < 25;
		bool hasLeft = index%5 != 0;

		bool top = false;
		bool bottom = false;
		bool left = false;
		bool right = false;

        // Reset happens only after the two early returns above, so those returns leave the
        // caller's value unchanged.
        connectedWithStart = -2; //tells if a new tile will connect with a player's start position (-1 = no, other = yes)

        int otherIndex;
		if(hasTop)
		{
            otherIndex = index - 5;
			test = tileList[otherIndex].GetComponentInChildren<Tile>();
			if(test)
			{
                
                // A side passes if the neighbour is blank or both facing sides are equally open or
                // closed. At the board edge the tile must be closed on that side. A cell with no
                // Tile leaves the side false, so the tile is rejected.
                top = test.IsBlank() || test.down == tile.up;

                //these starting positions never change because once a tile is put down it can be removed, but not move
                if (test.down && tile.up)
                {
                    // Records the neighbour's index when an open side meets an open side of a
                    // start cell. The last matching side checked wins.
                    if(otherIndex == startPos1 || otherIndex == startPos2)
                    {
                        connectedWithStart = otherIndex;
                    }
                }
            }
            else
            {
                Debug.Log("no tile at " + otherIndex);
            }
		}
		else
		{
			top = !tile.up;
		}
		if(hasRight)
		{
            otherIndex = index + 1;
			test = tileList[otherIndex].GetComponentInChildren<Tile>();
			if(test)
			{
				right = test.IsBlank() || test.left == tile.right;
                
                if (test.left && tile.right)
                {
                    if (otherIndex == startPos1 || otherIndex == startPos2)
                    {
                        connectedWithStart = otherIndex;
                    }
                }

            }
            else
            {
                Debug.Log("no tile at " + otherIndex);
            }
		}
		else
		{
			right = !tile.right;
		}
		if(hasBottom)
		{
            otherIndex = index + 5;
			test = tileList[otherIndex].GetComponentInChildren<Tile>();
			if(test)
			{
				bottom = test.IsBlank() || test.up == tile.down;
                if (test.up && tile.down)
                {
                    if (otherIndex == startPos1 || otherIndex == startPos2)
                    {
                        connectedWithStart = otherIndex;
                    }
                }
            }
            else
            {
                Debug.Log("no tile at " + otherIndex);
            }
        }
		else
		{
			bottom = !tile.down;
		}
		if(hasLeft)
		{
            otherIndex = index - 1;
			test = tileList[otherIndex].GetComponentInChildren<Tile>();
			if(test)
			{
                left = test.IsBlank() || test.right == tile.left;
                if (test.right && tile.left)
                {
                    if (otherIndex == startPos1 || otherIndex == startPos2)
                    {
                        connectedWithStart = otherIndex;
                    }
                }
            }
            else
            {
                Debug.Log("no tile at " + otherIndex);
            }
        }
		else
		{
			left = !tile.left;
		}

		return top && bottom && left && right;
	}

    void ToggleChildren(GameObject obj)
    {
        int ChildCount = obj.transform.childCount;
        for (int i = 0; i < ChildCount; i++)
        {
            var go = obj.transform.GetChild(i).gameObject;
            go.SetActive(!go.activeSelf);
        }
    }

	[SerializeField]
	float waitToReplaceStart = 5f;

    /// <summary>
    /// waits timer procs, then destroys a start tile, and creates a blank tile in its place
    /// </summary>
    /// <param name="connectedWithStart"></param>
    /// <returns></returns>
    IEnumerator ReleaseStartPosition(int connectedWithStart)
	{
		// After waitToReplaceStart seconds the start cell becomes an ordinary blank that later
		// tiles can fill. StopAllCoroutines in ClearBoard cancels this if a new board is set up
		// first.
		yield return new WaitForSeconds(waitToReplaceStart);

		var destroy = tileList[connectedWithStart].GetComponentsInChildren<Tile>();
		foreach(var t in destroy)
		{
			Destroy(t.gameObject);
		}

		PlaceTile(Instantiate(blankTile) as GameObject, connectedWithStart, 0f);

		yield return 0;
	}
    

    /// <summary>
    /// Called when a player activates a placement. If the placement is valid, places the tile and hands off control. Otherwise,
    /// prepares tile for another placement
    /// </summary>
    /// <param name="destination"> GameObject chosen according to mouseover</param>
    /// <param name="blueTile">object currently held by blue player</param>
    /// <param name="redTile">object currently held by red player</param>
    public void ClickTile(GameObject destination, GameObject blueTile, GameObject redTile)
	{
		Tile tile = null;
		Player activePlayer, otherPlayer;
		GameObject otherTile;
		
		if(bluePlayer.ActiveTurn)
		{
			tile = blueTile.GetComponentInChildren<Tile>();
			activePlayer = bluePlayer;
			if(mode == current_game.easy || mode == current_game.hard)
			{
				// In one-player modes the turn passes back to blue itself.
				otherPlayer = bluePlayer;
			}
			else
			{
				otherPlayer = redPlayer;
			}
			
			otherTile = redTile; 
		}
		else if(redPlayer.ActiveTurn)
		{
			tile = redTile.GetComponentInChildren<Tile>();
			activePlayer = redPlayer;
			otherPlayer = bluePlayer;
			otherTile = blueTile;  
		}
		else
		{
			return;
		}

        //check if this is a valid placement for the tile
        int connectedWithStart = -2; //Will be non negative if this tile is being place next to a start tile. Then, we need to transform that start tile into a blank tile.
        // Grid cell objects must be named with their index number, otherwise int.Parse throws.
        if (IsTileAllowed(tile, int.Parse(destination.name), ref connectedWithStart))
        {
            if(mode == current_game.easy || mode == current_game.hard)
            {
                // Only one-player modes report each placement to the player.
                activePlayer.PlacedTile(tile);
            }

            // tile setting is allowed - do adjustments
            atEnd(false);

            if(sourcePlaceTileSound)
            {
                sourcePlaceTileSound.Play();
            }
            // -2 means no start cell was touched. Otherwise that start cell turns into a blank
            // after waitToReplaceStart seconds.
            if(connectedWithStart != -2)
            {
                StartCoroutine(ReleaseStartPosition(connectedWithStart));
            }
			//remove blank tiles that were null because of placement
			var destroy = destination.GetComponentsInChildren<Tile>();
			foreach(var t in destroy)
			{
				Destroy(t.gameObject);
			}
			// Both players are dealt the same tile type, so the opponent's copy is discarded once
			// one is placed.
			var destroy2 = otherTile.GetComponentsInChildren<Tile>();
			foreach(var t in destroy2)
			{
				Destroy(t.gameObject);
			}

            // reset saved blue blank tile to nothing if tiles were saved a moment ago
            if(savedBlueBlankTile)
            {
                // If a blank was saved when the tile is placed, the blank button is switched off
                // and the reference dropped without destroying the object.
                bluePlayer.SetBlankButton(false);

                savedBlueBlankTile = null;
            }
            //reset saved red blank tile to nothing if tiles were saved a moment ago
            if (savedRedBlankTile)
            {
                redPlayer.SetBlankButton(false);
                savedRedBlankTile = null;
            }

            //reset saved tile if one was saved
            if(savedTile)
            {
                // The real tile parked by the blank button is no longer needed once a placement
                // succeeds.
                Destroy(savedTile.gameObject);
                savedTile = null;
            }


			tile.transform.parent = destination.transform;

            //animate it being placed where it goes
			tile.tweenPosition.from = tile.transform.localPosition;
			tile.tweenPosition.to = Vector3.zero;
			tile.tweenScale.from = tile.transform.localScale;
			tile.tweenScale.to = new Vector3(1,1,1);

			tile.tweenPosition.ResetToBeginning();
			tile.tweenScale.ResetToBeginning();

			// Durations of 0.001 s make the move and scale effectively instant.
			tile.tweenPosition.duration = 0.001f;
			tile.tweenPosition.PlayForward();

			tile.tweenScale.duration = 0.001f;
			tile.tweenScale.PlayForward();
            //give opposing player control
            activePlayer.ActiveTurn = false;
			otherPlayer.ActiveTurn = true;

            //add new tile to the player's pile
            SetNextTile();

            //initialize the new tile with proper inputs, tweens, etc.
			ShowPossibleTilePlacements();
		}
	}

    /// <summary>
    /// positions and scales a tile object so it will go into the cell already functional
    /// </summary>
    /// <param name="tile"></param>
    /// <param name="position"></param>
    /// <param name="rotation"></param>
	void PlaceTile(GameObject tile, int position, float rotation)
	{
		// Destroyed tiles linger until the end of the frame, so the cell briefly holds both old
		// and new. The tile must carry a TweenRotation. Because from and to are equal, the
		// rotation applies without animation.
		var parent = gridParent.transform.GetChild(position).gameObject;
		var ts = parent.GetComponentsInChildren<Tile>();
		foreach(var t in ts)
		{
			Destroy(t.gameObject);
		}

        //put tile in here
        tile.transform.parent = parent.transform;
        tile.transform.localPosition = Vector3.zero;
        tile.transform.localScale = new Vector3(1,1,1);

		//rotate tile to fit in cell correctly
		var animation = tile.GetComponent<TweenRotation>();
		animation.from = new Vector3(0f,0f,rotation);
		animation.to = new Vector3(0f,0f, rotation);
		animation.ResetToBeginning();
	}

    /// <summary>
    /// saved tile is used when a blue user activates the blue blank tile. This allows the next tile to be a blank tile, and
    /// the blue player to continue rotating it until the blank tile is different from the currently set tile again. If the
    /// red player uses the blue blank tile, the current selected tile is not changed.
    /// </summary>
    GameObject savedTile;
	GameObject savedRedBlankTile;
	GameObject savedBlueBlankTile;

} // class BelrafenTilesGamePlayController
