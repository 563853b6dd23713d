/*
 * Base for scene controllers that show one UI panel at a time out of the serialized panel array.
 * Start copies the array into a list, takes the panel with the highest UIPanel depth as the
 * current one, pushes it as the bottom of a back stack, calls the subclass's OnSceneStart and
 * fades that panel in. SwitchPanel hides the other panels, pushes forward moves onto the stack,
 * fades the current panel out and fades the next one in, and OnAnimationEnd then promotes the next
 * panel to current. SwitchToBackPanel pops the stack, or loads another scene when there is nothing
 * to return to.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Draw;

public abstract class BaseSceneController : MonoBehaviour
{
	#region Serialize variables

	[SerializeField] private GameObject[] panelArr = null;

	#endregion

	/// <summary>
	/// Back stack of shown panels, with the last element as the top; the bottom entry is never
	/// popped.
	/// </summary>
	private List<GameObject> panelStackList = null;

	private List<GameObject> panelList = null;

	/// <summary>
	/// Panel being switched to; it becomes currPanel in OnAnimationEnd once the current panel's
	/// animation finishes.
	/// </summary>
	protected GameObject nextPanel = null;
	protected GameObject currPanel = null;
	

	#region Unity overrides

	protected virtual void OnBtnClick(GameObject clickedBtn)
	{
	}

	// Use this for initialization
	private void Start()
	{
		// set target frame rate
		Application.targetFrameRate = 60;

		// create panel stack
		panelStackList = new List<GameObject>();

		// Must run before GetFrontPanel, which scans panelList.
		InitializePanelList();

		currPanel = GetFrontPanel();

		// Seeds the back stack so the first panel is its bottom entry.
		PushNextPanel(currPanel);

		OnSceneStart();

		if (currPanel != null && currPanel.GetComponent<Luck.AnimationController>())
		{
			StartCoroutine(currPanel.GetComponent<Luck.AnimationController>().PlayFadeIn(null));
		}
	}

	private void InitializePanelList()
	{
		panelList = new List<GameObject>();

		if (panelArr.Length > 0)
		{
			for (int i = 0; i < panelArr.Length; i++)
			{
				panelList.Add(panelArr[i]);
			}
		}
	}

	/// <summary>
	/// Picks the panel whose UIPanel has the highest depth, and because of &gt;= a later panel wins
	/// ties: depths 2, 5, 5 return the third. Panels without a UIPanel, or with a depth below
	/// -1000, are skipped, giving null if none qualify.
	/// </summary>
	private GameObject GetFrontPanel()
	{
		float maxDepth = -1000;
		GameObject frontPanel = null;

		foreach (var panel in panelList)
		{
			if (panel)
			{
				UIPanel uiPanel = panel.GetComponent<UIPanel>();

				if (uiPanel && uiPanel.depth >= maxDepth)
				{
					maxDepth = uiPanel.depth;

					frontPanel = panel;
				}
			}
		}

		return frontPanel;
	}


	#endregion

	public GameObject GetPanel(string panelName)
	{
		foreach (var panel in panelList)
		{
			if (panel && panel.name.Equals(panelName))
			{
				return panel;
			}
		}

		return null;
	}


	protected virtual void SwitchToBackPanel()
	{
		// Example: stack [A, B, C] pops C and leaves B on top, so currPanel becomes C and
		// nextPanel becomes B. With one entry left the pop gives null and the scene-loading branch
		// runs.
		var prevPanel = PopCurrentPanel();
		var currentPanel = GetCurrentPanel ();

		if (nextPanel == null || currPanel == null || currentPanel == null || prevPanel == null || nextPanel.gameObject.name == "MainMenu" || currPanel.gameObject.name == "MainMenu")
		{
			// There is nothing to go back to inside the scene, so the active scene's name picks
			// which scene to load instead.
			switch (SceneManager.GetActiveScene().name)
			{
				case "DrawFreeStyle":
				case "DrawFreeStyle-Alt":
				case "DrawChallenge":
				case "DrawChallenge-Alt":
				case "DrawPlayground":
				case "DrawPlayground-Alt":
					HeaderSkip sk = new GameObject("skip", typeof(HeaderSkip)).GetComponent<HeaderSkip>();
					sk.buttonsToPress.Add("Start");
					SceneManager.LoadScene("DrawHome");
					break;
				case "DrawHome":
					// A null popped panel means the stack had only one entry, so the scene leaves
					// to Home; otherwise DrawHome is reloaded.
					if (!prevPanel) {
						SceneManager.LoadScene("Home");
					}
					else {
						SceneManager.LoadScene("DrawHome");
					}
					break;
				case "LuckMenu":
					SceneManager.LoadScene("LuckMain");
					break;
				case "LuckGame":
					SceneManager.LoadScene("LuckMenu");
					break;
				default:
					SceneManager.LoadScene("Home");
					break;
			}
		}
		else
		{
			currPanel = prevPanel;
			nextPanel = currentPanel;

			if (nextPanel != null)
			{
				// isBack true keeps SwitchPanel from pushing B again, since it is already the top.
				SwitchPanel(nextPanel.name, true);
			}
		}
	}


	public virtual void SwitchPanel(string nxtPanelName, bool isBack = false)
	{
		GameObject nextPanelObj = GetPanel(nxtPanelName);

		// Hides every panel except the current one, which stays visible so it can fade out.
		foreach (var panel in panelArr)
		{
			if (panel && panel != currPanel)
			{
				panel.SetActive(false);
			}
		}

		// These panels come in pairs that are shown together, whichever of the two is requested.
		if (nxtPanelName == "Home" || nxtPanelName == "HomeSlide") {

			GetPanel ("Home").SetActive (true);
			GetPanel ("HomeSlide").SetActive (true);
		}

		if (nxtPanelName == "About" || nxtPanelName == "AboutSlide") {

			GetPanel ("About").SetActive (true);
			GetPanel ("AboutSlide").SetActive (true);
		}

		nextPanel = nextPanelObj;

		if (nextPanelObj != null)
		{
			// Runs after nextPanel is assigned, since it reads that field.
			SetDepthOfPanels();	// set depth of current & next panel

			if (!isBack)
			{
				PushNextPanel(nextPanel);
			}
			
			Luck.AnimationController currAnimController;
			
			if (currPanel != null)
			{
				currAnimController = currPanel.GetComponent<Luck.AnimationController>();
				
				if(currAnimController)
				{
					StartCoroutine(currAnimController.PlayFadeOut(null));
				}
			}
			
			
			if (nextPanel != null)
			{
				Luck.AnimationController nextAnimController = nextPanel.GetComponent<Luck.AnimationController>();
				
				if(nextAnimController)
				{
					StartCoroutine(nextAnimController.PlayFadeIn(null));
				}
			}
		}
	}

	/// <summary>
	/// Gives the outgoing panel depth 1 and the incoming one depth 0, so in NGUI the panel fading
	/// out is drawn above the one fading in.
	/// </summary>
	void SetDepthOfPanels()
	{
		if (nextPanel)
		{
			nextPanel.GetComponent<UIPanel>().depth = 0;
		}

		if (currPanel)
		{
			currPanel.GetComponent<UIPanel>().depth = 1;
		}
	}

	/// <summary>
	/// Only the end of the current panel's animation advances the switch: it hides that panel,
	/// makes sure the next one is active and makes it current. Animation ends from other panels are
	/// ignored.
	/// </summary>
	public virtual void OnAnimationEnd(GameObject panelGameObj)
	{
		if (panelGameObj.Equals(currPanel))
		{
			currPanel.SetActive(false);

			if (nextPanel != null && !nextPanel.activeSelf)
			{
				nextPanel.SetActive(true);
			}

			currPanel = nextPanel;
		}
	}

	public virtual void PopulatePanel(GameObject panelGameObj)
	{
	}

	#region panel stack management

	protected void PushNextPanel(GameObject panel)
	{
		panelStackList.Add(panel);
	}

	protected GameObject PopCurrentPanel()
	{
		// Returns null rather than popping the last entry, so the stack keeps its bottom panel and
		// the caller treats null as having nowhere to go back to.
		if (panelStackList.Count <= 1)
		{
			return null;
		}

		var currPanel = panelStackList[panelStackList.Count - 1];

		panelStackList.RemoveAt(panelStackList.Count - 1);

		return currPanel;
	}

	protected GameObject GetCurrentPanel()
	{
		if (panelStackList.Count == 0)
		{
			return null;
		}

		return panelStackList[panelStackList.Count - 1];
	}

	/// <summary>
	/// Second entry from the top, or null when the stack holds fewer than two.
	/// </summary>
	protected GameObject GetPreviousPanel()
	{
		if (panelStackList.Count <= 1)
		{
			return null;
		}

		return panelStackList[panelStackList.Count - 2];
	}

	#endregion

	private void OnDestroy()
	{
		OnSceneDestroy();
	}

	protected abstract void OnSceneStart();

	protected abstract void OnSceneDestroy();
}
