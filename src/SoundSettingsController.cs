/*
 * Manages audio across scenes. Each frame it watches the active scene's name to pick which music
 * source plays, and it copies the GeneralSettings music and button-sound toggles onto the mute
 * flags of the two source lists. Other components add sources through RegisterMusic and
 * RegisterSound, which apply the current mute setting at the moment they register. The index
 * fields pick the entry in musicSources for each group of scenes, so they must be valid indices
 * into that list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
public class SoundSettingsController : MonoBehaviour {

    [SerializeField]
    List<AudioSource> soundSources;
    [SerializeField]
    List<AudioSource> musicSources;

    [SerializeField]
    int homeIndex;
    [SerializeField]
    int luckIndex;
    [SerializeField]
    int drawIndex;
    [SerializeField]
    int pathIndex;



    bool sound_muted, music_muted;
    string last_level;
    AudioSource last_music = null;

    void Start()
    {
        // Keeps this object, its lists and last_level alive through scene loads, so Update can
        // notice a scene change.
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        string current_level = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        // last_level starts null, so the first Update always calls PlayMusic for the starting
        // scene.
        if (last_level != current_level)
        {
            last_level = current_level;
            PlayMusic();
        }

        // The muted flags start false and change only when a setting changes, so each mute loop
        // runs once per toggle rather than every frame.
        if (GeneralSettings.BackgroundSoundEnabled && music_muted)
        {
            music_muted = false;
            foreach (AudioSource source in musicSources)
            {
                source.GetComponent<AudioSource>().mute = false;
            }
        }
        else if (!GeneralSettings.BackgroundSoundEnabled && !music_muted)
        {
            music_muted = true;
            foreach (AudioSource source in musicSources)
            {
                source.GetComponent<AudioSource>().mute = true;
                PlayMusic();
            }
        }

        if (GeneralSettings.ButtonSoundEnabled && sound_muted)
        {
            sound_muted = false;
            foreach (AudioSource source in soundSources)
            {
                source.GetComponent<AudioSource>().mute = false;
            }
        }
        else if (!GeneralSettings.ButtonSoundEnabled && !sound_muted)
        {
            sound_muted = true;
            foreach (AudioSource source in soundSources)
            {
                source.GetComponent<AudioSource>().mute = true;
            }
        }

    }

    /// <summary>
    /// Scene names that are not listed keep musicSources[0]. For example, "DrawFreeStyle-Alt"
    /// selects musicSources[drawIndex]. This throws if musicSources is empty.
    /// </summary>
    void PlayMusic()
    {
        AudioSource current_music = musicSources[0];
        switch (last_level)
        {
            case "Home":
                current_music = musicSources[homeIndex];
                break;
            case "LuckMain":
            case "LuckMenu":
            case "LuckGame":
                current_music = musicSources[luckIndex];
                break;
            case "DrawHome":
            case "DrawChallenge":
            case "DrawChallenge-Alt":
            case "DrawFreeStyle":
            case "DrawFreeStyle-Alt":
            case "DrawPlayground":
            case "DrawPlayground-Alt":
                current_music = musicSources[drawIndex];
                break;
            case "PathMain":
                current_music = musicSources[pathIndex];
                break;
            default:
                break;
        }

        // Acts only when the chosen source differs from the last one or has stopped. Every other
        // source in the list is stopped, and last_music is updated only when Play is actually
        // called.
        if (current_music != last_music || !current_music.isPlaying)
        {
            foreach (AudioSource source in musicSources)
            {
                
                if (source != current_music)
                {                    
                    source.Stop();
                }
                else if (!current_music.isPlaying)
                {                    
                    current_music.GetComponent<AudioSource>().Play();
                    last_music = current_music;
                }
            }
        }
    }

    /// <summary>
    /// Adds the source without checking for duplicates. It mutes the source here because Update
    /// mutes again only when the setting changes.
    /// </summary>
    public void RegisterMusic(AudioSource music)
    {
        musicSources.Add(music);

        if (!GeneralSettings.BackgroundSoundEnabled)
        {
            music.mute = true;
        }
    }

    /// <summary>
    /// Sources are matched by clip name, not by reference, so two clips with the same name share
    /// one source. A new source gets its own GameObject named after the clip, is kept across scenes
    /// and does not play on awake. Otherwise the first match is returned.
    /// </summary>
    public AudioSource RegisterSound(AudioClip clip)
    {
        var sources = soundSources.FindAll(source => source.GetComponent<AudioSource>().clip.name == clip.name);

        if (sources.Count == 0)
        {
            var source = new GameObject(clip.name, typeof(AudioSource)).GetComponent<AudioSource>();
            source.clip = clip;
            source.playOnAwake = false;
            DontDestroyOnLoad(source);
            soundSources.Add(source);

            if (!GeneralSettings.ButtonSoundEnabled)
            {
                source.mute = true;
            }

            return source;
        }
        return sources[0];
    }
}
