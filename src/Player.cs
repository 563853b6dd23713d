using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Random = System.Random;

public class Player : MonoBehaviour
{

    [SerializeField] private BelrafenTilesGamePlayController gameController;
    [SerializeField] private GameObject scorePanel;

    [SerializeField] private GameObject showActive;
    [SerializeField] private GameObject showInactive;

    [SerializeField] private GameObject dotted;

    [SerializeField] private GameObject blankButton;

    private List<GameObject> current_tiles = new List<GameObject>();
    private int score = 0;
    private bool is_my_turn = false;
    [SerializeField] private float timer;

    public bool firstTimer;

    [SerializeField] private GameObject activeTile;
    [SerializeField] private GameObject nextTile;
    [SerializeField] private List<GameObject> scoreLights;
    [SerializeField] private List<GameObject> scoreLightsOff;

    [SerializeField] private UILabel timerLabel;
    [SerializeField] private GameObject gridTiles;
    [SerializeField] private GameObject usedTime;


    private float lastTimeSet = 0;
    private int singleScore = 0;
    private bool blankAvailable = true;

    // Use this for initialization
    void OnEnable()
    {
        // GetInt returns 0 when the key is missing, so with no stored best the score is clamped to
        // 0 and no off-lights show.
        int previousBest = PlayerPrefs.GetInt("BelrafenPath_score");
        if (score > previousBest)
        {
            // SetScore(previousBest) passes the check there and stores the best itself, which
            // clamps the score down to it.
            SetScore(previousBest);
        }

        for (int i = 0; i < scoreLightsOff.Count; i++)
        {
            // There is one off-light per point of the stored best. For example, a best of 3 turns
            // on lights 0 to 2.
            scoreLightsOff[i].SetActive(i < previousBest);
        }
    }

    void OnDisable()
    {
        current_tiles.Clear();
    }


    IEnumerator BeginTimer()
    {
        // A timeout of 0 or less keeps the loop below running until the coroutine is stopped, and
        // no auto-play follows.
        float TimerSeconds = PlayerPrefs.GetInt("BelrafenPath_timeout");
        if (firstTimer)
        {
            // The first turn always gets 60 seconds whatever the setting is. Later turns use the
            // stored timeout.
            timer = 60;
            firstTimer = false;
        }
        else
        {
            timer = TimerSeconds;
        }
        lastTimeSet = timer;
        float current_time = Time.time;
        while (timer > 0 || TimerSeconds <= 0)
        {
            yield return new WaitForSeconds(.2f);
            // The timer is reduced by the real time elapsed rather than by 0.2, because a wait can
            // last longer than requested.
            timer -= (Time.time - current_time);
            current_time = Time.time;
        }
        if (TimerSeconds > 0)
        {
            // When time runs out, this sends OnClick to a random grid child every frame until
            // something ends the turn.
            Random rand = new Random();
            while (is_my_turn)
            {
                gridTiles.transform.GetChild(rand.Next(gridTiles.transform.childCount)).gameObject.SendMessage("OnClick");
                yield return 0;
            }
        }
    }

    void Update()
    {
        if (is_my_turn)
        {
            timerLabel.text = Mathf.Round(timer).ToString();
        }
    }

    public void RotateTile()
    {
        var t = activeTile.GetComponentInChildren<Tile>();
        if (t == null)
        {
            return;
        }

        // The tile turns right up to four times, stopping at the first valid orientation. Reaching
        // 4 means all four failed and the tile is back at its starting orientation.
        int i;
        for (i = 0; i < 4; i++)
        {
            t.RotateRight();
            if (gameController.isValidTile(t))
            {
                break;
            }
        }
        if (i == 4)
        {
            gameController.atEnd(true);
        }
    }

    public void IncrementScore()
    {
        SetScore(score + 1);
    }

    /// <summary>
    /// Sets the score of the player
    /// </summary>
    /// <param name="score">The score to be set</param>
    public void SetScore(int score)
    {
        int previousBest = PlayerPrefs.GetInt("BelrafenPath_score");

        // Every score change also clears the per-turn points label.
        ClearAndShowBestTime();
        if (score > previousBest)
        {
            // A score above the stored best is not kept. The controller resets the scores instead.
            gameController.ResetScores();
            return;
        }

        // The check above keeps score at most previousBest here, so non-negative values pass
        // through unchanged. For example, best 5 and score 3 gives 3.
        this.score = score % (previousBest + 1);
        for (int i = 0; i < scoreLights.Count; i++)
        {
            // Light i is on when i < score, so a score of 2 lights 0 and 1.
            if (i >= this.score)
            {
                scoreLights[i].SetActive(false);
            }
            else
            {
                scoreLights[i].SetActive(true);
            }
        }

        for (int i = 0; i < scoreLightsOff.Count; i++)
        {
            scoreLightsOff[i].SetActive(i < previousBest);
        }
    }

    /// <summary>
    /// sets the active state of the player's score panel
    /// </summary>
    /// <param name="active">the active value to be set to the score panel</param>
    public void SetScorePanel(bool active)
    {
        scorePanel.SetActive(active);
    }

    /// <summary>
    /// sets the active state of the blank button on the players panel
    /// </summary>
    /// <param name="active"></param>
    public void SetBlankButton(bool active)
    {
        // Availability is remembered even off-turn, but visibility changes only during this
        // player's turn. The ActiveTurn setter reapplies it.
        blankAvailable = active;

        if (blankAvailable && is_my_turn)
        {
            blankButton.gameObject.SetActive(true);
        }
        else if (!blankAvailable && is_my_turn)
        {
            blankButton.gameObject.SetActive(false);
        }

        if (blankAvailable)
        {
            // This restores the "use" sprite pair, undoing any swap made by
            // setBlankButtonInUseState.
            UIButton btn = blankButton.GetComponent<UIButton>();
            btn.normalSprite = "use_blank_button";
            btn.pressedSprite = "do_not_use_blank_button";
        }
    }

    /// <summary>
    /// Hooked to a the blank button when is pressed to update that it's active for this game
    /// </summary>
    public void setBlankButtonInUseState()
    {
        // Swaps the normal and pressed sprites, so a second call restores them.
        UIButton btn = blankButton.GetComponent<UIButton>();
        string normal = btn.normalSprite;
        string pressed = btn.pressedSprite;
        btn.normalSprite = pressed;
        btn.pressedSprite = normal;
    }

    /// <summary>
    /// place the currently selected tile at the target destination
    ///
    /// </summary>
    /// <param name="destination">Tile holder that the player has chosen to place the tile</param>
    public void PlaceTile(Tile destination)
    {
        if (is_my_turn)
        {
        }
    }

    /// <summary>
    /// adds a tile to the players currently held tiles
    /// </summary>
    /// <param name="obj">game object of the tile to be added to the player</param>
    public void AddTile(GameObject obj)
    {
        current_tiles.Add(obj);

        //if the list contains more than 2 tiles, remove all outside of the 2 desired tiles
        if (current_tiles.Count > 2)
        {
            current_tiles.RemoveAt(0);
        }

        //if the the list contains at least 1 tile animate it to the active spot
        if (current_tiles.Count > 0)
        {
            // Reparenting keeps the world position, so the local position becomes the offset from
            // the active slot. The tween then slides the tile in from there. The very first tile
            // starts at zero and does not move.
            current_tiles[0].transform.parent = activeTile.transform;

            Tile tileToAnim = current_tiles[0].GetComponent<Tile>();
            tileToAnim.tweenPosition.from = (current_tiles.Count > 1) ? tileToAnim.gameObject.transform.localPosition : Vector3.zero;
            tileToAnim.tweenPosition.to = Vector3.zero;

            current_tiles[0].transform.localScale = new Vector3(1, 1, 1);

            tileToAnim.tweenPosition.ResetToBeginning();
            tileToAnim.tweenPosition.PlayForward();
        }

        //if the list cotains a 2nd tile animate it to the next spot
        if (current_tiles.Count > 1)
        {
            current_tiles[1].transform.parent = nextTile.transform;
            current_tiles[1].transform.localPosition = Vector3.zero;
            current_tiles[1].transform.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Simple hook prebaked for the tiliy used once function in the game
    /// </summary>
    /// <param name="savedTile"></param>
    public void swapTile(GameObject savedTile)
    {
        savedTile.transform.parent = activeTile.transform;
        savedTile.transform.localPosition = Vector3.zero;
        savedTile.transform.localScale = new Vector3(1, 1, 1);
        // The previous active object is only replaced in the list. It is not destroyed here.
        current_tiles[0] = savedTile;
    }

    /// <summary>
    /// gets the top most tile that the player has
    /// </summary>
    /// <returns>the top most tile</returns>
    public GameObject topTile()
    {
        // This throws when no tile is held.
        return current_tiles[0];
    }

    public bool ActiveTurn
    {
        get
        {
            return is_my_turn;
        }
        set
        {
            is_my_turn = value;
            if (is_my_turn)
            {
                showActive.SetActive(true);
                showInactive.SetActive(false);
                // Started by name so that StopCoroutine("BeginTimer") can stop it, which also ends
                // random auto-play.
                StartCoroutine("BeginTimer");
                float TimerSeconds = PlayerPrefs.GetInt("BelrafenPath_timeout");
                // Only a stored timeout of -1 keeps the countdown label hidden.
                if (TimerSeconds != -1)
                {
                    timerLabel.gameObject.SetActive(true);
                }
                dotted.gameObject.SetActive(true);
                if (blankAvailable)
                {
                    SetBlankButton(true);
                }
            }
            else
            {
                showActive.SetActive(false);
                showInactive.SetActive(true);
                StopCoroutine("BeginTimer");
                timerLabel.gameObject.SetActive(false);
                dotted.gameObject.SetActive(false);
                blankButton.gameObject.SetActive(false);
            }
        }
    }

    public GameObject ActiveTile
    {
        get
        {
            return activeTile;
        }
        set
        {
        }
    }

    public void Clear()
    {
        // Destroys the held tile objects before emptying the list that refers to them.
        foreach (var t in activeTile.GetComponentsInChildren<Tile>())
        {
            Destroy(t.gameObject);
        }
        foreach (var t in nextTile.GetComponentsInChildren<Tile>())
        {
            Destroy(t.gameObject);
        }
        current_tiles.Clear();
        singleScore = 0;
        usedTime.GetComponent<UILabel>().text = string.Empty;
    }

    public void ClearAndShowBestTime()
    {
        singleScore = 0;
        usedTime.GetComponent<UILabel>().text = string.Empty;
    }

    public void PlacedTile(Tile theTile)
    {
        var elapsed = lastTimeSet - timer;
        // Points fall with the seconds used this turn and scale with the tile's openings. For
        // example, 4 s elapsed gives ceil(50/5)=10, and with 2 outs that is 20. At 0 s each out is
        // worth 50.
        singleScore += (int)Mathf.Ceil(50 / (1 + elapsed)) * theTile.numOuts();
        // The "###" format shows nothing for 0.
        usedTime.GetComponent<UILabel>().text = singleScore.ToString("###");
    }
}
