/*
 * Binds the settings screen's toggles to stored preferences. Awake seeds missing path-game
 * defaults in PlayerPrefs and sets the toggles from GeneralSettings and those prefs, and each
 * toggle callback writes its choice back at once. Sound, music and keep-awake go through
 * GeneralSettings and also swap their label text, while the path-game timeout, max score and
 * blank-tile mode are saved straight to PlayerPrefs. While the menu is enabled, the header's
 * setting button is hidden.
 */
using Draw;
using UnityEngine;

public class SettingsMenu : MonoBehaviour
{
    [SerializeField]
    private UILabel soundFx;

    [SerializeField]
    private UILabel keepAwake;

    [SerializeField]
    private UILabel music;
    [SerializeField]
    private UIToggle soundToggle;
    [SerializeField]
    private UIToggle kaToggle;
    [SerializeField]
    private UIToggle musicToggle;

    [SerializeField]
    private UIToggle pathTimeoutNone;
    [SerializeField]
    private UIToggle pathTimeout40;
    [SerializeField]
    private UIToggle pathTimeout20;
    [SerializeField]
    private UIToggle pathMaxScore3;
    [SerializeField]
    private UIToggle pathMaxScore5;
    [SerializeField]
    private UIToggle pathBlankTileRandom;
    [SerializeField]
    private UIToggle pathBlankTileChoice;

    public void Awake()
    {
        // On first run the defaults are a 40 second timeout, a max score of 5 and random blank
        // tiles (0); values that already exist are left untouched.
        if (!PlayerPrefs.HasKey("BelrafenPath_timeout"))
        {
            PlayerPrefs.SetInt("BelrafenPath_timeout", 40);
            PlayerPrefs.Save();
        }
        if (!PlayerPrefs.HasKey("BelrafenPath_score"))
        {
            PlayerPrefs.SetInt("BelrafenPath_score", 5);
            PlayerPrefs.Save();
        }
        if (!PlayerPrefs.HasKey("BelrafenPath_blankTile"))
        {
            PlayerPrefs.SetInt("BelrafenPath_blankTile", 0);
            PlayerPrefs.Save();
        }

        soundToggle.value = GeneralSettings.ButtonSoundEnabled;
        musicToggle.value = GeneralSettings.BackgroundSoundEnabled;
        kaToggle.value = GeneralSettings.KeepGameScreenAwake; 

        // Each path-game group is read only when its first toggle is assigned, so the menu still
        // works without these options.
        if (pathTimeoutNone)
        {
            int _timeout = PlayerPrefs.GetInt("BelrafenPath_timeout");
            switch (_timeout)
            {
                // Any value other than 20 or 40 selects None, including the -1 that onTimerNil
                // stores, and that value is also logged here.
                default:
                    Debug.Log("odd timeout is " + _timeout);
                    pathTimeoutNone.value = true;
                    break;
                case 20:
                    pathTimeout20.value = true;
                    break;
                case 40:
                    pathTimeout40.value = true;
                    break;
            }
        }

        if (pathMaxScore3)
        {
            // Any stored score other than 3 falls back to the 5 toggle.
            switch (PlayerPrefs.GetInt("BelrafenPath_score"))
            {
                case 3:
                    pathMaxScore3.value = true;
                    break;
                case 5:
                default:
                    pathMaxScore5.value = true;
                    break;
            }
        }

        if (pathBlankTileRandom)
        {
            // Any value other than 1 selects random.
            switch (PlayerPrefs.GetInt("BelrafenPath_blankTile"))
            {
                case 0:
                default:
                    pathBlankTileRandom.value = true;
                    break;
                case 1:
                    pathBlankTileChoice.value = true;
                    break;
            }
        }
    }

    public void OnEnable()
    {
        Draw.Header hdr = UnityEngine.Object.FindObjectOfType<Draw.Header>();

        // The button is only hidden here; OnDisable does not show it again.
        if (hdr && hdr.SettingButton)
        {
            hdr.SettingButton.SetActive(false);
        }
    }

    public void OnDisable()
    {
    }

    public void onSoundFxToggle()
    {
        // The label and the stored setting change together, so the text follows the stored
        // setting.
        if (soundToggle.value == true)
        {
            soundFx.text = Constants.SOUND_FX_ENABLED;
            GeneralSettings.ButtonSoundEnabled = true;
        }
        else
        {
            soundFx.text = Constants.SOUND_FX_DISABLED;
            GeneralSettings.ButtonSoundEnabled = false;
        }
    }

    public void onMusicToggle()
    {
        if (musicToggle.value == true)
        {
            music.text = Constants.MUSIC_ENABLED;
            GeneralSettings.BackgroundSoundEnabled = true;
        }
        else
        {
            music.text = Constants.MUSIC_DISABLED;
            GeneralSettings.BackgroundSoundEnabled = false;
        }
    }
    public void onKeepAwakeToggle()
    {
        if (kaToggle.value == true)
        {
            keepAwake.text = Constants.WAKEUP_ENABLED;
            GeneralSettings.KeepGameScreenAwake = true;
        }
        else
        {
            keepAwake.text = Constants.WAKEUP_DISABLED;
            GeneralSettings.KeepGameScreenAwake = false;
        }
    }

    public void onTimer20()
    {
        // This only writes when this toggle is on, so a callback from a toggle that is switching
        // off stores nothing.
        if (pathTimeout20.value)
        {
            setTimer(20);
        }
    }
    public void onTimer40()
    {
        if (pathTimeout40.value)
        {
            setTimer(40);
        }
    }
    public void onTimerNil()
    {
        if (pathTimeoutNone.value)
        {
            Debug.Log("onTimerNil!!!");
            // Awake reads -1 back as the None choice.
            setTimer(-1);
        }
    }
    private void setTimer(int value)
    {
        // Saving on each change keeps the choice even if the app exits before PlayerPrefs would
        // otherwise flush it.
        PlayerPrefs.SetInt("BelrafenPath_timeout", value); // -1, 20, 40
        PlayerPrefs.Save();
    }

    public void onScore3()
    {
        if (pathMaxScore3.value)
        {
            setScore(3);
        }
    }

    public void onScore5()
    {
        if (pathMaxScore5.value)
        {
            setScore(5);
        }        
    }
    private void setScore(int value)
    {
        PlayerPrefs.SetInt("BelrafenPath_score", value); // 3, 5
        PlayerPrefs.Save();
    }

    public void onBlankTileRandom()
    {
        if (pathBlankTileRandom.value)
        {
            setBlankTile(0);
        }
    }
    public void onBlankTileChoice()
    {
        if (pathBlankTileChoice.value)
        {
            setBlankTile(1);
        }
    }
    private void setBlankTile(int value)
    {
        // The values 0 and 1 match the cases that Awake reads back.
        PlayerPrefs.SetInt("BelrafenPath_blankTile", value); // 0 rnd, 1 choice
        PlayerPrefs.Save();
    }
}
