/*
 * Switches the code panel between five category lists (speed, direction, timer, moves, end) and
 * between static and flash item styles. Left and right arrow buttons step through the categories
 * in a ring. Each switch shows one list, hides the other four, resets every list's scroll
 * position, marks that list's first button as pressed and selected in ChoicePanelController's
 * shared statics, and swaps the single category button's sprites. ChoicePanelController reads
 * CurrentSelection to decide on flash prefabs and clears IsChoicePanelOpen when the choice panel
 * closes.
 */
using UnityEngine;

namespace Draw{
	public class CodesPanelController : MonoBehaviour {
		public GameObject SpeedCategory;
		public GameObject DirectionCategory;
		public GameObject TimerCategory;
		public GameObject MovesCategory;
		public GameObject EndCategory;
		/// <summary>
		/// Either "Static" or "Flash", set by SelectionClicked; DragItemToEditor spawns flash
		/// prefabs only when it is "Flash".
		/// </summary>
		public static string CurrentSelection = "Static";

		[SerializeField]
		private GameObject NormalNumLabel;
		[SerializeField]
		private GameObject SelectNumLabel;
		/// <summary>
		/// Sprite names for categoryButton, one normal and pressed pair per category; the normal
		/// name also serves as the hover sprite.
		/// </summary>
		[SerializeField]
		private string categoryOnePressed;
		[SerializeField]
		private string categoryOneNormal;
		[SerializeField]
		private string categoryTwoPressed;
		[SerializeField]
		private string categoryTwoNormal;
		[SerializeField]
		private string categoryThreePressed;
		[SerializeField]
		private string categoryThreeNormal;
		[SerializeField]
		private string categoryFourPressed;
		[SerializeField]
		private string categoryFourNormal;
		[SerializeField]
		private string categoryFivePressed;
		[SerializeField]
		private string categoryFiveNormal;
		[SerializeField]
		[Multiline]
		private string[] categoryText;
		[SerializeField]
		private UIButton categoryButton;
		/// <summary>
		/// Tab 1 to 5 in ring order speed, direction, timer, moves, end; used only to pick
		/// categoryButton's sprites.
		/// </summary>
		int current_tab = 1;
		//last category clicked
		public static string CurrentCategoryName = string.Empty;
		public static bool IsChoicePanelOpen = false;
		// Use this for initialization
		void Start () {
			// Starts on the speed list with "slow" pressed and selected, but only if an active
			// object named "slow" exists, since GameObject.Find skips inactive objects.
			CurrentCategoryName = "speedcat";
			if(GameObject.Find("slow")) {
				ChoicePanelController.SelectedItem = GameObject.Find("slow").gameObject;
				ChoicePanelController.PreviousPressedButton = GameObject.Find("slow").gameObject;
				GameObject.Find("slow").gameObject.GetComponent<UIButton>().normalSprite = 
					GameObject.Find("slow").gameObject.GetComponent<UIButton>().pressedSprite;
			}

			if (categoryButton) {
				categoryButton.normalSprite = categoryOneNormal;
				categoryButton.hoverSprite = categoryOneNormal;
				categoryButton.pressedSprite = categoryOnePressed;
			}
		}

		/// <summary>
		/// GameObject.Find skips inactive objects, so the target category is worked out first and a
		/// click that leads back to the current one returns before anything changes.
		/// </summary>
		private void SubCategoryClicked(GameObject clickedCategory)
		{
			string newCategory = GetNewCategory(clickedCategory.gameObject.name);
			if(newCategory == CurrentCategoryName) {
				return;
			}
			// The old pressed button is reset before a new first button takes its place; this
			// needs PreviousPressedButton to be set, as Start does when "slow" is found.
			ChoicePanelController.PreviousPressedButton.gameObject.GetComponent<UIButton>().normalSprite = 
				ChoicePanelController.PreviousPressedButton.gameObject.GetComponent<UIButton>().disabledSprite;

			SpeedCategory.GetComponent<UIScrollView>().ResetPosition();
			DirectionCategory.GetComponent<UIScrollView>().ResetPosition();
			TimerCategory.GetComponent<UIScrollView>().ResetPosition();
			MovesCategory.GetComponent<UIScrollView>().ResetPosition();
			EndCategory.GetComponent<UIScrollView>().ResetPosition();
			if(newCategory == "speedcat") {
				current_tab = 1;
				CurrentCategoryName = "speedcat";
				// Each branch activates its list before calling GameObject.Find on that list's
				// first button, because Find returns only active objects; that button becomes both
				// pressed and selected.
				SpeedCategory.SetActive(true);
				DirectionCategory.SetActive(false);
				TimerCategory.SetActive(false);
				MovesCategory.SetActive(false);
				EndCategory.SetActive(false);
				ChoicePanelController.PreviousPressedButton = GameObject.Find("slow").gameObject;
				ChoicePanelController.SelectedItem = ChoicePanelController.PreviousPressedButton;
				GameObject.Find("slow").gameObject.GetComponent<UIButton>().normalSprite = 
					GameObject.Find("slow").gameObject.GetComponent<UIButton>().pressedSprite;
			}
			else if(newCategory == "directioncat") {
				current_tab = 2;
				CurrentCategoryName = "directioncat";
				DirectionCategory.SetActive(true);
				SpeedCategory.SetActive(false);
				TimerCategory.SetActive(false);
				MovesCategory.SetActive(false);
				EndCategory.SetActive(false);
				ChoicePanelController.PreviousPressedButton = GameObject.Find("left").gameObject;
				ChoicePanelController.SelectedItem = ChoicePanelController.PreviousPressedButton;
				GameObject.Find("left").gameObject.GetComponent<UIButton>().normalSprite = 
					GameObject.Find("left").gameObject.GetComponent<UIButton>().pressedSprite;
			}
			else if(newCategory == "timercat") {
				current_tab = 3;
				CurrentCategoryName = "timercat";
				TimerCategory.SetActive(true);
				SpeedCategory.SetActive(false);
				DirectionCategory.SetActive(false);
				MovesCategory.SetActive(false);
				EndCategory.SetActive(false);
				ChoicePanelController.PreviousPressedButton = GameObject.Find("pause").gameObject;
				ChoicePanelController.SelectedItem = ChoicePanelController.PreviousPressedButton;
				GameObject.Find("pause").gameObject.GetComponent<UIButton>().normalSprite = 
					GameObject.Find("pause").gameObject.GetComponent<UIButton>().pressedSprite;
			}
			else if(newCategory == "movescat") {
				current_tab = 4;
				CurrentCategoryName = "movescat";
				MovesCategory.SetActive(true);
				SpeedCategory.SetActive(false);
				DirectionCategory.SetActive(false);
				TimerCategory.SetActive(false);
				EndCategory.SetActive(false);
				ChoicePanelController.PreviousPressedButton = GameObject.Find("spin").gameObject;
				ChoicePanelController.SelectedItem = ChoicePanelController.PreviousPressedButton;
				GameObject.Find("spin").gameObject.GetComponent<UIButton>().normalSprite = 
					GameObject.Find("spin").gameObject.GetComponent<UIButton>().pressedSprite;

			}
			else if(newCategory == "endcat") {
				current_tab = 5;
				CurrentCategoryName = "endcat";
				EndCategory.SetActive(true);
				SpeedCategory.SetActive(false);
				DirectionCategory.SetActive(false);
				MovesCategory.SetActive(false);
				TimerCategory.SetActive(false);
				ChoicePanelController.PreviousPressedButton = GameObject.Find("win").gameObject;
				ChoicePanelController.SelectedItem = ChoicePanelController.PreviousPressedButton;
				GameObject.Find("win").gameObject.GetComponent<UIButton>().normalSprite = 
					GameObject.Find("win").gameObject.GetComponent<UIButton>().pressedSprite;
			}
			// Tab 5 gives 5 % 5 = 0, so the end category uses case 0 and the fifth sprite pair;
			// tabs 1 to 4 map to themselves.
			switch (current_tab % 5) {
			case 1:
				categoryButton.normalSprite = categoryOneNormal;
				categoryButton.hoverSprite = categoryOneNormal;
				categoryButton.pressedSprite = categoryOnePressed;
				break;
			case 2:
				categoryButton.normalSprite = categoryTwoNormal;
				categoryButton.hoverSprite = categoryTwoNormal;
				categoryButton.pressedSprite = categoryTwoPressed;
				break;
			case 3:
				categoryButton.normalSprite = categoryThreeNormal;
				categoryButton.hoverSprite = categoryThreeNormal;
				categoryButton.pressedSprite = categoryThreePressed;
				break;
			case 4:
				categoryButton.normalSprite = categoryFourNormal;
				categoryButton.hoverSprite = categoryFourNormal;
				categoryButton.pressedSprite = categoryFourPressed;
				break;
			case 0:
				categoryButton.normalSprite = categoryFiveNormal;
				categoryButton.hoverSprite = categoryFiveNormal;
				categoryButton.pressedSprite = categoryFivePressed;
				break;
			}
			// Scroll positions are reset again now that the new list is active; the first reset
			// ran while it was still hidden.
			SpeedCategory.GetComponent<UIScrollView>().ResetPosition();
			DirectionCategory.GetComponent<UIScrollView>().ResetPosition();
			TimerCategory.GetComponent<UIScrollView>().ResetPosition();
			MovesCategory.GetComponent<UIScrollView>().ResetPosition();
			EndCategory.GetComponent<UIScrollView>().ResetPosition();
		}

		/// <summary>
		/// "left_bg" steps back one and "right_bg" forward one in the ring speedcat, directioncat,
		/// timercat, movescat, endcat, wrapping at both ends, e.g. "endcat" with "right_bg" gives
		/// "speedcat". Any other name, or an unknown current category, returns "speedcat".
		/// </summary>
		private string GetNewCategory(string name)
		{
			if(name == "left_bg") {
				if(CurrentCategoryName == "speedcat") {
					return "endcat";
				}
				else if(CurrentCategoryName == "directioncat") {
					return "speedcat";
				}
				else if(CurrentCategoryName == "timercat") {
					return "directioncat";
				}
				else if(CurrentCategoryName == "movescat") {
					return "timercat";
				}
				else if(CurrentCategoryName == "endcat") {
					return "movescat";
				}

			}
			else if(name == "right_bg") {
				if(CurrentCategoryName == "speedcat") {
					return "directioncat";
				}
				else if(CurrentCategoryName == "directioncat") {
					return "timercat";
				}
				else if(CurrentCategoryName == "timercat") {
					return "movescat";
				}
				else if(CurrentCategoryName == "movescat") {
					return "endcat";
				}
				else if(CurrentCategoryName == "endcat") {
					return "speedcat";
				}
			}
			return "speedcat";
		}


		void ShowHighlightCounter(GameObject obj) {

		}

		void ShowNormalCounter(GameObject obj) {

		}

		/// <summary>
		/// The clicked "Static" or "Flash" button shows its pressed sprite and the other its
		/// disabled sprite; objects with any other name change nothing.
		/// </summary>
		private void SelectionClicked(GameObject clickedCategory)
		{
			if(clickedCategory.gameObject.name == "Static") {
				CurrentSelection = "Static";
				clickedCategory.gameObject.GetComponent<UIButton>().normalSprite = clickedCategory.gameObject.GetComponent<UIButton>().pressedSprite;
				GameObject.Find("Flash").gameObject.GetComponent<UIButton>().normalSprite = GameObject.Find("Flash").gameObject.GetComponent<UIButton>().disabledSprite;
			}
			else if(clickedCategory.gameObject.name == "Flash") {
				CurrentSelection = "Flash";
				clickedCategory.gameObject.GetComponent<UIButton>().normalSprite = clickedCategory.gameObject.GetComponent<UIButton>().pressedSprite;
				GameObject.Find("Static").gameObject.GetComponent<UIButton>().normalSprite = GameObject.Find("Static").gameObject.GetComponent<UIButton>().disabledSprite;
			}
		}

	}
}
