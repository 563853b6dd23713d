/*
 * Static settings persisted in PlayerPrefs, with each property reading and writing its own key.
 * Booleans are stored as 1 or 0, and any other stored int reads as false. Unset keys default to
 * off, to "Random" for SpecialTitle, to 0 moves and to a Scoring of 3.
 */
using UnityEngine;

public class GeneralSettings 
{
	#region PublicMethods
	
	public static bool KeepGameScreenAwake
	{
		get
		{
			return PlayerPrefs.GetInt("IsKeepGameScreenAwake" ,0) == 1;
		}
		
		set
		{
			PlayerPrefs.SetInt("IsKeepGameScreenAwake" , value ? 1 : 0);
		}
	}
	
	public static bool BackgroundSoundEnabled
	{
		get
		{
			return PlayerPrefs.GetInt("IsBackgroundSoundEnabled" ,0) == 1;
		}
		
		set
		{
			PlayerPrefs.SetInt("IsBackgroundSoundEnabled" , value ? 1 : 0);
		}
	}
	
	public static bool ButtonSoundEnabled
	{
		get
		{
			return PlayerPrefs.GetInt("IsButtonSoundEnabled" ,0) == 1;
		}
		
		set
		{
			PlayerPrefs.SetInt("IsButtonSoundEnabled" , value ? 1 : 0);
		}
	}
	
	public static string SpecialTitle
	{
		get
		{
			return PlayerPrefs.GetString("SpecialTitle" ,"Random");
		}
		
		set
		{
			PlayerPrefs.SetString("SpecialTitle" , value );
		}
	}
	
	public static int TwoPlayerMoveTimes
	{
		get
		{
			return PlayerPrefs.GetInt("TwoPlayerMoveTimes" ,0);
		}
		
		set
		{
			PlayerPrefs.SetInt("TwoPlayerMoveTimes" , value );
		}
	}
	
	public static int Scoring
	{
		get
		{
			// 3 is returned only while the key has never been set.
			return PlayerPrefs.GetInt("Scoring", 3);
		}
		
		set
		{
			PlayerPrefs.SetInt("Scoring" ,value );
		}
	}
	
	#endregion
}
