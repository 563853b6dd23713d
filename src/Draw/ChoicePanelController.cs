/*
 * Drives the choice panel, where the user picks a code button and drags it onto the editor. A
 * click either selects a button, highlighting it by swapping its normal sprite and showing its
 * upper-cased name in the details box, or, for the button named "Done", closes the panel and
 * restores the "Codes" button. Selection lives in static fields that CodesPanelController also
 * sets when the category changes. The static methods reach the details box through the last
 * enabled instance.
 */
using UnityEngine;
namespace Draw{
	public class ChoicePanelController : MonoBehaviour {
		/// <summary>
		/// Set in OnEnable only when CodeDetails is assigned; ChoiceReleased and DragItemToEditor
		/// call through it, so such an instance must have been enabled first.
		/// </summary>
		private static ChoicePanelController currentInstance = null;
		/// <summary>
		/// The button shown as pressed; the next selection gives it back its disabled sprite.
		/// </summary>
		public static GameObject PreviousPressedButton;
		/// <summary>
		/// Its GameObject name is both the code DragItemToEditor spawns and the text shown in the
		/// details box.
		/// </summary>
		public static GameObject SelectedItem;
		public GameObject CodesPanel;
		public GameObject Header;
		public GameObject CodeDetails;
		public UILabel CodeDetailsText;

		void OnEnable()
		{
			if (CodeDetails) {
				currentInstance = this;
			}
			HideCodeDetails();
		}

		private void HideRelevantChoiceImages()
		{
			// Only objects tagged "Choice" and named "circle" or "cross" are touched; "cross" also
			// loses its collider, so it stops taking clicks while hidden.
			GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Choice");
			for(int i = 0; i < gameObjects.Length; i++) {
				if(gameObjects[i].gameObject.name == "circle" || gameObjects[i].gameObject.name == "cross") {
					gameObjects[i].gameObject.GetComponent<UISprite>().enabled = false;
					if (gameObjects[i].gameObject.name == "cross") {
						gameObjects[i].gameObject.GetComponent<BoxCollider>().enabled = false;
					}
				}
			}
			
		}

		private void ChoiceClicked(GameObject clickedCategory)
		{
			// Closing leaves the "Codes" button clickable again but showing its disabled sprite,
			// and clears CodesPanelController.IsChoicePanelOpen.
			if(clickedCategory.gameObject.name == "Done") {
				Header.SetActive(true);
				GameObject.Find("Codes").gameObject.GetComponent<BoxCollider>().enabled = true;
				HideRelevantChoiceImages();
				GameObject.Find("Codes").gameObject.GetComponent<UISprite>().enabled = true;
				GameObject.Find("Codes").gameObject.GetComponent<UISprite>().spriteName = GameObject.Find("Codes").gameObject.GetComponent<UIButton>().disabledSprite;
				
				CodesPanelController.IsChoicePanelOpen = false;
				CodesPanel.SetActive(false);
			}
			else {
				SelectedItem = clickedCategory;
				ChangeButtonState(clickedCategory);
				ShowCodeDetails();
			}
		}

		/// <summary>
		/// The previous button gets its disabled sprite and the clicked one its pressed sprite;
		/// clicking the same button twice resets then re-highlights it, so it stays pressed.
		/// </summary>
		private void ChangeButtonState(GameObject clickedCategory)
		{
			if(PreviousPressedButton != null) {
				PreviousPressedButton.gameObject.GetComponent<UIButton>().normalSprite = PreviousPressedButton.gameObject.GetComponent<UIButton>().disabledSprite;
			}
			PreviousPressedButton = clickedCategory.gameObject;
			clickedCategory.gameObject.GetComponent<UIButton>().normalSprite = clickedCategory.gameObject.GetComponent<UIButton>().pressedSprite;

		}

		public static void ChoiceReleased()
		{
			currentInstance.HideCodeDetails();
		}

		public static GameObject DragItemToEditor(Vector3 position)
		{
			GameObject objItem = CreateChoice(position, new Quaternion(), SelectedItem.gameObject.name, CodesPanelController.CurrentSelection == "Flash");
			// Every UIDragScrollView in the scene is disabled so the drag no longer scrolls the
			// lists; this method does not turn them back on.
			UIDragScrollView[] dragScrollViews = FindObjectsOfType<UIDragScrollView>();
			foreach(UIDragScrollView v in dragScrollViews) {
				v.enabled = false;
			}
			currentInstance.HideCodeDetails();
			return objItem;
		}

		/// <summary>
		/// With flash set, the "flash" prefab is loaded and coloured from code; otherwise the
		/// resource named by code itself, such as "slow", is loaded.
		/// </summary>
		public static GameObject CreateChoice(Vector3 position, Quaternion orientation, string code, bool flash)
		{
			GameObject choice = null;
			if (flash) {
				choice = GameObject.Instantiate(Resources.Load("flash")) as GameObject;
				ColoringTime(choice, code);
			}
			else {
				choice = GameObject.Instantiate(Resources.Load(code)) as GameObject;
			}
			// Parenting comes first so that the later localPosition is relative to CellsPanel.
			choice.gameObject.transform.parent = GameObject.Find("CellsPanel").gameObject.transform;
			choice.gameObject.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
			// The world position is applied first, then only the local z is replaced with -100,
			// keeping the local x and y that position produced.
			choice.gameObject.transform.position = position;
			choice.gameObject.transform.localPosition = new Vector3(choice.gameObject.transform.localPosition.x,
				                                                    choice.gameObject.transform.localPosition.y, -100);
			
			choice.gameObject.transform.rotation = orientation;
			
			
			return choice;
			
			
		}

		/// <summary>
		/// A name matching no branch keeps the default "RCKC" and leaves the label text unchanged;
		/// "turn" and "u turn" both give "RYCY" and "U-TURN".
		/// </summary>
		public static void ColoringTime(GameObject choice, string name) {
			string codes = "RCKC";
			if (name == "slow") {
				codes = "RCKC";
				choice.GetComponentInChildren<UILabel>().text = "SLOW";
			}
			else if (name == "cruise") {
				codes = "RMKM";
				choice.GetComponentInChildren<UILabel>().text = "CRUISE";
			}
			else if (name == "fast") {
				codes = "RYKY";
				choice.GetComponentInChildren<UILabel>().text = "FAST";
			}
			else if (name == "turbo") {
				codes = "RYMY";
				choice.GetComponentInChildren<UILabel>().text = "TURBO";
			}
			else if (name == "snail dose") {
				codes = "RCMY";
				choice.GetComponentInChildren<UILabel>().text = "SNAIL DOSE";
			}
			else if (name == "nitro boost") {
				codes = "RYMC";
				choice.GetComponentInChildren<UILabel>().text = "NITRO BOOST";
			}
					
			else if (name == "left") {
				codes = "RMKC";
				choice.GetComponentInChildren<UILabel>().text = "LEFT";
			}
			else if (name == "right") {
				codes = "RYCM";
				choice.GetComponentInChildren<UILabel>().text = "RIGHT";
			}
			else if (name == "straight") {
				codes = "RYKC";
				choice.GetComponentInChildren<UILabel>().text = "STRAIGHT";
			}
			else if (name == "turn") {
				codes = "RYCY";
				choice.GetComponentInChildren<UILabel>().text = "U-TURN";
			}
				
			else if (name == "jump left") {
				codes = "RMCM";
				choice.GetComponentInChildren<UILabel>().text = "JUMP LEFT";
			}
			else if (name == "jump right") {
				codes = "RCMC";
				choice.GetComponentInChildren<UILabel>().text = "JUMP RIGHT";
			}
			else if (name == "jump ahead") {
				codes = "RMYM";
				choice.GetComponentInChildren<UILabel>().text = "JUMP AHEAD";
			}
				
			else if (name == "pause") {
				codes = "RCYC";
				choice.GetComponentInChildren<UILabel>().text = "PAUSE";
			}
			else if (name == "timer on") {
				codes = "RCKYM";
				choice.GetComponentInChildren<UILabel>().text = "TIMER ON";
			}
			else if (name == "timer off") {
				codes = "RMYKC";
				choice.GetComponentInChildren<UILabel>().text = "TIMER OFF";
			}
				
			else if (name == "spin") {
				codes = "RMCMC";
				choice.GetComponentInChildren<UILabel>().text = "SPIN";
			}
			else if (name == "tornado") {
				codes = "RCMCM";
				choice.GetComponentInChildren<UILabel>().text = "TORNADO";
			}
			else if (name == "zigzag") {
				codes = "RYKMC";
				choice.GetComponentInChildren<UILabel>().text = "ZIGZAG";
			}
			else if (name == "backwalk") {
				codes = "RCMKY";
				choice.GetComponentInChildren<UILabel>().text = "BACKWALK";
			}
			else if (name == "pill count") {
				codes = "RCYCM";
				choice.GetComponentInChildren<UILabel>().text = "PILL COUNT";
			}
			else if (name == "pill+") {
				codes = "RCYM";
				choice.GetComponentInChildren<UILabel>().text = "PILL+";
			}
			else if (name == "pill-") {
				codes = "RMYC";
				choice.GetComponentInChildren<UILabel>().text = "PILL-";
			}
			else if (name == "win") {
				codes = "RMBY";
				choice.GetComponentInChildren<UILabel>().text = "WIN";
			}
			else if (name == "lose") {
				codes = "RMBC";
				choice.GetComponentInChildren<UILabel>().text = "LOSE";
			}
			else if (name == "u turn") {
				codes = "RYCY";
				choice.GetComponentInChildren<UILabel>().text = "U-TURN";
			}
			// Each letter becomes one colour, e.g. "RMKC" for "left" gives red, magenta, black,
			// cyan.
			choice.GetComponent<UpdateColor>().SetColors(codes);
			
		}

		private void ShowCodeDetails()
		{
			CodeDetails.SetActive(true);
			CodeDetailsText.text = SelectedItem.gameObject.name.ToUpper();
		}

		private void HideCodeDetails()
		{
			CodeDetails.SetActive(false);
		}
	}
}
