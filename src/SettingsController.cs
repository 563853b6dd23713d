/*
 * Settings screen that shows and toggles three on/off options stored in GeneralSettings. Start
 * finds each button's Background sprite by object name and sets it to the glowing or normal sprite
 * from the saved value. A click flips the matching saved setting, swaps that button's sprite and
 * mirrors the new value into a field exposed by a property.
 */
using UnityEngine;

public class SettingsController : MonoBehaviour
{
	#region PrivateVariables
	
	private UIWidget keepGameScreenAwake;
	private UIWidget backgroundSound;
	private UIWidget buttonSound;
	private bool isGameScreenAwake;
	private bool isBackgroundSoundEnabled;
	private bool isButtonSoundEnabled;
	
	#region SettingsButtonVariables
	
	public string tilesAppearType;
	public int moveTime;
	public int scoringTotal;
	
	/// <summary>
	/// Sprite names used for a setting that is off and for one that is on.
	/// </summary>
	string normalSprite = "path-scoreled@2x";
	string glowingSprite = "path-scoreled-on@2x";
	/// <summary>
	/// White at 30% alpha, used to dim a group's buttons.
	/// </summary>
	Color unselectedColor = new Color(1,1,1,0.3f);
	
	#endregion
	
	
	#endregion
	
	#region MonoBehaviourMethods
	
	// Use this for initialization
	void Start () {
		Init ();
	}
	
	#endregion
	
	#region InitializationMethods
	
	void Init ()
	{
		#region UpdateButtonSprite
		
		// These lookups need objects named exactly as here, each with a Background child carrying
		// a UISprite.
		GameObject keepGameScreenAwake = GameObject.Find ("ButtonKeepGameScreenAwake").transform.Find ("Background").gameObject;
		keepGameScreenAwake.GetComponent<UISprite> ().spriteName = GeneralSettings.KeepGameScreenAwake ? glowingSprite : normalSprite ;
		
		GameObject backgroundSound = GameObject.Find ("ButtonBackgroundSound").transform.Find ("Background").gameObject;
		backgroundSound.GetComponent<UISprite> ().spriteName = GeneralSettings.BackgroundSoundEnabled ? glowingSprite : normalSprite ;
		
		GameObject buttonSound = GameObject.Find ("ButtonSound").transform.Find ("Background").gameObject;
		buttonSound.GetComponent<UISprite> ().spriteName = GeneralSettings.ButtonSoundEnabled ? glowingSprite : normalSprite; 
		
		#endregion
	}
	
	#endregion
	
	#region CallBackMethods
	
	void OnGeneralSettingsButton(GameObject clickedBtn)
	{
		// Fetched as UIWidget and cast to UISprite in each case, so the Background must be a
		// sprite.
		UIWidget clickedBg = clickedBtn.transform.Find("Background").GetComponent<UIWidget>();
		
		
		
		// Button names pick the setting; any other name falls through and changes nothing.
		switch (clickedBtn.name) 
		{
		case "ButtonKeepGameScreenAwake":
			// The flipped value is read back from PlayerPrefs, so the sprite and the field match
			// what is stored.
			GeneralSettings.KeepGameScreenAwake = !GeneralSettings.KeepGameScreenAwake;
			((UISprite)clickedBg).spriteName = GeneralSettings.KeepGameScreenAwake ? glowingSprite : normalSprite;
			isGameScreenAwake = GeneralSettings.KeepGameScreenAwake;
			break;
		case "ButtonBackgroundSound":
			GeneralSettings.BackgroundSoundEnabled = !GeneralSettings.BackgroundSoundEnabled;
			((UISprite)clickedBg).spriteName = GeneralSettings.BackgroundSoundEnabled ? glowingSprite : normalSprite;
			isBackgroundSoundEnabled = GeneralSettings.BackgroundSoundEnabled;
			break;
		case "ButtonSound":
			GeneralSettings.ButtonSoundEnabled = !GeneralSettings.ButtonSoundEnabled;
			((UISprite)clickedBg).spriteName = GeneralSettings.ButtonSoundEnabled ? glowingSprite : normalSprite;
			isButtonSoundEnabled = GeneralSettings.ButtonSoundEnabled;
			break;
		}
	}
	
	
	#endregion
	
	#region PrivateMethods
	
	/// <summary>
	/// Dims the Background of every sibling of the clicked button, the button itself included, to
	/// unselectedColor.
	/// </summary>
	void UnselectAllButtons(GameObject clickedBtn)
	{
		Transform groupParent = clickedBtn.transform.parent;
		
		int buttonsCount = groupParent.childCount;
		
		for(int i = 0; i < buttonsCount ; i++)
		{
			Transform buttonTrans = groupParent.GetChild(i);
			
			buttonTrans.Find("Background").GetComponent<UIWidget>().color = unselectedColor ;
		}
	}
	#endregion
	
	#region PublicVariables
	
	/// <summary>
	/// Start does not load these three flags from GeneralSettings; only clicks and these setters
	/// change them.
	/// </summary>
	public bool IsGameScreenAwake
	{
		get
		{
			return isGameScreenAwake;
		}
		
		set
		{
			isGameScreenAwake = value;
		}
	}
	
	public bool IsBackgroundSoundEnabled
	{
		get 
		{
			return isBackgroundSoundEnabled;
		}
		set
		{
			isBackgroundSoundEnabled = value;
		}
	}
	
	public bool IsButtonSoundEnabled
	{
		get
		{
			return isButtonSoundEnabled;
		}
		
		set
		{
			isButtonSoundEnabled = value;
		}
	}
	
	/// <summary>
	/// Plain wrappers around the public fields; nothing in this class reads or writes them.
	/// </summary>
	public string TilesAppearType
	{
		get
		{
			return tilesAppearType;
		}
		
		set
		{
			tilesAppearType = value ;
		}
	}
	
	public int MoveTime
	{
		get
		{
			return moveTime;
		}
		
		set
		{
			moveTime = value;
		}
	}
	
	public int ScoringTotal
	{
		get
		{
			return scoringTotal;
		}
		
		set
		{
			scoringTotal = value;
		}
	}
	
	#endregion
}
