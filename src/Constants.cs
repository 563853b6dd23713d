/*
 * Holds a shared LastLoadedLevel string, empty at start, and the menu toggle labels. Each enabled
 * and disabled pair has the same text under a different bracketed prefix, one prefix per state.
 */
using System;

public class Constants
{
    public static String LastLoadedLevel = String.Empty;

    public const string SOUND_FX_ENABLED = "[739325]SOUND FX";
    public const string CALIBRATION_ENABLED = "[739325]Tune Up";
    public const string WAKEUP_ENABLED = "[739325]KEEP TABLET AWAKE";
    public const string MUSIC_ENABLED = "[739325]MUSIC";

    public const string MUSIC_DISABLED = "[708189]MUSIC";
    public const string WAKEUP_DISABLED = "[708189]KEEP TABLET AWAKE";
    public const string SOUND_FX_DISABLED = "[708189]SOUND FX";
    public const string CALIBRATION_DISABLED = "[708189]Tune Up";
}
