using UnityEngine;
using System.Collections;
using Luck;

/// <summary>
/// A carousel turning about Y. Each choice occupies 360/numberChoices degrees starting at
/// startingRotation.
/// </summary>
public class RotateCollider : TouchHandler {

    [SerializeField]
    int numberChoices;
    [SerializeField]
    TweenRotation rot;

    //gross but quick hack to get celestial rave
    [SerializeField]
    float startingRotation;
    int current_game;

    //audio stuff
    [SerializeField]
    AudioClip audioClip;
    AudioSource audio_source;

    //touch-state controlled
    float rotate_change;
    bool validTouch;

    //more hackery
    public bool ignoreTouchForFrameHack;

    //current_game
    int pending_game;

	//Some games don't use the proper main camera for raycasting into the menu...
	[SerializeField]
	Camera altCamera;

	//Persistent choice...
	[SerializeField]
	string chosenOptionSettingsKey;

	// Use this for initialization
	void Start () {
        // from equals to, so resetting only places the carousel without animating.
        rot.from = new Vector3(0, startingRotation, 0);
        rot.to = new Vector3(0, startingRotation, 0);
        rot.ResetToBeginning();
        if (audioClip)
        {
            //Find the game sound manager, if it exists, and register this sound with it
            SoundSettingsController sound_controller = FindObjectOfType<SoundSettingsController>();
            if (sound_controller)
            {
                audio_source = sound_controller.RegisterSound(audioClip);
            }
        }

		//Check whether the player already selected something...

		if ((chosenOptionSettingsKey != null) && (chosenOptionSettingsKey.Length > 0) && PlayerPrefs.HasKey (chosenOptionSettingsKey)) {
			int chosen_game = PlayerPrefs.GetInt(chosenOptionSettingsKey);
			// pending_game takes the saved value even when it is out of range. The carousel moves
			// only when |choice| < numberChoices.
			pending_game = chosen_game;
			if (Mathf.Abs(chosen_game) < numberChoices)
				GotoGameChoice (chosen_game);
		}
	}
	public void SaveCurrentChoice()
	{
		if ((chosenOptionSettingsKey != null) && (chosenOptionSettingsKey.Length > 0)) {
			// Saves current_game unwrapped. Start restores it only if its magnitude is below
			// numberChoices.
			PlayerPrefs.SetInt (chosenOptionSettingsKey, current_game);
		}
	}
	public void ClearCurrentChoice()
	{
		if ((chosenOptionSettingsKey != null) && (chosenOptionSettingsKey.Length > 0)) {
			PlayerPrefs.DeleteKey (chosenOptionSettingsKey);
			PlayerPrefs.Save ();
		}
	}

	//This allows us to go to a specific campaign selection via the suggested-order link setter.
	public void GotoGameChoice(int newChoice){
		// Blocks OnTouchEnd from snapping over this programmatic move until EndHack clears the
		// flag one frame later.
		ignoreTouchForFrameHack = true;
		// The angle comes from the index. For example, with 4 choices and index 2 it is
		// startingRotation + 180.
		rot.from = new Vector3(0, startingRotation + (360f/numberChoices)*current_game, 0);
		current_game = newChoice;
		rot.to = new Vector3(0, startingRotation + (360f/numberChoices)*current_game, 0);
		rot.ResetToBeginning();
		rot.PlayForward();
		StartCoroutine(EndHack());
	}

	public void PreviousGameChoice (){
		ignoreTouchForFrameHack = true;
		rot.from = new Vector3(0, startingRotation + (360f/numberChoices)*current_game, 0);
		// The index is not wrapped and may go negative or past numberChoices. The angle then
		// differs by whole turns.
		current_game -= 1;
		rot.to = new Vector3(0, startingRotation + (360f/numberChoices)*current_game, 0);
		rot.ResetToBeginning();
		rot.PlayForward();
        StartCoroutine(EndHack());
	}
	public void NextGameChoice(){
		ignoreTouchForFrameHack = true;
		rot.from = new Vector3(0, startingRotation + (360f/numberChoices)*current_game, 0);
		current_game += 1;
		rot.to = new Vector3(0, startingRotation + (360f/numberChoices)*current_game, 0);
		rot.ResetToBeginning();
		rot.PlayForward();
        StartCoroutine(EndHack());
	}

    IEnumerator EndHack()
    {
        yield return 0;
        ignoreTouchForFrameHack = false;
    }

	protected override void OnTouchMoved(Vector3 tapPosition, Vector3 deltaMove, float duration, ScreenTouchType touchType)
    {

        if (validTouch)
        {   //divide because that's less than a full swipe across the screen
            // Each 8 units of horizontal drag turn the carousel 1 degree, so a drag of 80 gives 10
            // degrees.
            float rot_change = deltaMove.x / 8;
            rotate_change += rot_change;
            rot.gameObject.transform.RotateAround(rot.gameObject.transform.position, new Vector3(0, 1f, 0), rot_change);
            // The drag rounds to the nearest slot. For example, 4 choices and 50 degrees gives
            // 0.56, which becomes current+1. The sound plays once per slot change.
            int hovered_game = Mathf.RoundToInt(current_game + rotate_change * numberChoices / 360);
            if (audio_source && hovered_game != pending_game)
            {
                audio_source.Play();
                pending_game = hovered_game;
            }
        }
    }

	protected override void OnTouchStart(Vector3 tapPosition,ScreenTouchType touchType)
    {
		cam = altCamera;
        GameObject obj = GetTouchedGameObj(tapPosition);

        if (obj != null)
        {
            // A drag counts only when the touch starts on a game object. The accumulated angle
            // restarts at 0.
            validTouch = true;
            rotate_change = 0;
        }
    }

	protected override void OnTouchEnd(Vector3 tapPosition, float duration, ScreenTouchType touchType)
    {
        if (!ignoreTouchForFrameHack && validTouch)
        {
            // The tween starts from the dragged angle and snaps to the nearest choice.
            rot.from = new Vector3(0, startingRotation + (360f/numberChoices)*current_game + rotate_change, 0);
            current_game = Mathf.RoundToInt(current_game + rotate_change * numberChoices / 360);

            rot.to = new Vector3(0, startingRotation + (360f/numberChoices)*current_game, 0);
            rot.ResetToBeginning();
            rot.PlayForward();
        }

        //always fire - this will reset the game from weirdness if you have an extra touch or something
        validTouch = false;
    }
}
