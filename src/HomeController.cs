/*
 * Sets up the home scene and switches its top-level panels. Awake keeps one
 * SoundSettingsController and destroys every other one found. On the first Awake since the app
 * started, it clears the choice on both rotate menus, and the static flag stops that from
 * repeating when the scene loads again. ButtonClicked either shows the About, Get or Tune Up panel
 * while hiding the home panel and UIRoot, or, for Continue, loads the scene named by the button's
 * parent.
 */
using UnityEngine;
using Jalvavel;
using Home;

public class HomeController : MonoBehaviour
{

	public GameObject HomePanel;
	public GameObject TuneUpPanel;
	public GameObject GetTordatiaPanel;
	public GameObject AboutPanel;
    public GameObject UIRoot;

    [SerializeField]
    public GameObject homeRotateMenu;
    [SerializeField]
    public GameObject aboutRotateMenu;
    

	void Awake (){
		MonoSingleton<Scanner>.InitSingleton ();
		if (UIRoot != null) {
            UIRoot.SetActive(true);
		}

        // The controller that survives is whichever one FindObjectsOfType returns first; each
        // extra one has its whole GameObject destroyed.
        SoundSettingsController[] audioPlayers = FindObjectsOfType(typeof(SoundSettingsController)) as SoundSettingsController[];

        bool isFirstPlayer = true;
        foreach (SoundSettingsController item in audioPlayers)
        {
            if (isFirstPlayer)
            {
                isFirstPlayer = false;
            }
            else
            {
                Destroy(item.gameObject);
            }
        }


        //if this is the first time
        if (firstTime)
        {
            firstTime = false;
            if (homeRotateMenu)
            {
                RotateCollider collider = homeRotateMenu.GetComponent<RotateCollider>();
                if (collider)
                {
                    collider.ClearCurrentChoice();
                }
            }

            if (aboutRotateMenu)
            {
                RotateCollider collider = aboutRotateMenu.GetComponent<RotateCollider>();
                if (collider)
                {
                    collider.ClearCurrentChoice();
                }
            }
        }
        
	}

	public void DisableAllPanels(){
		AboutPanel.SetActive (false);
		GetTordatiaPanel.SetActive (false);
		TuneUpPanel.SetActive (false);
	}

	public void ButtonClicked(GameObject clickedObj){
		if (clickedObj.gameObject.name == "Continue") {
			Constants.LastLoadedLevel = "Home";
			// Records Home as the last level before loading. The scene loaded is the parent
			// object's name, so each Continue button sits under an object named after its scene.
			UnityEngine.SceneManagement.SceneManager.LoadScene (clickedObj.gameObject.transform.parent.gameObject.name);
			return;
		} else if (clickedObj.gameObject.name == "AboutTordatia") {
			GetTordatiaPanel.SetActive (false);
			TuneUpPanel.SetActive (false);
			HomePanel.SetActive (false);
            UIRoot.SetActive(false);
			AboutPanel.SetActive (true);
		} else if (clickedObj.gameObject.name == "GetTordatia") {
			GetTordatiaPanel.SetActive (true);
			AboutPanel.SetActive (false);
			TuneUpPanel.SetActive (false);
			HomePanel.SetActive (false);
            UIRoot.SetActive(false);
		} else if (clickedObj.gameObject.name == "TordatiaTuneup") {
            TuneUpPanel.SetActive (true);
			AboutPanel.SetActive (false);
			GetTordatiaPanel.SetActive (false);
			HomePanel.SetActive (false);
            UIRoot.SetActive(false);
		}
	}
    private static bool firstTime = true;
}
